/*
 * Configures the Adjust SDK as a single scene instance and reports game milestones to it as
 * events. Awake picks the log level and environment from the cheat flag before the base class
 * starts the SDK. Login, FirstPassLevel and the ad and login helpers each map a milestone to an
 * event token and send it through SendEvent. GetIAPTrackInfo does not send anything itself; it
 * builds a dictionary for a server-to-server purchase report, filled with the app token, Adjust id
 * and device id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;
using QuabeRex;
using QuabeRex.Utils;

public class AdjustHelper : com.adjust.sdk.Adjust
{
    /// <summary>
    /// Static, so a second copy created by a later scene can find the first one and destroy itself.
    /// </summary>
    private static AdjustHelper _adjustHelper = null;
    /// <summary>
    /// Holds the UTC second in which Login last ran, so repeated calls within the same second do
    /// nothing.
    /// </summary>
    private int _lastLoginCheckTime;

    public override void Awake()
    {
        if (_adjustHelper != null && _adjustHelper != this)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        _adjustHelper = this;

        // With manual start off, base.Awake starts the SDK itself, so every setting below must be
        // assigned before that call.
        startManually = false;

        appToken = "YOUR_ADJUST_APP_TOKEN";

        // Cheat builds report to the sandbox with verbose logs and printed attribution; all other
        // builds go to production and log only errors.
        if (GameManager.Instance.IsCheat)
        {
            logLevel = AdjustLogLevel.Verbose;
            environment = AdjustEnvironment.Sandbox;
            printAttribution = true;
        }
        else
        {
            logLevel = AdjustLogLevel.Error;
            environment = AdjustEnvironment.Production;
            printAttribution = false;
        }

        base.Awake();
    }

    public void Login(int installUTCTime)
    {
        int currTime = (int)TimeUtil.GetUTCTimestamp();
        if (_lastLoginCheckTime == currTime)
        {
            return;
        }
        _lastLoginCheckTime = currTime;

        // Both times are cut to the start of their day, so count is a calendar day number with the
        // install day as day 1: installing late one evening and logging in the next morning gives
        // count 2.
        DateTime installDay = TimeUtil.GetDayStart(TimeUtil.FromUTCTimestamp(installUTCTime));
        DateTime curDay = TimeUtil.GetDayStart(TimeUtil.FromUTCTimestamp(currTime));
        string token = string.Empty;
        TimeSpan offsetDay = curDay.Subtract(installDay);
        int count = offsetDay.Days + 1;
        if (count == 2)
        {
            // Each milestone flag is written to PlayerPrefs before its event is sent, so each
            // event fires at most once per device even if Login runs again that day.
            if (PlayerPrefs.GetInt("AdjustHelper_Login_2", 0) == 0)
            {
                token = "EVENT_TOKEN_LOGIN_DAY_2";
                PlayerPrefs.SetInt("AdjustHelper_Login_2", 1);
            }
        }
        else if (count == 7)
        {
            if (PlayerPrefs.GetInt("AdjustHelper_Login_7", 0) == 0)
            {
                token = "EVENT_TOKEN_LOGIN_DAY_7";
                PlayerPrefs.SetInt("AdjustHelper_Login_7", 1);
            }
        }
        else if (count == 14)
        {
            if (PlayerPrefs.GetInt("AdjustHelper_Login_14", 0) == 0)
            {
                token = "EVENT_TOKEN_LOGIN_DAY_14";
                PlayerPrefs.SetInt("AdjustHelper_Login_14", 1);
            }
        }

        if (token.Length > 0)
        {
            SendEvent(token);
        }
    }

    public void FirstPassLevel(int level)
    {
        string token = string.Empty;
        if (level == 15)
        {
            token = "EVENT_TOKEN_PASS_LEVEL_15";
        }
        else if (level == 20)
        {
            token = "EVENT_TOKEN_PASS_LEVEL_20";
        }

        if (token.Length > 0)
        {
            SendEvent(token);
        }
    }

    public void PlayVideoAd()
    {
        string token = "EVENT_TOKEN_PLAY_VIDEO_AD";
        SendEvent(token); 
    }

    public void FirstLoginFacebookEvent()
    {
        string token = "EVENT_TOKEN_FIRST_FACEBOOK_LOGIN";
        SendEvent(token); 
    }

    public Dictionary<string, object> GetIAPTrackInfo(int num, string currency)
    { 
        string token = "EVENT_TOKEN_IAP";
        Dictionary<string, object> jObject = new Dictionary<string,object>();
        // Dictionary.Add throws on a duplicate key, so the keys added after this call must not
        // collide with the shared ones, including the device id key chosen by GetIdInfo.
        UpdateServerTrack(ref jObject);
        jObject.Add("event_token", token);
        // num is divided by 100, so 499 becomes 4.99f revenue.
        jObject.Add("revenue", num / 100.0f);
        jObject.Add("currency", currency);
        // Reports the same environment that Awake chose, so sandbox purchases stay apart from
        // production data.
        if (environment == AdjustEnvironment.Production)
        {
            jObject.Add("environment", "production");
        }
        else
        {
            jObject.Add("environment", "sandbox");
        }
        return jObject;
    }

    
    void UpdateServerTrack(ref Dictionary<string, object> jObject)
    {
        jObject.Add("app_token", appToken);
        jObject.Add("s2s", 1);
        // "O" is the round-trip ISO 8601 format, here taken from local time together with its
        // offset.
        jObject.Add("created_at", DateTime.Now.ToString("O"));
        jObject.Add("adid", Adjust.getAdid());
        string key, id;
        GetIdInfo(out key, out id);
        // The device id is stored under a key chosen by its type, for example "gps_adid" for an
        // AAID.
        jObject.Add(key, id);
    }

    void GetIdInfo(out string key, out string id)
    {
        DeviceID deviceId = Tracker.Instance.TrackId;
        id = deviceId.id;
        switch (deviceId.type)
        {
            case DeviceIDType.IDFA:
                key = "idfa";
                break;
            case DeviceIDType.IDFV:
                key = "idfv";
                break;
            case DeviceIDType.AAID:
                key = "gps_adid";
                break;
            default:
                // Types without a mapping use the enum name itself as the key.
                key = deviceId.type.ToString();
                break;
        }
    }

    void SendEvent(string token)
    {
        AdjustEvent adjustEvent = new AdjustEvent(token);
        Adjust.trackEvent(adjustEvent);
    }
}
