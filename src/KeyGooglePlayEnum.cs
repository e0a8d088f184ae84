/// <summary>
/// Holds one key, taskId, numbered 0.
/// </summary>
public enum KeyGooglePlayEnum
{
    taskId
}
