/// <summary>
/// Values of a map point's "type" column (MapPointItem.type); an idle point is where characters
/// stand when the map is built.
/// </summary>
public static class MapPointType
{
    public const int Idle = 1;
}
