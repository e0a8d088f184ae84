/*
 * Holds what a purchase prompt box needs: the purchase result, the IAP item, and an optional exit
 * callback together with the parameter it is given.
 */
using QuabeRex.Purchase;

/// <summary>
/// 购买提示Box的数据
/// </summary>
public class PurchasePromptBoxInfo
{
    public delegate bool OnExitEvent(object parameter);

    public object parameter;

    public OnExitEvent exitEvent;

    public MTPurchaseResult type;

    public IAPItem item;

    public PurchasePromptBoxInfo(MTPurchaseResult type_, IAPItem item_, OnExitEvent eEvent = null, object parameter_ = null)
    {
        type = type_;
        item = item_;
        parameter = parameter_;
        exitEvent = eEvent;
    }
}
