/*
 * Second confirmation before server data overwrites local progress. The player must type the
 * confirm key, and the OK button is enabled only on an exact match. OK delegates to the choose box
 * and closes this popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserSyncConfirmBox : PopupPanel
{
    public Button okButton;
    public Text serverLevel;
    public InputField input;
    public static string ConfirmKey = "OK";
    private UserSyncChooseBox _userSyncChooseBox;

    protected override void Awake()
    {
        LangConfig langConfig = LangConfig.Current;
        okButton.interactable = false;
        base.Awake();
    }

    protected override void OnShowEffectStart()
    {
        // The popup data must be the UserSyncChooseBox passed by its OnServer. The server level
        // shown here is copied from that box's label.
        _userSyncChooseBox = _popupPanelAnimInfo.data as UserSyncChooseBox;
        serverLevel.text = _userSyncChooseBox.serverLevelNum.text;
        base.OnShowEffectStart();
    }

    public override bool CanEscape()
    {
        OnCancel();
        return true;
    }

    public void OnValueChanged(string key)
    {
        // The typed text is upper-cased, so "ok" also matches. The handler ignores its argument
        // and reads input.text.
        input.text = input.text.ToUpper();
        okButton.interactable = input.text == ConfirmKey;
    }

    public void OnOK()
    {
        // Checks the key again so OK does nothing without an exact match, even if called while the
        // button is disabled.
        if (input.text != ConfirmKey)
        {
            return;
        }
        _userSyncChooseBox.ConfirmServerUseServerData();
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
    }

    public void OnCancel()
    {
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
    }
}
