/// <summary>
/// Where a user JSON being read comes from: Local is the device save, ServerOverride a cloud save
/// that replaces the local data, Save and Normal the other partial reads.
/// </summary>
public enum UserDataDeserializeType
{
    Normal,
    Local,
    Save,
    ServerOverride
}
