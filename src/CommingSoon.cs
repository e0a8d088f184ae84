/*
 * Placeholder popup that only closes itself through the popup manager, from OnClose or when the
 * base class allows the back key.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class CommingSoon : PopupPanel
{
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public override bool CanEscape()
    {
        if (base.CanEscape())
        {
            OnClose();
            return true;
        }
        return false;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideCommingSoonPanel(this);
    }
}
