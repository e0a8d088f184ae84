/*
 * Popup that either closes or sends the player to the start box for the next unplayed level.
 * Escape closes it only when no tutorial is active; during a tutorial escape is refused.
 */
using UnityEngine;

public class AddStarBox : PopupPanel {
    public override bool CanEscape() {
        if (!TutorManager.isTutorAct()) {
            OnClose();
            return true;
        }
        return false;
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
    }

    public void OnLevelButtonClick() {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.OK);
        // Falls back to level 0 when no user is loaded. With CurrMaxLevel 12 the start box opens
        // for level 13.
        int level = 0;
        if (GameManager.Instance != null && GameManager.Instance.User != null) {
            level = GameManager.Instance.User.CurrMaxLevel + 1;
        }

        PopupPanelManager.Current.ShowStartBox(level
            , PopupPanelWayType.Normal, ShowStartBoxReason.fromTask);
    }

    public void OnClose() {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.Close);
    }
}
