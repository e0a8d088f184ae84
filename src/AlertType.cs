/// <summary>
/// The button layout of an alert; its name picks the prefab "Popup/Alert_" + name.
/// </summary>
public enum AlertType
{
    OK,
    Close,
    CloseOK
}
