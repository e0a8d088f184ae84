/*
 * Confirmation popup: confirming enters the bonus cutscene via BonusDataManager, then closes the
 * box through the same path as the close button.
 */
using UnityEngine;


public class GameBonusBox : PopupPanel {
    protected override void Awake() {
        base.Awake();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public void Close() {
        PopupPanelManager.Current.HideTaskUpdateUI(this, PopupPanelCloseType.Close);
    }

    public void ConfirmEnter() {
        BonusDataManager.Instance.CutsceneEnterBonus();
        this.Close();
    }
}
