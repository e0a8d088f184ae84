/// <summary>
/// Holds one value, localMails, numbered 0.
/// </summary>
public enum LocalMailsEnumsFileEnum
{
    localMails
}
