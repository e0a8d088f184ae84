/// <summary>
/// Four keys: FunFactID 0, CharacterID 1, Text 2 and TaskID 3.
/// </summary>
public enum KeyFunFactsEnum
{
    FunFactID,
    CharacterID,
    Text,
    TaskID
}
