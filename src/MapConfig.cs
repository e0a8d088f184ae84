/// <summary>
/// Holds no members, so its instances carry no data or behaviour.
/// </summary>
public class MapConfig
{
}
