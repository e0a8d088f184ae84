/// <summary>
/// Starts at Wifi 1, so 0 has no name; CarrierData is 2 and Unknow is 9.
/// </summary>
public enum NetworkStatusConnectType
{
    Wifi = 1,
    CarrierData,
    Unknow = 9
}
