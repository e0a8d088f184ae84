/// <summary>
/// What a user JSON is written for: Local is the device save, also named Normal (the parts
/// only the device keeps, such as the sale gift's state, check Normal), ServerFull the cloud save,
/// Save the other partial writes.
/// </summary>
public enum UserDataSerializeType
{
    Normal,
    Local = Normal,
    Save,
    ServerFull
}
