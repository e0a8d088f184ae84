using QuabeRex.Utils;

/// <summary>
/// One goal of a level: collect numReq items of a type ("type" an ItemType, "subType" the item's
/// own type number, "color" for coloured pieces, "num"). A dynamic target ("dynamic") also counts
/// the items the boards hold at the start and those added in play. A target with no colour
/// accepts any colour.
/// </summary>
public class TargetModel
{
    public ItemType type;

    public int subType;

    public ElementColor color;

    public int numReq;

    public int numElim;

    public bool isDynamic;

    public int NumFlyArrived;

    public TargetModel(MTJSONObject json)
    {
        type = (ItemType)json.GetInt("type");
        subType = json.GetInt("subType", 0);
        color = (ElementColor)json.GetInt("color", 0);
        numReq = json.GetInt("num", 0);
        isDynamic = json.GetBool("dynamic");
    }

    /// <summary>
    /// A fresh copy of a configured target, with nothing collected yet.
    /// </summary>
    public TargetModel(TargetModel conf)
    {
        type = conf.type;
        subType = conf.subType;
        color = conf.color;
        numReq = conf.numReq;
        isDynamic = conf.isDynamic;
    }

    public bool isComplete
    {
        get { return numElim >= numReq; }
    }

    public bool EqualItem(ItemType type, int subType, ElementColor color)
    {
        return this.type == type && this.subType == subType && (this.color == ElementColor.None || this.color == color);
    }

    public void AddNumElim(int num)
    {
        numElim += num;
    }

    public void AddNumReq(int num)
    {
        numReq += num;
    }

    public int GetRemainNum()
    {
        return numReq > numElim ? numReq - numElim : 0;
    }

    public int GetRemain()
    {
        return GetRemainNum();
    }

    public void SetCheatWin()
    {
        numElim = numReq;
    }
}
