/// <summary>
/// A prop given for free when it unlocks: its id, its kind (Type) and how many are given.
/// </summary>
public class PropClaimInfo
{
    public enum Type
    {
        StartProp = 1,
        GameProp = 2
    }

    public int id;
    public int type;
    public int num;

    public PropClaimInfo(int id, int type, int num)
    {
        this.id = id;
        this.type = type;
        this.num = num;
    }
}
