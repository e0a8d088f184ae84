/*
 * Plain data holders: PopupPanelAnimInfo carries a popup's type, show way, payload, url and trackV
 * values to the panel being shown, and DiamondShopBoxInfo bundles a pay source, a payload and a
 * backType.
 */
using System;

public class PopupPanelAnimInfo
{
    public Type popupPanelType;
    public PopupPanelWayType wayType;
    public object data;
    public PopupPanelType trackV1;
    public int trackV3;
    public string url = string.Empty;
    public string trackV4 = string.Empty;
}

public class DiamondShopBoxInfo
{
    public DiamondShopBoxInfo(PaySourceVia paySourceVia_, object data_, Type backType_)
    {
        paySourceVia = paySourceVia_;
        data = data_;
        backType = backType_;
    }
    public PaySourceVia paySourceVia;
    public object data;
    public Type backType;
}
