/// <summary>
/// Seven keys numbered 0 to 6, from CharacterId to TaskID.
/// </summary>
public enum KeyCharacterInfoEnum
{
    CharacterId,
    Name,
    FullName,
    Relationship,
    Biography,
    ScreenIndex,
    TaskID
}
