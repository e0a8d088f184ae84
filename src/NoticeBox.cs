/*
 * Prompt asking to allow notifications. Confirming tries to register local notifications, while
 * declining or escaping just closes. Each choice is tracked with its own code, and both pass the
 * NoticeBoxInfo received at show time to HideNotiPromptBox.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Callback and its argument, read from the popup data and handed back when the box hides.
/// </summary>
public class NoticeBoxInfo {
    public delegate bool OnExitEvent(object parameter);
    public object parameter;
    public OnExitEvent exitEvent;
    public NoticeBoxInfo(OnExitEvent eEvent, object parameter_) {
        parameter = parameter_;
        exitEvent = eEvent;
    }
};

public class NoticeBox : PopupPanel {
    [SerializeField]
    Text content;
    NoticeBoxInfo _info;

    public void OnConfirm() {
        QuabeRex.Singleton<NotificationManager>.Instance.TryRegisterLocalNotification();
        Tracker.Instance.TrackNotifySetting("1");
        PopupPanelManager.Current.HideNotiPromptBox(this, _info, PopupPanelCloseType.OK);
    }

    public void OnNotNow() {
        Tracker.Instance.TrackNotifySetting("2");
        PopupPanelManager.Current.HideNotiPromptBox(this, _info, PopupPanelCloseType.Close);
    }

    public override bool CanEscape() {
        if (!base.CanEscape())
            return false;
        OnNotNow();
        return true;
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as NoticeBoxInfo;
        content.text = LangConfig.Current.GetLangByKey("notification_disallowed");
    }
}
