/// <summary>
/// Two keys, startPropId as 0 and propId as 1.
/// </summary>
public enum KeyLvPropConfEnum
{
    startPropId,
    propId
}
