/// <summary>
/// AutoLogin is 0; SendContacts is last at 8.
/// </summary>
public enum SocialTrackSource
{
	AutoLogin,
	LauncherLogin,
	SocialPanel,
	SendGiftPanel,
	AskGiftPanel,
	RoomCompletePanel,
	SettingPanel,
	AskContacts,
	SendContacts
}
