/*
 * Sends signed JSON requests to a game server with Unity's WWW and passes each reply to a callback
 * chosen when the request was built. Actions that can be sent later go into an offline request
 * queue saved to a binary file. Update sends its head item one at a time, spacing sends by
 * sendInterval after a success and by retryDelay after a failure. A second saved queue holds
 * snapshots of local user data, which Update replays as a download followed by an optional upload.
 * Syncing the current user is a chain of requests (check, then upload or download) guarded by
 * IsSyncing, and Awake keeps one instance across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// Kept as a single instance in Awake and reached through Instance; all requests run as coroutines
/// on this MonoBehaviour.
/// </summary>
public class GameServerHelper : MonoBehaviour
{
    /// <summary>
    /// Raised by CurrUserVisitFinished with the server reply, or with null when the visit wait
    /// times out.
    /// </summary>
    public static string VisitFinishedEvent = "GameServerHelperVisitFinishedEvent";
    /// <summary>
    /// Raised by GetVisitCountCallback with two ints: the reply's trueVisits first, then the
    /// updated currentVisitCount.
    /// </summary>
    public static string REAL_VISITOR_COUNT_CHANGED_EVENT = "REAL_VISITOR_COUNT_CHANGED_EVENT";

    /// <summary>
    /// Appended to the message text before hashing in ConnectToServer; the hash goes out in the
    /// "sign" header, so the server must hash with the same key.
    /// </summary>
    public string signKey = "YOUR_SIGN_KEY";
    /// <summary>
    /// Base URL used only when CheatPanel gives no override and GameConfig.useCheatServer is off.
    /// </summary>
    public string urlCommon = string.Empty;
    //with cheat
    public string urlTestCommon = string.Empty;

    /// <summary>
    /// 0:old,1>=new
    /// </summary>
    public int version = 0;

    /// <summary>
    /// 发送间隔秒数
    /// </summary>
    public float sendInterval = 0.2f;

    /// <summary>
    /// 发送失败情况下的等待时间(秒)
    /// </summary>
    public float retryDelay = 5f;

    /// <summary>
    /// Appended directly to Application.persistentDataPath, so the leading slash supplies the path
    /// separator.
    /// </summary>
    public string offlineFile = "/mtgs.bin";
    public string offlineUserFile = "/mtgsu.bin";

    /// <summary>
    /// Pending requests in send order. It stays null until LoadOfflineQueue runs, and the head item
    /// stays in the list while it is being sent.
    /// </summary>
    List<GameServerRequestBaseItem> _offlineQueue = null;
    /// <summary>
    /// When set, Update rewrites the offline file on the next frame.
    /// </summary>
    bool _offlineDirty = false;
    /// <summary>
    /// Timestamp of the last offline result from TimeUtil.GetUTCTimestamp, compared against
    /// sendInterval or retryDelay to decide when to send next.
    /// </summary>
    double _lastOffline = 0;

    /// <summary>
    /// JSON text of user snapshots, serialized with UserDataSerializeType.Local when they are
    /// queued.
    /// </summary>
    List<string> _offlineUsersQueue = null;
    bool _offlineUsersDirty = false;
    /// <summary>
    /// User rebuilt from the head of _offlineUsersQueue while its download/upload exchange runs;
    /// UpdateOfflineUsersSendStatus clears it.
    /// </summary>
    UserModel _offlineUser = null;
    double _lastOfflineUsers = 0;

    /// <summary>
    /// 1 means the last send succeeded or none was made, 0 means a request is in flight, and -1
    /// means the last one failed. Starting at 1 with a last time of 0 lets the first queued item go
    /// out at once.
    /// </summary>
    int _offlineSendStatus = 1;
    int _offlineUsersSendStatus = 1;

    /// <summary>
    /// Set by the first Awake; stays null until then.
    /// </summary>
    static GameServerHelper _gameServerHelper;
    public static GameServerHelper Instance
    {
        get { return _gameServerHelper; }
    }

    /// <summary>
    /// Example: version 2 gives base + "/gateway/v2", while version 0 or any negative value gives
    /// base + "/gateway".
    /// </summary>
    public string GetUrl()
    {
        if (version > 0)
        {
            return GetUrlCommon() + "/gateway/v" + version;
        }
        else
        {
            return GetUrlCommon() + "/gateway";
        }
    }

    /// <summary>
    /// The CheatPanel URL wins over the test server, and the test server wins over urlCommon.
    /// </summary>
    public string GetUrlCommon()
    {
        if (!string.IsNullOrEmpty(CheatPanel.diyGameServerURL))
        {
            return CheatPanel.diyGameServerURL;
        }
        if (GameConfig.useCheatServer)
        {
            return urlTestCommon;
        }
        return urlCommon;   
    }

    private bool IsCurrUserRequest(MTJSONObject json)
    {
        return IsUserRequest(GameManager.Instance.User, json);
    }

    /// <summary>
    /// A reply counts only if both devId and fbId match the user's. A null reply or null user gives
    /// false, so replies for another account are ignored.
    /// </summary>
    private bool IsUserRequest(UserModel user, MTJSONObject json)
    {
        if (json != null && user != null && json.GetString("devId", null) == user.devId && json.GetString("fbId", null) == user.fbId)
        {
            return true;
        }
        return false;
    }

    private MTJSONObject CreateCurrUserBaseMessage()
    {
        return CreateUserBaseMessage(GameManager.Instance.User);
    }

    /// <summary>
    /// Base payload for most commands: a dict holding only devId and fbId. Passing a null userModel
    /// throws here.
    /// </summary>
    private MTJSONObject CreateUserBaseMessage(UserModel userModel)
    {
        MTJSONObject ret = MTJSONObject.CreateDict();
        ret.Add("devId", userModel.devId);
        ret.Add("fbId", userModel.fbId);
        return ret;
    }

    /// <summary>
    /// True while a current-user sync chain runs. CurrUserRequestResult clears it at each point
    /// where the chain ends.
    /// </summary>
    bool _isSyncing = false;
    public bool IsSyncing
    {
        get
        {
            return this._isSyncing;
        }
        set
        {
            this._isSyncing = value;
        }
    }


    /// <summary>
    /// Queued offline, so the info is saved to disk and retried until the server accepts it.
    /// </summary>
    public void UploadCurrFacebookInfo(string info)
    {
        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.fbSync, info));
    }

    /// <summary>
    /// Users with no login platform are skipped. The snapshot is turned into a string now, so later
    /// changes to the user are not included.
    /// </summary>
    public void AddOfflineSyncUser(UserModel user)
    {
        if (user.LoginPlatform == PlatformType.None)
        {
            return;
        }
        if (_offlineUsersQueue == null)
        {
            LoadOfflineUsersQueue();
        }
        _offlineUsersQueue.Add(user.SerializeToJson(UserDataSerializeType.Local).ToString());
        _offlineUsersDirty = true;
    }

    /// <summary>
    /// 同步当前用户数据
    /// </summary>
    public bool SyncCurrUserData()
    {
        // Returns false without sending if a sync is already running. Otherwise it starts with a
        // userSyncCheck request, and CurrUserRequestResult continues the chain.
        if (!IsSyncing)
        {
            IsSyncing = true;
            GameServerRequestItem item = CreateSyncCheckUserDataRequest(GameManager.Instance.User);
            item.callBack += CurrUserRequestResult;
            StartCoroutine(ConnectToServer(item));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Seconds left to wait for a visit reply. Update counts it down with unscaled time, so a time
    /// scale of zero does not stall it.
    /// </summary>
    float _waitServerVisitDataTimeLeft = 0;
    public bool IsCurrUserVisiting
    {
        get
        {
            return _waitServerVisitDataTimeLeft > 0;
        }
    }

    /// <summary>
    /// 拜访某人
    /// </summary>
    /// <param name="vid">Vid.</param>
    public void CurrUserVisit(string vid)
    {
        // Only one visit runs at a time; calls made while waiting are ignored.
        if (IsCurrUserVisiting)
        {
            return;
        }
        // Seven-second timeout: if no reply arrives before then, Update ends the visit with
        // CurrUserVisitFinished(null).
        _waitServerVisitDataTimeLeft = 7.0f;
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("vid", vid);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.visit, json.ToString()));
        item.callBack += CurrUserRequestResult;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Whichever comes first, the reply or the timeout, raises the event and zeroes the timer, so
    /// the later one does nothing.
    /// </summary>
    private void CurrUserVisitFinished(MTJSONObject json)
    {
        if (IsCurrUserVisiting)
        {
            EventManager.ExecuteEvent<MTJSONObject>(VisitFinishedEvent, json);
            _waitServerVisitDataTimeLeft = 0;
        }
    }

    #region 邮件

    /// <summary>
    /// 从服务器获取邮箱列表.
    /// </summary>
    /// <param name="lastTime">上次获取的更新时间.</param>
    public void GetMailList(int lastTime)
    {
        // Sends lastTime under "lastSendTime" along with the current language code; the reply goes
        // to RequestMailCallBack.
        MTJSONObject reqjson = CreateCurrUserBaseMessage();
        reqjson.Add("lastSendTime", lastTime);
        reqjson.Add("langCode", LangConfig.Current.CurrLangCode);
        

        var item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getMailList, reqjson.ToString()));
        item.callBack = this.RequestMailCallBack;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// 回复给定的邮件
    /// </summary>
    /// <param name="accept">如果为 <c>true</c> 接受，否则拒绝.</param>
    /// <param name="mailId">邮件编号</param>
    public void ReplyMail(bool accept,params string[] mailId)
    {
        // accept picks replyMail, otherwise refuseMail. All ids go in one "mailIdList", which is
        // empty when no ids are passed, and the request is queued offline.
        MTJSONObject json = CreateCurrUserBaseMessage();
        GameServerRequestCmd cmd = accept?GameServerRequestCmd.replyMail:GameServerRequestCmd.refuseMail;
        MTJSONObject jArr = MTJSONObject.CreateList();
        foreach (var id in mailId)
        {
            jArr.Add(id);
        }
        json.Add("mailIdList", jArr);
        AddOfflineRequest(new GameServerRequestBaseItem(cmd, json.ToString()));
    }

    
    /// <summary>
    /// Failed replies are dropped here, so MailManager only ever sees ret 0.
    /// </summary>
    void RequestMailCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if(ret==0){
            MailManager.current.RequestCallBack(ret,requstItem,res);
        }
    }
    #endregion

    public void GetRealTime (Action<WWW> callBack = null)
    {
        string url = GetUrlCommon () + "/time";
        StartCoroutine (ConnectServerForCheatTime (url, callBack));
    }

    public void GetUserTime (Action<WWW> callBack = null)
    {
        string url = GetUrlCommon () + "/time?devId=" + GameManager.Instance.User.devId 
            + "&fbId=" + GameManager.Instance.User.fbId;
        StartCoroutine (ConnectServerForCheatTime (url, callBack));
    }

    /// <summary>
    /// Example: seconds 3600 adds "&amp;timeLeap=3600" after the user's devId and fbId in the query
    /// string.
    /// </summary>
    public void SetUserTimeOffset (int seconds, Action<WWW> callBack = null)
    {
        string url = GetUrlCommon () + "/movetime?devId=" + GameManager.Instance.User.devId 
            + "&fbId=" + GameManager.Instance.User.fbId + "&timeLeap=" + seconds.ToString ();
        StartCoroutine (ConnectServerForCheatTime (url, callBack));
    }

    IEnumerator ConnectServerForCheatTime (string url, Action<WWW> callBack = null)
    {
        WWW www = new WWW (url);
        yield return www;
        if (callBack != null)
        {
            callBack (www);
        }
    }


    /// <summary>
    /// Taps the wishingTree.
    /// </summary>
    public void TapWishingTree()
    {
        // Reads the visit id from HopEnvController.Current.VisitId at call time and queues the
        // request offline.
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("vid", HopEnvController.Current.VisitId);
        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.tapTree, json.ToString()));
    }

    public void GetUserFirstFacebookReward()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getUserFirstFacebookReward, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetUserFirstFacebookRewardCallback;
        StartCoroutine(ConnectToServer(item));
    }

    void GetUserFirstFacebookRewardCallback(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0)
        {
            bool format = res.GetBool("Rewarded", false);
        }
    }

    public void SetUserFirstFacebookReward()
    {
        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.setUserFirstFacebookReward, CreateCurrUserBaseMessage().ToString()));
    }

    /// <summary>
    /// Levels of 0 or below are ignored, as are levels the user already has scores for. The payload
    /// holds the friends JSON and the level, without devId or fbId.
    /// </summary>
    public void UpdateCurrUserFriendsLevelScores(int level)
    {
        if (level <= 0)
        {
            return;
        }
        UserModel user = GameManager.Instance.User;
        if (user.HasUpdateScoresByLevel(level))
        {
            return;
        }
        MTJSONObject json = MTJSONObject.CreateDict();
        MTJSONObject friendJsons = user.GetFriendModelsJson();
        json.Add("uids", friendJsons);
        json.Add("level", level);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.levelScores, json.ToString()));
        item.callBack += CurrUserRequestResult;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Reports the result as a bool (true only for ret 0) and sends the receivers' Id values under
    /// "receivers".
    /// </summary>
    public void CurrUserSendGift(UserModel user, List<FriendModel> receivers, Action<bool> resultDelgate = null)
    {
        MTJSONObject json = CreateUserBaseMessage(user);
        MTJSONObject friendJsons = MTJSONObject.CreateList();
        for (int i = 0; i < receivers.Count; i++)
        {
            friendJsons.Add(receivers[i].Id);
        }
        json.Add("receivers", friendJsons);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.sendGift, json.ToString()));
        item.callBack = (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
        {
            if (resultDelgate != null)
            {
                resultDelgate(ret == 0);
            }
        };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Unlike the FriendModel overload, this one calls its delegate only on success and takes raw
    /// receiver ids.
    /// </summary>
    public void CurrUserSendGift(UserModel user, List<string> receivers, Action succDelgate = null)
    {
        MTJSONObject json = CreateUserBaseMessage(user);
        MTJSONObject friendJsons = MTJSONObject.CreateList();
        for (int i = 0; i < receivers.Count; i++)
        {
            friendJsons.Add(receivers[i]);
        }
        json.Add("receivers", friendJsons);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.sendGift, json.ToString()));
        item.callBack = delegate(int ret, GameServerRequestItem requstItem, MTJSONObject res)
        {
            if (ret == 0 && succDelgate != null)
            {
                succDelgate();
            }
        };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// The payload is built by hand: "fbid2" carries the user's devId, and "acceptList" holds one
    /// entry with the sender id and time from info.
    /// </summary>
    public void CurrUserAcceptGift(MessageInfo info)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("fbid2", GameManager.Instance.User.devId);

        MTJSONObject acceptList = MTJSONObject.CreateList();
        MTJSONObject acceptInfo = MTJSONObject.CreateDict();
        acceptInfo.Add("fbid1", info.id);
        acceptInfo.Add("time", info.time);

        acceptList.Add(acceptInfo);
        json.Add("acceptList", acceptList);
        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.acceptGift, json.ToString()));
    }

    /// <summary>
    /// Stores the flag in a field that GetFriendListCallBack reads and then resets after every
    /// reply.
    /// </summary>
    public void GetFriendList(bool trackFriendCount = false)
    {
        this.trackFriendCount = trackFriendCount;

        UserModel user = GameManager.Instance.User;
        MTJSONObject json = CreateUserBaseMessage(user);
        // Sends the lastUpdateTime saved from the previous successful reply; it is empty until one
        // has been stored.
        json.Add("lastUpdateTime", user.getFriendListLastAccectTime);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getFriendList, json.ToString()));
        item.callBack = GetFriendListCallBack;
        StartCoroutine(ConnectToServer(item));
    }

    public void GetFriendListDelay(float delay)
    {
        StartCoroutine(GetFriendListDelayInner(delay));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, then the fetch runs with friend-count tracking off.
    /// </summary>
    IEnumerator GetFriendListDelayInner(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.GetFriendList();
    }

    bool trackFriendCount = false;
    /// <summary>
    /// On success it replaces the friend models, saves the reply's lastUpdateTime for the next call
    /// and chains a gift-record fetch. Example: 12 friends, 5 of them from Facebook, sends (5, 7)
    /// to Tracker.
    /// </summary>
    void GetFriendListCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0)
        {
            UserModel user = GameManager.Instance.User;

            List<MTJSONObject> jsons = res.Get("friendList").list;
            user.UpdateFriendModels(jsons);
            user.getFriendListLastAccectTime = res.GetString("lastUpdateTime", string.Empty);
            user.RefreshNextTimeResetGetFriendListTime();
            GetUserGiftRecord();


            int fbFriendCount = GameManager.Instance.User.GetFBFriendCount();
            if(trackFriendCount) {
                Tracker.Instance.FriendsCount(fbFriendCount,GameManager.Instance.User.GetFriendCount()-fbFriendCount);
            }
        }

        // Reset whether or not the request succeeded, so tracking applies to one reply only.
        trackFriendCount = false;
    }

    public void RequestFriend(string strangerUid)
    {
        if (!string.IsNullOrEmpty(strangerUid))
        {
            UserModel user = GameManager.Instance.User;
            MTJSONObject json = CreateCurrUserBaseMessage();
            json.Add("stranger", strangerUid);
            AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.requestFriend, json.ToString()));
        }
    }


    /// <summary>
    /// Sends every Facebook id in the set. On success the callback fetches the friend list again
    /// with tracking on.
    /// </summary>
    public void SyncFbFriends(HashSet<string> friendsFbId)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        MTJSONObject fbFriends = MTJSONObject.CreateList();
        foreach (var fbId in friendsFbId)
        {
            fbFriends.Add(fbId);
        }
        json.Add("fbFriends", fbFriends);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.syncFbFriends, json.ToString()));
        item.callBack = this.SyncFbFriendsCallBack;
        StartCoroutine(ConnectToServer(item));
    }

    void SyncFbFriendsCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0)
        {
            this.GetFriendList(true);
        }
    }

    public void GetUserGiftRecord()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getUserGiftRecord, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetUserGiftRecordCallBack;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Takes "sentList" and "askedList" from the reply and updates the user's sent and asked gift
    /// histories.
    /// </summary>
    void GetUserGiftRecordCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0)
        {
            UserModel user = GameManager.Instance.User;


            List<MTJSONObject> sendGiftHistory = res.Get("sentList").list;
            List<MTJSONObject> askedHistory = res.Get("askedList").list;
            user.UpdateGiftSended(sendGiftHistory);
            user.UpdateGiftAsked(askedHistory);
        }
    }

    /// <summary>
    /// Receivers go under "friends" here, not "receivers" as in the gift-sending calls. The
    /// delegate gets true only for ret 0.
    /// </summary>
    public void CurrUserAskGift(UserModel user, List<string> receivers, Action<bool> succDelgate = null)
    {
        MTJSONObject json = CreateUserBaseMessage(user);
        MTJSONObject friendJsons = MTJSONObject.CreateList();
        for (int i = 0; i < receivers.Count; i++)
        {
            friendJsons.Add(receivers[i]);
        }
        json.Add("friends", friendJsons);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.askGift, json.ToString()));
        item.callBack = (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
        {
            if (succDelgate != null)
            {
                succDelgate(ret == 0);
            }
        };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Like CurrUserAcceptGift, the payload has only "fbid2" holding devId. The reply is handled by
    /// the getInboxMessages branch of CurrUserRequestResult.
    /// </summary>
    public void GetCurrUserInboxMessages()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("fbid2", GameManager.Instance.User.devId);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getInboxMessages, json.ToString()));
        item.callBack = CurrUserRequestResult;
        StartCoroutine(ConnectToServer(item));
    }

    public void GetVisitCount()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getVisits, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetVisitCountCallback;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// A missing "visits" keeps the current count, and a missing "trueVisits" becomes 0. The event
    /// and the achievement check both use the updated count.
    /// </summary>
    void GetVisitCountCallback(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0 && res != null)
        {
            GameManager.Instance.User.currentVisitCount = res.GetInt("visits", GameManager.Instance.User.currentVisitCount);
            int trueVisitCount = res.GetInt("trueVisits", 0);
            EventManager.ExecuteEvent<int, int>(REAL_VISITOR_COUNT_CHANGED_EVENT, trueVisitCount, GameManager.Instance.User.currentVisitCount);

            UnitySocial.Instance.TryVisitorAchievement(GameManager.Instance.User.currentVisitCount);
        }
    }


    public void GetWishingTreeTapsCount()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getWishingTreeTaps, CreateCurrUserBaseMessage().ToString()));
        // The method group resolves to the three-parameter overload because the callback's
        // delegate type needs that signature.
        item.callBack = this.GetWishingTreeTapsCount;
        StartCoroutine(ConnectToServer(item));
    }

    void GetWishingTreeTapsCount(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0 && res != null)
        {
            GameManager.Instance.User.WishingTreeTapsCount = res.GetInt("tapsCount", GameManager.Instance.User.WishingTreeTapsCount);
            GameManager.Instance.User.WishingTreeTrueTaps = res.GetInt("trueTapsCount", GameManager.Instance.User.WishingTreeTrueTaps );
        }
    }

    public void GetFrequentlyUpdateData()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getFrequentlyUpdateData, CreateCurrUserBaseMessage().ToString()));
        item.callBack = this.GetFrequentlyUpdateDataResult;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Each missing key keeps the user's current value, except "got1stFbConnGift", which becomes
    /// NotGot when missing or false.
    /// </summary>
    void GetFrequentlyUpdateDataResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == 0 && res != null)
        {
            UserModel user = GameManager.Instance.User;
            user.adsPaid = res.GetBool("adsPaid", user.adsPaid);
            user.adsPaid1 = res.GetBool("adsPaid1", user.adsPaid1);
            user.avataId = res.GetInt("avatarId", user.avataId);
            // An avatar id of 0 is replaced with a value from MTRandom.GetRandomInt(1, 10).
            if (user.avataId == 0)
            {
                user.avataId = MTRandom.GetRandomInt(1, 10);
            }
			user.got1stConnGiftServer = res.GetBool ("got1stFbConnGift", false) ? UserModel.Got1stConnGiftState.Got : UserModel.Got1stConnGiftState.NotGot;
        }
    }

    /// <summary>
    /// Level and stars are sent as strings, and the time as an int UTC timestamp; the request is
    /// queued offline.
    /// </summary>
    public void Rating(int level, int ratingStars, string content, string lastCompleteTask)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("maxLevel", level.ToString());
        json.Add("ratingStars", ratingStars.ToString());
        json.Add("content", content);
        json.Add("lastCompleteTask", lastCompleteTask);
        json.Add("time", (int)TimeUtil.GetUTCTimestamp());

        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.uploadFeedback, json.ToString()));
    }

    /// <summary>
    /// Chooses the branch by the command of the original request, so the same callback serves sync
    /// check, download, upload, inbox and visit replies.
    /// </summary>
    public void CurrUserRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd cmd = requstItem.baseItem.cmd;
        if (cmd == GameServerRequestCmd.userSyncCheck)
        {
            if (ret == 0 && IsCurrUserRequest(res))
            {
                UserModel user = GameManager.Instance.User;

                // Config versions are compared after integer division by 100. Example: local 305
                // vs server 399 gives 3 - 3 = 0 and passes, while local 305 vs server 402 gives
                // -1. Data versions are compared directly.
                int configResult = user.ConfigVersion / 100 - res.GetInt("configVersion", 0) / 100;
                int dataResult = user.DataVersion - res.GetInt("dataVersion", 0);

                // If the server's data or config is newer, the sync stops and the low-version
                // notice is shown.
                if (configResult < 0 || dataResult < 0)
                {
                    GameManager.Instance.ShowVersionLow();
                    IsSyncing = false;
                    return;
                }


                bool canUpload = true;
                var levelStatus = res.Get("levelStatus");
                if (levelStatus != null)
                {
                    // Compares the server's level with CurrMaxLevel + 1. Example: CurrMaxLevel 9
                    // and server level 11 gives 1, so the server is ahead and no upload is made.
                    // Server level 10 gives 0, and the tie is settled by syncNum.
                    int result = levelStatus.GetInt("level", 0) - (user.CurrMaxLevel + 1);
                    if (result > 0)
                    {
                        canUpload = false;
                    }
                    else if (result == 0)
                    {
                        if (res.GetInt("syncNum", 0) > user.SyncNum)
                        {
                            canUpload = false;
                        }
                    }
                }

                // Uploads only when local data is marked dirty; the flag is cleared as the upload
                // request is built, and the save reply ends the chain.
                if (canUpload)
                {
                    if (user.SyncIsDirty)
                    {
                        user.SyncIsDirty = false;
                        GameServerRequestItem item = CreateUploadUserDataRequest(user, UserDataSerializeType.ServerFull);
                        item.callBack = CurrUserRequestResult;
                        StartCoroutine(ConnectToServer(item));
                    }
                    else
                    {
                        IsSyncing = false;
                    }
                }
                else
                {
                    // Downloads only if GameManager allows the sync choice; that reply comes back
                    // through the user branch.
                    if (GameManager.Instance.CanShowSyncChoose)
                    {
                        GameServerRequestItem item = CreateDownloadUserDataRequest(user);
                        item.callBack = CurrUserRequestResult;
                        StartCoroutine(ConnectToServer(item));
                    }
                    else
                    {
                        IsSyncing = false;
                    }
                }
            }
            else
            {
                // A failed request, or a reply for a different user, ends the chain; with ret 0
                // the mismatch still calls MarkSyncUserData.
                IsSyncing = false;
                if (ret == 0)
                {
                    GameManager.Instance.MarkSyncUserData();
                }
            }
        }
        else if (cmd == GameServerRequestCmd.user)
        {
            if (ret == 0 && IsCurrUserRequest(res))
            {
                // IsSyncing is cleared only when ShowSyncChoose returns false; otherwise it stays
                // true after this reply.
                if (!GameManager.Instance.ShowSyncChoose(res))
                {
                    IsSyncing = false;
                }
            }
            else
            {
                IsSyncing = false;
            }
        }
        else if (cmd == GameServerRequestCmd.save)
        {
            if (ret == 0 && IsCurrUserRequest(res))
            {
                // Keeps the server's syncNum, used as the tie-break in the next sync check; a
                // missing key keeps the local value.
                GameManager.Instance.User.SyncNum = res.GetInt("syncNum", GameManager.Instance.User.SyncNum);
            }
            IsSyncing = false;
        }
        else if (cmd == GameServerRequestCmd.levelScores)
        {

        }
        else if (cmd == GameServerRequestCmd.getInboxMessages)
        {
            if (ret == 0)
            {
                UserModel user = GameManager.Instance.User;
                // Each "sendGiftList" entry becomes an Accept MessageInfo from fbid1, type and
                // time, with an empty string or 0 for missing keys.
                var jsons = res.Get("sendGiftList").list;
                var infos = new List<MessageInfo>();
                for (int i = 0; i < jsons.Count; i++)
                {
                    MTJSONObject json = jsons[i];
                    infos.Add(new MessageInfo(json.GetString("fbid1", string.Empty), FriendActionType.Accept, json.GetString("type", string.Empty), json.GetInt("time", 0)));
                }
                user.UpdateFriendsByType(FriendActionType.Accept, infos);
            }
        }
        else if (cmd == GameServerRequestCmd.visit)
        {
            // Passed on even on failure (res is then null); it is ignored if the timeout already
            // ended the visit.
            CurrUserVisitFinished(res);
        }
    }

    /// <summary>
    /// Later copies destroy their own GameObject. The first one survives scene loads and loads both
    /// saved queues.
    /// </summary>
    void Awake()
    {
        if (_gameServerHelper != null && _gameServerHelper != this)
        {
            GameObject.Destroy(gameObject);
        }
        else
        {
            _gameServerHelper = this;
            GameObject.DontDestroyOnLoad(gameObject);
            if (_offlineQueue == null)
            {
                LoadOfflineQueue();
            }
            if (_offlineUsersQueue == null)
            {
                LoadOfflineUsersQueue();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsCurrUserVisiting)
        {
            // Ends the visit once the time left is at most this frame's delta, for example 0.01
            // left with a 0.016 delta, so the timer never goes below zero.
            if (_waitServerVisitDataTimeLeft <= Time.unscaledDeltaTime)
            {
                CurrUserVisitFinished(null);
            }
            else
            {
                _waitServerVisitDataTimeLeft -= Time.unscaledDeltaTime;
            }
        }
        // The queue is saved before any send this frame, so items added since the last frame are
        // on disk first.
        if (_offlineDirty)
        {
            SaveOfflineQueue();
        }
        if (_offlineQueue == null)
        {
            LoadOfflineQueue();
        }
        else if (_offlineQueue.Count > 0)
        {
            double now = TimeUtil.GetUTCTimestamp();
            // Status 0 blocks new sends until a result arrives. Example: with retryDelay 5 and a
            // failure stamped at 100, the retry goes out once now exceeds 105.
            if ((_offlineSendStatus == -1 && now - _lastOffline > retryDelay) || (_offlineSendStatus == 1 && now - _lastOffline > sendInterval))
            {
                _offlineSendStatus = 0;
                // Always the head item; OfflineRequestResult removes it, so requests go out
                // strictly in order.
                GameServerRequestBaseItem currItem = _offlineQueue[0];
                GameServerRequestItem item = new GameServerRequestItem(currItem);
                item.callBack += OfflineRequestResult;
                StartCoroutine(ConnectToServer(item));
            }
        }

        if (_offlineUsersDirty)
        {
            SaveOfflineUsersQueue();
        }
        if (_offlineUsersQueue == null)
        {
            LoadOfflineUsersQueue();
        }
        else if (_offlineUsersQueue.Count > 0)
        {
            double now = TimeUtil.GetUTCTimestamp();
            if ((_offlineUsersSendStatus == -1 && now - _lastOfflineUsers > retryDelay) || (_offlineUsersSendStatus == 1 && now - _lastOfflineUsers > sendInterval))
            {
                // Status is set before _offlineUser is assigned, because
                // UpdateOfflineUsersSendStatus clears _offlineUser.
                UpdateOfflineUsersSendStatus(0);
                // Rebuilds the snapshot from its JSON and first asks the server for its copy of
                // that user (the user command).
                _offlineUser = UserModel.Create(false, MTJSON.Deserialize(_offlineUsersQueue[0], true), UserDataDeserializeType.Local);
                GameServerRequestItem item = CreateDownloadUserDataRequest(_offlineUser);
                item.callBack = OfflineUsersRequestResult;
                StartCoroutine(ConnectToServer(item));
            }
        }
    }

    /// <summary>
    /// The signature is the MD5 of the message text plus signKey, sent in a header; the WWW form
    /// with post data makes this a POST to GetUrl.
    /// </summary>
    IEnumerator ConnectToServer(GameServerRequestItem item)
    {
        string message = item.GetMessage();
        string sign = MTSecurity.Md5Sum(message + signKey);

        byte[] encBuff = Encoding.UTF8.GetBytes(message);
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["sign"] = sign;
        dict["Content-Type"] = "application/json";

        string url = GetUrl();
        WWW www = new WWW(url, encBuff, dict);
        yield return www;

        // ret stays 1 after a network error, an empty body, unreadable JSON or a reply with no
        // "ret". Callbacks treat only 0 as success.
        int ret = 1;
        MTJSONObject res = null;
        if (string.IsNullOrEmpty(www.error) && www.text.Length > 0)
        {
            res = MTJSON.Deserialize(www.text, true);
            if (res != null)
            {
                ret = res.GetInt("ret", ret);
                // "cmd" and "ret" are removed, so callbacks see only the payload fields.
                res.Remove("cmd");
                res.Remove("ret");
            }
        }
        if (item.callBack != null)
        {
            item.callBack(ret, item, res);
        }
    }

    public void OfflineRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        // Any non-zero ret sets -1, so the next send waits retryDelay. The item is removed only
        // for 0, -1 or -2; other codes, including the local default of 1, leave it at the head to
        // be retried.
        _offlineSendStatus = ret == 0 ? 1 : -1;
        if (ret == 0 || ret == -1 || ret == -2)
        {
            _offlineQueue.Remove(requstItem.baseItem);
            _offlineDirty = true;
        }
        _lastOffline = TimeUtil.GetUTCTimestamp();
    }

    /// <summary>
    /// Appends to the tail, loading the queue first if needed; the file is rewritten on the next
    /// Update.
    /// </summary>
    void AddOfflineRequest(GameServerRequestBaseItem item)
    {
        if (_offlineQueue == null)
        {
            LoadOfflineQueue();
        }
        _offlineQueue.Add(item);
        _offlineDirty = true;
    }

    /// <summary>
    /// Does nothing if already loaded. Loading marks the queue dirty, so the file is rewritten on
    /// the next frame.
    /// </summary>
    void LoadOfflineQueue()
    {
        if (_offlineQueue != null)
        {
            return;
        }
        _offlineDirty = true;
        _offlineQueue = FileUtil.SafeBinartFormatterReadList<GameServerRequestBaseItem>(Application.persistentDataPath + offlineFile);
    }

    /// <summary>
    /// Rewrites the whole list to disk and clears the dirty flag.
    /// </summary>
    void SaveOfflineQueue()
    {
        FileUtil.SafeBinaryFormatterWrite(Application.persistentDataPath + offlineFile, _offlineQueue);
        _offlineDirty = false;
    }

    /// <summary>
    /// Runs the download/upload exchange for the head snapshot in _offlineUser; every end of the
    /// exchange goes through UpdateOfflineUsersSendStatus.
    /// </summary>
    public void OfflineUsersRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd cmd = requstItem.baseItem.cmd;
        if (cmd == GameServerRequestCmd.user)
        {
            if (ret == 0 && res != null)
            {
                // Raw config difference with no division. Example: local 305 vs server 310 gives
                // -5 and local 305 vs server 300 gives 5, so both drop the entry; server 205 gives
                // 100 and continues.
                int configResult = _offlineUser.ConfigVersion - res.GetInt("configVersion", 0);
                int dataResult = _offlineUser.DataVersion - res.GetInt("dataVersion", 0);

                if ((configResult != 0 && configResult < 100) || dataResult < 0)
                {
                    // Status 1 removes the snapshot from the queue without uploading it.
                    UpdateOfflineUsersSendStatus(1);
                    return;
                }

                bool canUpload = true;
                var levelStatus = res.Get("levelStatus");
                if (levelStatus != null)
                {
                    int result = levelStatus.GetInt("level", 0) - (_offlineUser.CurrMaxLevel + 1);
                    if (result > 0)
                    {
                        canUpload = false;
                    }
                    else if (result == 0)
                    {
                        if (res.GetInt("syncNum", 0) > _offlineUser.SyncNum)
                        {
                            canUpload = false;
                        }
                    }
                }

                // Uploads only when allowed and the snapshot is dirty; otherwise the entry counts
                // as done and is removed.
                if (canUpload && _offlineUser.SyncIsDirty)
                {
                    _offlineUser.SyncIsDirty = false;
                    GameServerRequestItem item = CreateUploadUserDataRequest(_offlineUser, UserDataSerializeType.ServerFull);
                    item.callBack = OfflineUsersRequestResult;
                    StartCoroutine(ConnectToServer(item));
                }
                else
                {
                    UpdateOfflineUsersSendStatus(1);
                }
            }
            else
            {
                // A failed download keeps the snapshot at the head to be retried after retryDelay.
                UpdateOfflineUsersSendStatus(-1);
            }
        }
        else if (cmd == GameServerRequestCmd.save)
        {
            // A successful save removes the snapshot; a failure keeps it at the head for another
            // full exchange later.
            if (ret == 0)
            {
                UpdateOfflineUsersSendStatus(1);
            }
            else
            {
                UpdateOfflineUsersSendStatus(-1);
            }
        }
    }

    /// <summary>
    /// 1 removes the head snapshot. Every call clears _offlineUser and stamps the time that the
    /// pacing checks in Update use.
    /// </summary>
    void UpdateOfflineUsersSendStatus(int value)
    {
        if (value == 1)
        {
            _offlineUsersQueue.RemoveAt(0);
            _offlineUsersDirty = true;
        }
        _offlineUsersSendStatus = value;
        _offlineUser = null;
        _lastOfflineUsers = TimeUtil.GetUTCTimestamp();
    }

    /// <summary>
    /// Does nothing if already loaded; marks the queue dirty so the file is rewritten on the next
    /// frame.
    /// </summary>
    void LoadOfflineUsersQueue()
    {
        if (_offlineUsersQueue != null)
        {
            return;
        }
        _offlineUsersDirty = true;
        _offlineUsersQueue = FileUtil.SafeBinartFormatterReadList<string>(Application.persistentDataPath + offlineUserFile);
    }

    /// <summary>
    /// Rewrites the whole list of snapshot strings and clears the dirty flag.
    /// </summary>
    void SaveOfflineUsersQueue()
    {
        FileUtil.SafeBinaryFormatterWrite(Application.persistentDataPath + offlineUserFile, _offlineUsersQueue);
        _offlineUsersDirty = false;
    }

    #region Server User Data

    /// <summary>
    /// 检查同步
    /// </summary>
    /// <returns>GameServerRequestCmd.userSyncCheck</returns>
    /// <param name="userModel">User model.</param>
    GameServerRequestItem CreateSyncCheckUserDataRequest(UserModel userModel)
    {
        return new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.userSyncCheck, CreateUserBaseMessage(userModel).ToString()));
    }

    /// <summary>
    /// 下载Server数据
    /// </summary>
    /// <returns>GameServerRequestCmd.user</returns>
    /// <param name="userModel">User model.</param>
    GameServerRequestItem CreateDownloadUserDataRequest(UserModel userModel)
    {
        return new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.user, CreateUserBaseMessage(userModel).ToString()));
    }

    /// <summary>
    /// 上传Server数据
    /// </summary>
    /// <returns>GameServerRequestCmd.save</returns>
    /// <param name="userModel">User model.</param>
    GameServerRequestItem CreateUploadUserDataRequest(UserModel userModel, UserDataSerializeType type)
    {
        return new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.save, userModel.SerializeToJson(type).ToString()));
    }

    #endregion
}
