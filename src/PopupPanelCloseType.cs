/// <summary>
/// Five values, Close 0 through HideButton 4.
/// </summary>
public enum PopupPanelCloseType
{
	Close,
	OK,
	Goto,
	CloseButton,
	HideButton
}
