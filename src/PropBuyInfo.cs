using System;

/// <summary>
/// What a prop purchase box sells: the prop id and its kind as PropPay types it (1 a start prop,
/// 2 an in-game prop), and the box that opened it, to go back to when it closes.
/// </summary>
public class PropBuyInfo
{
    public int id;
    public int type;
    public Type backType;

    public PropBuyInfo(int id, int type, Type backType = null)
    {
        this.id = id;
        this.type = type;
        this.backType = backType;
    }

    public string DebugLog()
    {
        return string.Format("[PropBuyInfo] id = {0}, type = {1}, backType = {2}", id, type, backType);
    }
}
