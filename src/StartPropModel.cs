/// <summary>
/// A start prop's type and count; the constructor always makes it unlocked and unused.
/// </summary>
public struct StartPropModel
{
    public StartPropType type;
    public int num;
    public bool locked;
    public bool isUsed;

    public StartPropModel(StartPropType _type, int _num)
    {
        type = _type;
        num = _num;
        locked = false;
        isUsed = false;
    }
}
