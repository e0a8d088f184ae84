namespace QuabeRex.Utils
{
    public enum DeviceIDType
    {
        /// <summary>
        /// Member order fixes the stored values 0, 1 and 2; reordering changes any saved number.
        /// </summary>
        AAID,
        IDFA,
        IDFV
    }
}
