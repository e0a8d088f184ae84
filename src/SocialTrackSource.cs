/// <summary>
/// AutoLogin is 0; SettingPanel is last at 6.
/// </summary>
public enum SocialTrackSource
{
	AutoLogin,
	LauncherLogin,
	SocialPanel,
	SendGiftPanel,
	AskGiftPanel,
	RoomCompletePanel,
	SettingPanel
}
