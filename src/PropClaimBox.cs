/*
 * Popup for one claimable prop. On show it reads a PropClaimInfo from the panel's animation data
 * and fills the count, icon, title and description. Both buttons and escape hand the panel and
 * _info back to PopupPanelManager, with an OK or a Close result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;
public class PropClaimBox : PopupPanel
{

    public UITextLanguagePropName titleText;
    public UITextLanguagePropDes desText;
    public Text numText;
    public Image icon;
    PropClaimInfo _info;

    public void OnClaim()
    {
        PopupPanelManager.Current.HidePropClaimBox(this, _info,PopupPanelWayType.Normal, PopupPanelCloseType.OK);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HidePropClaimBox(this, _info,PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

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
        // _info is kept so that OnClaim and OnClose can pass it back when they hide the panel.
        _info = _popupPanelAnimInfo.data as PropClaimInfo;
        numText.text = _info.num.FormatXNum();
        LangConfig langConfig = LangConfig.Current;
        // type is stored as an int and compared with the enum. For any other value the icon, title
        // and description keep their previous content, but the icon is still resized.
        if (_info.type == (int)PropClaimInfo.Type.StartProp)
        {
            StartPropType type = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(type);
            titleText.SetProp(type);
            desText.SetProp(type);
        }
        else if (_info.type == (int)PropClaimInfo.Type.GameProp)
        {
            PropsType type = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(type);
            titleText.SetProp(type);
            desText.SetProp(type);
        }
        icon.SetSizeAsSpriteNativeSize();
    }
}
