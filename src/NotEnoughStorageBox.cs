/// <summary>
/// Storage-full notice whose only action is closing; escape also closes it unless the base class
/// refuses.
/// </summary>
public class NotEnoughStorageBox : PopupPanel {
    public override bool CanEscape() {
        if (!base.CanEscape())
            return false;
        OnClose();
        return true;
    }

    public void OnClose() {
        PopupPanelManager.Current.HideNotEnoughStorageBox(this);
    }
}
