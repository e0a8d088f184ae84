/*
 * Asks the player to confirm quitting the game. Escape and Continue both hide the box with a Close
 * result, while Quit calls GameManager.QuitGame and leaves the box as it is.
 */
using UnityEngine;
using QuabeRex;

public class GameQuitComfirmBox : PopupPanel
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
        PopupPanelManager.Current.HideQuitGameConfirmBox(this, PopupPanelCloseType.Close);
    }

    public void OnQuitClick()
    {
        GameManager.Instance.QuitGame();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }
}
