/// <summary>
/// What a user JSON is written for: Local is the device save, ServerFull the cloud save, Save
/// and Normal the other partial writes.
/// </summary>
public enum UserDataSerializeType
{
    Normal,
    Local,
    Save,
    ServerFull
}
