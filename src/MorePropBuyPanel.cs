/*
 * Buy popup for a start prop (type 1) or in-game prop (type 2), identified by the PropBuyInfo in
 * the show data. On show it looks up the price entry and fills the icon and localized texts.
 * Buying spends diamonds and adds the props, or opens the diamond shop when diamonds are short.
 * Hides go through the popup manager with the same info, and only a Normal hide calls back to the
 * level controller.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具购买，开始滴答，点击购买等 点击更多道具获取  购买界面，把名称放在一块等
/// </summary>
public class MorePropBuyPanel : PopupPanel
{
    public UITextLanguagePropNameBuyTry titleText;
    public UITextLanguagePropDes desText;
    public Text numText;
    public Text buttonText;
    public UITextLanguagePropNameBuy buyName;
    public Image icon;

    private PropBuyInfo _info;
    private PropPayItem _propPayItem;

    public void OnBuyItem()
    {
        UserModel user = GameManager.Instance.User;
        // Short of diamonds: the shop gets this info and type so it can return, and this panel
        // hides with Recover, so the level controller is not called back.
        if (_propPayItem.price > user.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, _info,
                typeof (MorePropBuyPanel)));
            PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);
        }
        else
        {
            //购买，消耗钻石
            var id = UserModel.GetSystemId((SysteItemType) _propPayItem.type, _propPayItem.id);
            user.ReduceCash(_propPayItem.price, UseCashSourceType.PropBuy, id + "");
            // Type 1 adds start props; any other type is treated as a game prop.
            if (_propPayItem.type == 1)
            {
                user.AddStartProp((StartPropType) _propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            else
            {
                user.AddProp((PropsType) _propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
        }
    }


    public void OnClose()
    {
        PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

    //处理返回键
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as PropBuyInfo;
        // Must run before the texts below, which read count and price from this entry.
        _propPayItem = PropPayConfig.Current.GetPropPayItem(_info.id, _info.type);
        numText.text = StringUtil.FormatXNum(_propPayItem.num);
        LangConfig lang = LangConfig.Current;
        buttonText.text = StringUtil.FormatNum(_propPayItem.price, 6);
        string n = string.Empty;
        if (_info.type == 1)
        {
            StartPropType type = (StartPropType) _info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(type);
            n = lang.GetLangByKey("startProp.name." + type);
            desText.SetProp(type);
            buyName.SetProp(type);
            titleText.SetProp(type);
        }
        else if (_info.type == 2)
        {
            PropsType type = (PropsType) _info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(type);
            n = lang.GetLangByKey("gameProp.name." + type);
            desText.SetProp(type);
            buyName.SetProp(type);
            titleText.SetProp(type);
        }
        else
        {
            // An unknown type only logs, leaving the icon and texts from the previous show.
            MTDebug.LogError("[MorePropBuyBox] init info = " + _info.DebugLog());
        }
        ImageUtil.SetSizeAsSpriteNativeSize(icon);
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        //只有普通方式退出才需要回调
        if (_popupPanelAnimInfo.wayType == PopupPanelWayType.Normal)
        {
            LevelController.Current.OnMorePropBuyBoxHide();
        }
    }
}
