/// <summary>
/// Where a user JSON being read comes from: Local is the device save, also named Normal (the
/// parts only the device keeps, such as the sale gift's state, check Normal), ServerOverride a
/// cloud save that replaces the local data, Save the other partial reads.
/// </summary>
public enum UserDataDeserializeType
{
    Normal,
    Local = Normal,
    Save,
    ServerOverride
}
