/*
 * Shows a Facebook-connected notice whose close button, OK button and escape key all just ask the
 * popup manager to hide it.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class FacebookConnectedBox : PopupPanel {

    public void OnClose()
    {
        PopupPanelManager.Current.HideFacebookConnectedBox(this);
    }

    public void OnOk()
    {
        PopupPanelManager.Current.HideFacebookConnectedBox(this);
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
}
