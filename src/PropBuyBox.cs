/*
 * Buy popup for a start prop (type 1) or game prop (type 2), built from the PropBuyInfo in the
 * show data. Buying spends diamonds and adds the props or, when diamonds are short, opens the
 * diamond shop and hides with Recover. When opened from LevelStart, both a completed buy and
 * closing reopen the level start box before this box hides.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具购买，开始滴答，点击购买等   开始界面，把数量和名称之类的弄到一块
/// </summary>
public class PropBuyBox : PopupPanel
{
    public UITextLanguagePropName titleText;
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
        if (_propPayItem.price > user.Cash)
        {
            // Passes this info and type so the diamond shop can return to this box.
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, _info,
                typeof (PropBuyBox)));
            PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);
        }
        else
        {
            var id = UserModel.GetSystemId((SysteItemType) _propPayItem.type, _propPayItem.id);
            user.ReduceCash(_propPayItem.price, UseCashSourceType.PropBuy, id + "");
            // Type 1 adds start props; any other type goes to game props.
            if (_propPayItem.type == 1)
            {
                user.AddStartProp((StartPropType) _propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            else
            {
                user.AddProp((PropsType) _propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            // The start box is reopened with Recover before this box hides, so the flow returns to
            // LevelStart.
            if (_info.backType == typeof (LevelStart))
            {
                PopupPanelManager.Current.ShowStartBox(LevelStart.LevelId, PopupPanelWayType.Recover);

            }
            PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
        }
    }

    public void OnClose()
    {
        if (_info.backType == typeof(LevelStart))
        {
            PopupPanelManager.Current.ShowStartBox(LevelStart.LevelId, PopupPanelWayType.Recover);
        }
        PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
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
        // Looked up before the texts below, which take count and price from this entry.
        _propPayItem = PropPayConfig.Current.GetPropPayItem(_info.id, _info.type);
        numText.text = StringUtil.FormatXNum(_propPayItem.num);
        LangConfig lang = LangConfig.Current;
        buttonText.text = StringUtil.FormatNum(_propPayItem.price, 6);
        if (_info.type == 1)
        {
            StartPropType type = (StartPropType) _info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(type);
            desText.SetProp(type);
            titleText.SetProp(type);
            buyName.SetProp(type);
        }
        else if (_info.type == 2)
        {
            PropsType type = (PropsType) _info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(type);
            desText.SetProp(type);
            titleText.SetProp(type);
            buyName.SetProp(type);
        }
        else
        {
            // Other types only log; the icon and texts keep what the previous show set.
            MTDebug.LogError("[PropBuyBox] init info = " + _info.DebugLog());
        }
        ImageUtil.SetSizeAsSpriteNativeSize(icon);
    }
}
