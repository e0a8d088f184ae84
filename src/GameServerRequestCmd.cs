/// <summary>
/// Twenty-five camelCase command names numbered userSyncCheck 0 through replyMail 24; inserting one
/// shifts every later number.
/// </summary>
public enum GameServerRequestCmd
{
	userSyncCheck,
	user,
	save,
	fbSync,
	levelScores,
	sendGift,
	acceptGift,
	getInboxMessages,
	getVisits,
	tapTree,
	uploadFeedback,
	visit,
	getWishingTreeTaps,
	getFrequentlyUpdateData,
	getMailList,
	acceptMail,
	refuseMail,
	getFriendList,
	requestFriend,
	syncFbFriends,
	askGift,
	getUserGiftRecord,
	getUserFirstFacebookReward,
	setUserFirstFacebookReward,
	replyMail
}
