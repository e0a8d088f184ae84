/*
 * Displays a message popup: when its show effect starts it reads an AlertInfo from the panel's
 * anim data and shows its content. Each button handler runs its optional callback first and then
 * closes the alert through PopupPanelManager.
 */
using UnityEngine;
using QuabeRex.Actions;
using UnityEngine.UI;

public class Alert : PopupPanel
{
    public Text txtMessage;
    protected AlertInfo _alertInfo;

    public override bool CanEscape()
    {
        // Escape closes the alert only when an escape callback is set; returning false leaves the
        // alert open.
        if (_alertInfo.escapeEvent != null)
        {
            _alertInfo.escapeEvent();
            DefalutAction();
            return true;
        }

        return false;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _alertInfo = _popupPanelAnimInfo.data as AlertInfo;
        txtMessage.text = _alertInfo.content;
    }

    /// <summary>
    /// 默认为关闭
    /// </summary>
    public void DefalutAction()
    {
        PopupPanelManager.Current.HideAlert(this, _popupPanelAnimInfo.trackV1, PopupPanelCloseType.Close);
    }

    public void onBtEnsure()
    {
        if (_alertInfo.onEnsure != null)
            _alertInfo.onEnsure();
        DefalutAction();
    }

    public void onBtCancel()
    {
        if (_alertInfo.onCancel != null)
            _alertInfo.onCancel();
        DefalutAction();
    }

    public void onBtClose()
    {
        if (_alertInfo.onClose != null)
            _alertInfo.onClose();
        DefalutAction();
    }
}
