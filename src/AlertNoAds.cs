/*
 * A popup that hides itself through PopupPanelManager.HideNoVideoAdsBox, either from its close
 * handler or on escape when the base panel allows escaping.
 */
using UnityEngine;
using QuabeRex.Actions;


public class AlertNoAds : PopupPanel
{
    public override bool CanEscape()
    {
        bool v = base.CanEscape();
        if (v == false)
        {
            return false;
        }

        OnClose();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideNoVideoAdsBox(this);
    }
}
