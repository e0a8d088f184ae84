namespace QuabeRex.Utils
{
    /// <summary>
    /// A device identifier and the kind of id it is (advertising id on Android, IDFA or IDFV on
    /// iOS).
    /// </summary>
    public class DeviceID
    {
        public readonly string id;
        public readonly DeviceIDType type;

        public DeviceID(string id, DeviceIDType type)
        {
            this.id = id;
            this.type = type;
        }
    }
}
