/// <summary>
/// Tells the player the game can't reach the network; its button and the back key close it.
/// </summary>
public class NetworkDisconnectivityBox : PopupPanel
{
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideNetworkDisconnectivityBox(this);
    }
}
