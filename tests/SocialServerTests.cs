/*
 * Runs two game users against one GameServer process. Because xUnit builds a new instance per
 * test, each test gets its own server on a fresh port, reached through UNITY_HOSTS. Each test is a
 * chain of GamePlayer runs, and As switches the device and peer ids between them. Every later run
 * depends on the server state left by the earlier ones: synced data, friend requests, gifts, mail.
 * Mail and the offline request queue are read through private fields by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GamePlayer;

// Two users are two starts of the game against one stubs/GameServer; a user's id is its device id
// (Tracker's id in PlayerPrefs), given by the test in env SOCIAL_DEV_ID, the other user's in SOCIAL_PEER_ID.
public class SocialServerTests : IDisposable {
    /// <summary>
    /// The field initializer starts the server before the constructor body runs. LocalServer
    /// disposes itself and throws TimeoutException if the server never prints that it is listening.
    /// </summary>
    private readonly LocalServer _server = new LocalServer("GameServer.dll");

    public SocialServerTests() {
        Environment.SetEnvironmentVariable("UNITY_HOSTS", LocalServer.Hosts(_server.Port, "hop-api.gamesvc.example", "time-api.example"));
    }

    public void Dispose() {
        Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
        // As(null) also clears the peer id through its default argument, so no id carries into the
        // next test instance.
        As(null);
        _server.Dispose();
    }

    /// <summary>
    /// Launch reads SOCIAL_DEV_ID and Peer reads SOCIAL_PEER_ID, so these values only take effect
    /// on the next run's start.
    /// </summary>
    private static void As(string devId, string peerId = null) {
        Environment.SetEnvironmentVariable("SOCIAL_DEV_ID", devId);
        Environment.SetEnvironmentVariable("SOCIAL_PEER_ID", peerId);
    }

    /// <summary>
    /// The variable is read on each use, so Peer always reflects the last As call.
    /// </summary>
    private static string Peer => Environment.GetEnvironmentVariable("SOCIAL_PEER_ID");

    [Fact]
    public void CloudSave_FreshInstallWithSameIdTakesServerDataThroughSyncChoice() {
        As("device-a");
        GamePlayer.Run(EarnCashAndSync);
        // Without a shared data path the second run is asserted to be a new install, yet it keeps
        // device-a's id, so the server still holds the first run's cash.
        GamePlayer.Run(ReinstallAndChooseServerData);
    }

    // The user earns coins; the change syncs the user's data to the server.
    private static void EarnCashAndSync() {
        Launch();
        UserModel user = GameManager.Instance.User;
        user.AddCash(777, TrackGotSource.Visit);
        // Waits with no explicit limit until at least one sync has counted and none is still in
        // progress.
        Assert.True(GamePlayer.RunUntil(() => user.SyncNum > 0 && !GameServerHelper.Instance.IsSyncing));
    }

    private static void ReinstallAndChooseServerData() {
        Launch();
        UserModel user = GameManager.Instance.User;
        Assert.True(GameManager.Instance.NewInstallUser);
        int fresh = user.Cash;
        // The background-and-back round trip is what brings up the sync choice box in this run.
        PauseAndResume();
        UserSyncChooseBox choose = Await<UserSyncChooseBox>();
        // Both runs start as fresh installs, so the server copy holds fresh plus the earlier 777:
        // with fresh at 100, server shows 877 and local shows 100.
        Assert.Equal((fresh + 777).ToString(), choose.serverGoldNum.text);
        Assert.Equal(fresh.ToString(), choose.localGoldNum.text);

        Tap(choose, "Server");
        UserSyncConfirmBox confirm = Await<UserSyncConfirmBox>();
        // OK stays disabled until the confirmation text is typed. The field is activated around
        // the text change and then deactivated, and only after that is OK expected to be enabled.
        Assert.False(confirm.okButton.interactable);
        confirm.input.ActivateInputField();
        confirm.input.text = "ok";
        confirm.input.DeactivateInputField();
        Assert.True(confirm.okButton.interactable);
        Tap(confirm, "OK");
        // The cash is read again through GameManager.Instance.User instead of the earlier
        // reference.
        Assert.Equal(fresh + 777, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void Gift_FriendsLifeReachesMailAndAcceptingAddsIt() {
        // Four alternating runs. Device-a syncs its data, device-b visits and asks for friendship,
        // device-a accepts and sends a life, and device-b accepts the life mail.
        As("device-a");
        GamePlayer.Run(EarnCashAndSync);
        As("device-b", "device-a");
        GamePlayer.Run(VisitAndAskFriendship);
        As("device-a", "device-b");
        GamePlayer.Run(AcceptFriendAndSendLife);
        As("device-b", "device-a");
        GamePlayer.Run(AcceptLife);
    }

    // Adding a friend is offered on a visit (MapUIVisit's add button sends the request).
    private static void VisitAndAskFriendship() {
        VisitPeer();
        Assert.Equal(VisitFriendType.ServerRandom, HopEnvController.Current.VisitFriendType);
        // RequestFriend is called directly instead of tapping the add button; an empty offline
        // queue then means the request left for the server.
        GameServerHelper.Instance.RequestFriend(HopEnvController.Current.VisitId);
        Assert.True(GamePlayer.RunUntil(() => OfflineQueueEmpty()));
    }

    // With full lives, the lives box offers to send lives to friends.
    private static void AcceptFriendAndSendLife() {
        FriendModel friend = AcceptFriendRequest();
        Tap(OpenLivesBox(), "Full/Send");
        SendMessageBox box = Await<SendMessageBox>();
        // One frame lets the send box fill its list before endlessItemsVisible is read.
        GamePlayer.RunFrames(1);
        // Assert.Single returns the only visible entry, and that entry must belong to the friend
        // just accepted.
        Assert.Equal(friend, Assert.Single(box.endlessItemsVisible).info.friendModel);
        Tap(box, "Send");
        Assert.True(GamePlayer.RunUntil(() => friend.GiftSended));
    }

    [Fact]
    public void Gift_LifeSentTodayNotOfferedAgainAfterRestart() {
        As("device-a");
        GamePlayer.Run(EarnCashAndSync);
        As("device-b", "device-a");
        GamePlayer.Run(VisitAndAskFriendship);
        As("device-a", "device-b");
        string path = GamePlayer.NewDataPath();
        // Only device-a's two runs share a data path, so the restart keeps that user's local state
        // while device-b's runs start fresh.
        GamePlayer.Run(AcceptFriendAndSendLife, path);
        GamePlayer.Run(RestartAfterSendingLife, path);
    }

    // The server's record of today's gifts marks the friend, and the send box offers no one.
    private static void RestartAfterSendingLife() {
        Launch();
        UserModel user = GameManager.Instance.User;
        // After the restart the friend model can arrive later from the server, so both its
        // presence and GiftSended are polled.
        Assert.True(GamePlayer.RunUntil(() => user.GetFriendModel(Peer) != null && user.GetFriendModel(Peer).GiftSended, 10));
        Tap(OpenLivesBox(), "Full/Send");
        SendMessageBox box = Await<SendMessageBox>();
        GamePlayer.RunFrames(1);
        Assert.Empty(box.endlessItemsVisible);
    }

    // The top bar's heart opens the lives box.
    private static EnergyBox OpenLivesBox() {
        // The heart button is looked up as a child of the UserInfo object found by name.
        Tap(GameObject.Find("UserInfo"), "Heart");
        return Await<EnergyBox>();
    }

    // The friend request in the mailbox is accepted; the peer then shows in the friend list.
    private static FriendModel AcceptFriendRequest() {
        Launch();
        // AwaitMail also asserts that the request came from the peer.
        MailManager.current.Accept(AwaitMail(MailData.EMailType.FriendRequest).ID);
        UserModel user = GameManager.Instance.User;
        Assert.True(GamePlayer.RunUntil(() => user.GetFriendModel(Peer) != null, 30, true));
        return user.GetFriendModel(Peer);
    }

    private static void AcceptLife() {
        Launch();
        UserModel user = GameManager.Instance.User;
        MailData gift = AwaitMail(MailData.EMailType.ReceiveLive);
        // One life is spent first and the count is taken afterwards, so the check wants exactly
        // one added: if the count is 4 after the spend, it must be 5 after accepting.
        user.EnergyStatus.ReduceEnergy(1);
        int lives = user.EnergyStatus.Energy;

        MailManager.current.Accept(gift.ID);
        Assert.Equal(lives + 1, user.EnergyStatus.Energy);
        // An accepted gift mail is removed from the mailbox.
        Assert.Null(MailManager.current.GetMailData(gift.ID));
    }

    [Fact]
    public void Visit_LoadsVisitedUsersHome() {
        As("device-a");
        GamePlayer.Run(EarnCashAndSync);
        As("device-b", "device-a");
        GamePlayer.Run(VisitHome);
    }

    private static void VisitHome() {
        UserModel user = VisitPeer();
        // During a visit MapManager.Current.User is the visited user, a separate object from the
        // player's own user.
        UserModel home = MapManager.Current.User;
        Assert.NotSame(user, home);
        Assert.Equal("device-a", home.devId);
        // Both users started as fresh installs, so the visited home holds the visitor's cash plus
        // device-a's 777.
        Assert.Equal(user.Cash + 777, home.Cash);
    }

    [Fact]
    public void AskLife_FriendAcceptingTheAskSendsALife() {
        As("device-a");
        GamePlayer.Run(EarnCashAndSync);
        As("device-b", "device-a");
        GamePlayer.Run(VisitAndAskFriendship);
        As("device-a", "device-b");
        GamePlayer.Run(AcceptFriend);
        As("device-b", "device-a");
        GamePlayer.Run(AskForLife);
        As("device-a", "device-b");
        GamePlayer.Run(AcceptAsk);
        As("device-b", "device-a");
        GamePlayer.Run(SeeMail, (int)MailData.EMailType.ReceiveLive);
    }

    private static void AcceptFriend() {
        AcceptFriendRequest();
    }

    // Short of lives, the lives box's ask button opens the send box, whose ask button asks the chosen friends.
    private static void AskForLife() {
        Launch();
        UserModel user = GameManager.Instance.User;
        Assert.True(GamePlayer.RunUntil(() => user.GetFriendModel(Peer) != null, 30, true));
        user.EnergyStatus.ReduceEnergy(1);
        Tap(OpenLivesBox(), "CountDown/Ask");
        Tap(Await<SendMessageBox>(), "Ask");
        // Both the ask flag on the friend and a drained queue are required, so the ask has reached
        // the server before device-a's run starts.
        Assert.True(GamePlayer.RunUntil(() => user.GetFriendModel(Peer).GiftAsked && OfflineQueueEmpty()));
    }

    private static void AcceptAsk() {
        Launch();
        MailData ask = AwaitMail(MailData.EMailType.AskForLive);
        MailManager.current.Accept(ask.ID);
        // Accepting the ask removes its mail; draining the queue sends the life that device-b's
        // last run expects as mail.
        Assert.Null(MailManager.current.GetMailData(ask.ID));
        Assert.True(GamePlayer.RunUntil(() => OfflineQueueEmpty()));
    }

    // The mail of the type from the peer reaches the user.
    private static void SeeMail(int type) {
        Launch();
        AwaitMail((MailData.EMailType)type);
    }

    [Fact]
    public void FacebookLogin_FacebookFriendsBecomeGameFriends() {
        As("device-b");
        GamePlayer.Run(SignInBea);
        As("device-a", "device-b");
        GamePlayer.Run(SignInAnnWithFriendBea);
    }

    // MapUISocial's connect button signs in with the read permissions.
    private static void SignInBea() {
        Launch();
        // Bea's sign-in is set to id fb-b. Ann's run below passes fb-b as a third argument and
        // then expects the peer as a Facebook friend named Bea.
        Facebook.Unity.FB.SignInForTest("fb-b", "Bea");
        FacebookHelper.Instance.LogIn(SocialTrackSource.SocialPanel, true);
        UserModel user = GameManager.Instance.User;
        Assert.True(GamePlayer.RunUntil(() => user.SyncNum > 0 && OfflineQueueEmpty()));
        Assert.Equal("fb-b", user.fbId);
    }

    private static void SignInAnnWithFriendBea() {
        Launch();
        Facebook.Unity.FB.SignInForTest("fb-a", "Ann", "fb-b");
        FacebookHelper.Instance.LogIn(SocialTrackSource.SocialPanel, true);
        UserModel user = GameManager.Instance.User;
        Assert.True(GamePlayer.RunUntil(() => user.GetFriendModel(Peer) != null, 30, true));
        FriendModel friend = user.GetFriendModel(Peer);
        Assert.Equal("fb-b", friend.FbId);
        Assert.True(friend.IsFbFriend);
        Assert.Equal("Bea", friend.FbName);
    }

    [Fact]
    public void OfflineQueue_RequestMadeOfflineIsKeptAndSentOnNextStart() {
        // AskFriendshipOffline overwrites UNITY_HOSTS, so the server's value is saved here and
        // restored in finally before the online restart.
        string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
        As("device-a");
        GamePlayer.Run(EarnCashAndSync);
        As("device-b", "device-a");
        string path = GamePlayer.NewDataPath();
        try {
            GamePlayer.Run(AskFriendshipOffline, path);
        } finally {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", hosts);
        }
        GamePlayer.Run(RestartOnline, path);
        As("device-a", "device-b");
        GamePlayer.Run(SeeMail, (int)MailData.EMailType.FriendRequest);
    }

    // The game server becomes unreachable after the visit started, before the add button is pressed.
    private static void AskFriendshipOffline() {
        VisitPeer();
        // Only the API host is redirected, to loopback port 1, after the visit has loaded. The
        // request made next then fails to send.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", "hop-api.gamesvc.example=127.0.0.1:1");
        GameServerHelper.Instance.RequestFriend(HopEnvController.Current.VisitId);
        FieldInfo status = typeof(GameServerHelper).GetField("_offlineSendStatus", BindingFlags.Instance | BindingFlags.NonPublic);
        // Waits until the private send status reads -1, then runs one more frame before the
        // request is expected to still be in the queue.
        Assert.True(GamePlayer.RunUntil(() => (int)status.GetValue(GameServerHelper.Instance) == -1));
        GamePlayer.RunFrames(1);
        Assert.False(OfflineQueueEmpty());
    }

    private static void RestartOnline() {
        Launch();
        // The restart on the same data path, with the server reachable again, must drain the
        // queued request; device-a's run then finds the friend request mail.
        Assert.True(GamePlayer.RunUntil(() => OfflineQueueEmpty()));
    }

    private static MailData AwaitMail(MailData.EMailType type) {
        FieldInfo mails = typeof(MailManager).GetField("MailDatas", BindingFlags.Instance | BindingFlags.NonPublic);
        MailData mail = null;
        // Polls the private MailDatas list each frame until a mail of the given type appears,
        // keeping it for the sender check.
        Assert.True(GamePlayer.RunUntil(() => (mail = ((System.Collections.Generic.List<MailData>)mails.GetValue(MailManager.current)).Find(m => m.mailType == type)) != null));
        Assert.Equal(Peer, mail.FromUid);
        return mail;
    }

    private static bool OfflineQueueEmpty() {
        // Cast to ICollection so the queue can be counted without naming its element type.
        return ((System.Collections.ICollection)GetField(GameServerHelper.Instance, "_offlineQueue")).Count == 0;
    }

    // Starts the game as the given device (Tracker's id in PlayerPrefs) and waits until the map shows online.
    private static void Launch() {
        // The tracker id is written before launch, so the game's device id comes from
        // SOCIAL_DEV_ID.
        PlayerPrefs.SetString("Tracker_TrackId", Environment.GetEnvironmentVariable("SOCIAL_DEV_ID"));
        GamePlayer.Launch();
        Assert.True(GamePlayer.RunUntil(() => NetworkStatus.Instance.IsConnectivity));
    }

    // The visit button of a friend in the social panel (MapUISocialItem) starts the visit of the peer's home.
    private static UserModel VisitPeer() {
        Launch();
        HopEnvController.Current.StartVisit(Peer);
        Assert.True(GamePlayer.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Visit, 30, true));
        return GameManager.Instance.User;
    }

    // The app goes to the background and back, as the engine tells the scripts.
    private static void PauseAndResume() {
        EngineLoop.Pause(true);
        // Pause and resume are sent back to back, with no frame run between them.
        EngineLoop.Pause(false);
    }
}
