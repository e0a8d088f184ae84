/*
 * Every public Track method goes through Send, which adds the common fields in WithCommonFields,
 * serializes the dictionary with MTJSON and starts a Post coroutine. TrackPay uses the same field
 * merge but returns the dictionary instead of posting it. The singleton comes from Awake, a scene
 * lookup or a new persistent object. The tracking id is made on first use and read back from
 * PlayerPrefs after that. Nothing is queued: an event raised while baseUrl is empty or the
 * component is inactive is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using QuabeRex.Track;
using QuabeRex.Utils;

/// <summary>
/// Sends the game's analytics events to baseUrl. Each event carries its action and values
/// (v1, v2, ...) and the fields common to all events: app id, tracking id, time, config version
/// and platform. The JSON body is posted signed with the MD5 of body + signKey in a "sign" header,
/// as GameServerHelper signs its requests; a post that fails (offline) is dropped.
/// </summary>
public class Tracker : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key of the generated id; renaming it would give every device a new id, and
    /// CheckTrackChangeId would then report a changeTrackId event.
    /// </summary>
    private const string TrackIdKey = "Tracker_TrackId";

    /// <summary>
    /// Set by Awake; the Instance getter fills it from the scene while it is still null.
    /// </summary>
    private static Tracker _instance;

    /// <summary>
    /// These four are set on the component; an empty baseUrl turns every Send into a no-op.
    /// </summary>
    public string appId;
    public string signKey;
    public string baseUrl;
    public int confVersion;

    /// <summary>
    /// Cached after the first TrackId read, so each Tracker reads PlayerPrefs for the id at most
    /// once.
    /// </summary>
    private DeviceID _trackId;

    /// <summary>
    /// The tracker GameManager added, or one made on first use before that.
    /// </summary>
    public static Tracker Instance
    {
        get
        {
            if (_instance == null)
            {
                // Finds a Tracker already in the scene whose Awake has not run yet.
                _instance = FindObjectOfType<Tracker>();
            }
            if (_instance == null)
            {
                // AddComponent on this active object runs Awake at once, which assigns _instance,
                // so the getter returns the new tracker; DontDestroyOnLoad keeps it across scene
                // loads.
                GameObject go = new GameObject("Tracker");
                DontDestroyOnLoad(go);
                go.AddComponent<Tracker>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The id this device is tracked by, made once and kept in PlayerPrefs.
    /// </summary>
    public DeviceID TrackId
    {
        get
        {
            if (_trackId == null)
            {
                string id = PlayerPrefs.GetString(TrackIdKey, string.Empty);
                // A missing or empty stored id gets a new GUID in "N" format (32 hex digits, no
                // hyphens), saved at once so later launches reuse it.
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(TrackIdKey, id);
                    PlayerPrefs.Save();
                }
                // Only the type label depends on the platform, IDFV on iPhone and AAID elsewhere;
                // the id is the random GUID either way.
                DeviceIDType type = Application.platform == RuntimePlatform.IPhonePlayer ? DeviceIDType.IDFV : DeviceIDType.AAID;
                _trackId = new DeviceID(id, type);
            }
            return _trackId;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// A user saved with another device's tracking id (data restored on a new device) is tracked
    /// and moved to this device's id.
    /// </summary>
    public void CheckTrackChangeId()
    {
        UserModel user = GameManager.Instance.User;
        string id = TrackId.id;
        // When both ids match nothing is sent.
        if (user.devId != id)
        {
            // Sent before devId is overwritten, so the event carries the old id first and then the
            // new one.
            Send("changeTrackId", user.devId, id);
            user.devId = id;
        }
    }

    public void Track(string action, params string[] values)
    {
        // The strings go straight into a TrackEvent, the same path the private Send overload uses
        // for object values.
        Send(new TrackEvent(action, values));
    }

    public void TrackInstall()
    {
        Send("install", Application.platform);
    }

    public void TrackDeviceInfo()
    {
        // systemMemorySize is in megabytes; the screen size is in pixels at the moment of the
        // call.
        Send("deviceInfo", Application.platform, SystemInfo.systemMemorySize, Screen.width, Screen.height, Application.systemLanguage);
    }

    public void TrackLogin(int launch)
    {
        Send("login", launch);
    }

    public void TrackBackground(double offlineSeconds, double todayOnlineSeconds)
    {
        // The casts truncate toward zero: 12.9 offline seconds is sent as 12.
        Send("background", (long)offlineSeconds, (long)todayOnlineSeconds);
    }

    public void TrackCheatOpen()
    {
        Send("cheatOpen");
    }

    public void TrackNotifySetting(string setting)
    {
        Send("notifySetting", setting);
    }

    public void TrackPanelOpen(string panel, string source)
    {
        Send("panelOpen", panel, source);
    }

    public void TrackPanelClose(string panel, int closeType, string source)
    {
        Send("panelClose", panel, closeType, source);
    }

    public void TrackLevelMap(long seconds)
    {
        Send("levelMap", seconds);
    }

    public void TrackLevelStart(LevelModeInfo mode, int seedId)
    {
        // The level number is read from GameManager.Instance.currLevel at call time, not taken
        // from the mode.
        Send("levelStart", GameManager.Instance.currLevel, seedId, mode);
    }

    public void TrackLevelEnd(LevelLog log)
    {
        Send("levelEnd", log.level, log.result, log.seedId, log.initMoves, log.currMoves, log.moveStepLeft,
             log.addFiveStep, log.numProps, log.coinObtained, log.timePassed);
    }

    public void TrackLevelDetail(LevelLog log)
    {
        Send("levelDetail", log.level, log.result, log.SerializeToJson().ToString());
    }

    public void TrackTutor(int tutorId, int step, int times)
    {
        Send("tutor", tutorId, step, times);
    }

    public void TrackGotProp(string systemId, int num, TrackGotSource source, int total)
    {
        Send("gotProp", systemId, num, source, total);
    }

    public void TrackUseProp(string systemId, int total)
    {
        Send("useProp", systemId, total);
    }

    public void TrackGotCash(int num, TrackGotSource source, int total)
    {
        Send("gotCash", num, source, total);
    }

    public void TrackUseCash(int num, string source, string detail, int total)
    {
        Send("useCash", num, source, detail, total);
    }

    public void TrackGetEnergy(int num, TrackGotSource source)
    {
        Send("getEnergy", num, source);
    }

    public void TrackUnlockSkin(string source, string skinId, int index)
    {
        Send("unlockSkin", source, skinId, index);
    }

    /// <summary>
    /// One step of the skin panel: opening it, cancelling, or confirming a skin (gotSkin when it
    /// was unlocked or bought now, changed when it differs from the one worn).
    /// </summary>
    public void TrackSkinCustomize(string skinId, SkinCustomizePanelEntry entry, int toggleCount, int skinIndex,
                                   bool gotSkin, bool changed, bool opened, string validSkins)
    {
        Send("skinCustomize", skinId, entry, toggleCount, skinIndex, gotSkin, changed, opened, validSkins);
    }

    public void TrackTaskActive(string taskId)
    {
        // The three task events share the action "task" and differ only in their first value:
        // active, build or finish.
        Send("task", "active", taskId);
    }

    public void TrackTaskBuild(string taskId)
    {
        Send("task", "build", taskId);
    }

    public void TrackTaskFinish(TaskInfo task)
    {
        Send("task", "finish", task.Id);
    }

    public void TrackDailybonus(DailyBonusTrackAction action, int dayIndex, int dayIndexInCycle, string reward)
    {
        Send("dailyBonus", action, dayIndex, dayIndexInCycle, reward);
    }

    public void TrackEvaluation(TrackEvaluationAction action)
    {
        Send("evaluation", action);
    }

    public void TrackVideoAds(VideoAdsTrackAction action, VideoAdsTrackSource source, string award,
                              VideoAdsTrackHideEntryReason hideReason)
    {
        Send("videoAds", action, source, award, hideReason);
    }

    public void TrackReceivedMail(MailData mail)
    {
        Send("receivedMail", 1, mail.ID, mail.mailType);
    }

    public void TrackReceivedMail(IList<MailData> mails)
    {
        List<string> ids = new List<string>();
        foreach (MailData mail in mails)
        {
            ids.Add(mail.ID);
        }
        // Sends the count and the IDs joined by commas, with no mail types: mails with IDs 7 and 9
        // give 2 and "7,9".
        Send("receivedMail", mails.Count, string.Join(",", ids));
    }

    public void TrackPastMail(MailData mail)
    {
        Send("pastMail", mail.ID, mail.mailType);
    }

    public void TrackHandleMail(MailData mail, int removeType, int secondsInBox)
    {
        Send("handleMail", mail.ID, mail.mailType, removeType, secondsInBox);
    }

    public void TrackClickMail()
    {
        Send("clickMail");
    }

    public void TrackSyncChoose(bool useServer, string localData, string serverData)
    {
        // The bool becomes the text "server" or "local"; both data strings are sent as given.
        Send("syncChoose", useServer ? "server" : "local", localData, serverData);
    }

    public void FriendsCount(int facebookFriends, int otherFriends)
    {
        Send("friendsCount", facebookFriends, otherFriends);
    }

    public void StartFbLogin(SocialTrackSource source, FBLoginTrackAction action)
    {
        Send("fbLogin", source, action);
    }

    public void Share(SocialTrackSource source, ShareAction action)
    {
        Send("share", source, action);
    }

    public void AddFriends(AddFriendSource source, SocialAction action)
    {
        Send("addFriends", source, action);
    }

    public void SendGift(SysteItemType type, object subType, SocialTrackSource source, SocialAction action)
    {
        Send("sendGift", type, subType, source, action);
    }

    public void AskGift(SysteItemType type, object subType, SocialTrackSource source, SocialAction action)
    {
        Send("askGift", type, subType, source, action);
    }

    public void FacebookAcceptGift(string facebookId, string source, string fromId, string giftType)
    {
        Send("acceptGift", facebookId, source, fromId, giftType);
    }

    public void TrackVisitFriends(VisitFriendType type, bool fakeSkin)
    {
        Send("visitFriends", type, fakeSkin);
    }

    /// <summary>
    /// The purchase's tracking record, not sent here: it goes to the billing server with the
    /// purchase, which records it once the payment is confirmed.
    /// </summary>
    public Dictionary<string, object> TrackPay(int gems, int coins, int cents, string currency, string source,
                                               string iapId, string iapKey)
    {
        // Uses the same field merge as Send, so the record already holds the tid and the time of
        // this call.
        return WithCommonFields(new TrackEvent("pay", gems, coins, cents, currency, source, iapId, iapKey));
    }

    /// <summary>
    /// Sends a level's recorded play (GamePlayTracker).
    /// </summary>
    internal void TrackGamePlay(GameResult result, MTJSONObject record)
    {
        Send("gamePlay", result, record.ToString());
    }

    private void Send(string action, params object[] values)
    {
        Send(new TrackEvent(action, values));
    }

    private void Send(TrackEvent trackEvent)
    {
        // Returning here drops the event, and it also keeps StartCoroutine from being called on an
        // inactive object, which Unity refuses.
        if (string.IsNullOrEmpty(baseUrl) || !isActiveAndEnabled)
        {
            return;
        }
        // Serializing now fixes the posted body to the values at the moment of the call.
        StartCoroutine(Post(MTJSON.Serialize(WithCommonFields(trackEvent))));
    }

    private Dictionary<string, object> WithCommonFields(TrackEvent trackEvent)
    {
        // The common fields are written after the event's own entries, so they replace any key of
        // the same name the event produced.
        Dictionary<string, object> data = trackEvent.ToDictionary();
        data["appId"] = appId;
        data["tid"] = TrackId.id;
        data["tidType"] = TrackId.type.ToString();
        data["time"] = TimeUtil.GetUTCTimestamp();
        data["confVersion"] = confVersion;
        data["platform"] = Application.platform.ToString();
        return data;
    }

    private IEnumerator Post(string message)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        // The signature covers exactly the string that is encoded as the body, so the receiver can
        // recompute it from the raw body and the shared key.
        headers["sign"] = MTSecurity.Md5Sum(message + signKey);
        headers["Content-Type"] = "application/json";
        // Giving WWW a body makes the request a POST.
        WWW www = new WWW(baseUrl, Encoding.UTF8.GetBytes(message), headers);
        // Waiting keeps the request running until it ends; the response is never read.
        yield return www;
    }
}
