/// <summary>
/// Three keys: Content 0, Attachment 1 and Photo 2.
/// </summary>
public enum KeylocalMailsEnum
{
    Content,
    Attachment,
    Photo
}
