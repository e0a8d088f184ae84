/*
 * Confirms quitting the current level. Continue and escape hide the box with a Close result. Quit
 * records the result as Quit and uploads and saves the play track. It then ends the level as quit,
 * reopens the start box for the same level, and hides this box with an OK result.
 */
using UnityEngine;
using QuabeRex;

public class LevelQuit : PopupPanel
{

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnContinueClick();
        return true;
    }

    public void OnContinueClick()
    {
        PopupPanelManager.Current.HideQuitConfirmBox(this,PopupPanelCloseType.Close);
    }

    public void OnQuitClick()
    {
		// The result and play track are recorded before LevelSuccOrFail ends the level.
		GameManager.Instance.GameResult = GameResult.Quit;
		GamePlayTracker.Instance.UploadGamePlayTrack(GameResult.Quit);
		GamePlayTracker.Instance.SaveGamePlayTrackToFile(GameResult.Quit);

		LevelController.Current.LevelSuccOrFail(LevelLogResult.QuitLevel);
        PopupPanelManager.Current.ShowStartBox(GameManager.Instance.currLevel, PopupPanelWayType.Normal, ShowStartBoxReason.fromCurrentFailedLevel, null);
        PopupPanelManager.Current.HideQuitConfirmBox(this, PopupPanelCloseType.OK);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }
}
