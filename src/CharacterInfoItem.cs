/// <summary>
/// One character of the CharacterInfo config: language keys for its texts, its place in the
/// character grid, and the task whose finishing makes the character known.
/// </summary>
public class CharacterInfoItem
{
    public string characterId;
    public string name;
    public string fullName;
    public string relationship;
    public string biography;
    public int screenIndex;
    public string bundleTaskId;

    public CharacterInfoItem(string characterId_)
    {
        characterId = characterId_;
    }
}
