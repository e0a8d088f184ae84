/*
 * Wraps the AppLovin rewarded video SDK behind one persistent instance that loads, shows and
 * reloads ads and keeps the user's ad timers in step. Awake starts the SDK and the first load
 * unless the device is low on memory; in that case every call returns early and Show reports
 * failure at once. Show stores the caller's callback. AppLovin events arrive in
 * onAppLovinEventReceived, which tracks loading, clears reward approval on an early close or a
 * rejection and, once the ad is hidden, requests the next ad and calls the callback. Update
 * retries failed loads after a wait and resets the cooldown timers held in VideoAdsModel.
 */
using System;
using UnityEngine;
using System.Collections;

public class HopVideoAds : MonoBehaviour
{
    public static HopVideoAds instance;
    public const string PLACEMENT_EXTRA_TASKS = "EXTRA_TASKS";
    public const string PLACEMENT_SHORTEN_BUILD_TIME = "SHORTEN_BUILD_TIME";
    public const string PLACEMENT_P1_ADD_LIFE = "P1_ADD_LIFE";
    public const string PLACEMENT_EXTRA_MOVES = "EXTRA_MOVES";
    public const string PLACEMENT_DOUBLE_REWARDS = "DOUBLE_REWARDS";
    
    /// <summary>
    /// Seconds left before a retry after a failed load; zero or below means no retry is pending.
    /// </summary>
    private float _tryLoadWaitingTimeSecsPassed;
    private bool _videoIsLoading;
    /// <summary>
    /// Set true on each Show and cleared by an early close or a rejection, so the callback receives
    /// whether the reward should be given.
    /// </summary>
    private bool _rewardApproved = true;
    private char[] _delimeter = new char[] { '|' };
    private System.Action<bool> _callback;
    
    public bool isLowMemoryDevice;
    [SerializeField]
    private int _tryLoadWaitingTimeSecs = 60;

    public HopVideoAds()
    { }

    void Awake()
    {
        // Each Awake overwrites the static instance, and the object survives scene loads.
        instance = this;
        DontDestroyOnLoad(gameObject);
        isLowMemoryDevice = GameConfig.IsLowMemoryDevice();
        if (isLowMemoryDevice)
        {
            return;
        }

        Initialize();
    }

    void Update()
    {
        if (isLowMemoryDevice)
        {
            return;
        }

        // Counts down in unscaled time, so a paused game still retries 60 s after a failed load; a
        // retry starts only if no ad is ready and no load is running.
        if (_tryLoadWaitingTimeSecsPassed > 0)
        {
            _tryLoadWaitingTimeSecsPassed -= Time.unscaledDeltaTime;
            if (_tryLoadWaitingTimeSecsPassed <= 0)
            {
                if (!this.IsCached() && !_videoIsLoading)
                {
                    Cache();
                }
            }
        }

        // The timer logic below needs a loaded user, so it is skipped until one exists.
        if ( GameManager.Instance.User == null )
        {
            return;
        }

        VideoAdsModel videoAdsModel = GameManager.Instance.User.videoAdsModel;
        int time = (int)Timmer.localTimeStamp;

        if (videoAdsModel.nextResetTimeTotal > 0)
        {
            // Once the total reset time has passed, both the time and the remaining counts are
            // reset.
            if (time > videoAdsModel.nextResetTimeTotal)
            {
                videoAdsModel.ResetTimeTotal();
                videoAdsModel.ResetRemainCounts();
            }
            else if (videoAdsModel.nextResetTimeTotal > time + VideoAdsConfig.Current.coldDownTimeSecs)
            {
                videoAdsModel.ResetTimeTotal();
            }
        }
        else if (GameManager.Instance.User.CurrMaxLevel + 1 >= VideoAdsConfig.Current.unlockLevel)
        {
            GameManager.Instance.User.videoAdsModel.ResetTimeTotal();
            GameManager.Instance.User.videoAdsModel.nextResetTimeAdd5 = time;
            GameManager.Instance.User.videoAdsModel.nextResetTimeDoubleLevelWinCoins = time;
        }

        // The same too-far-ahead rule applies to the add-five and double-coins timers.
        if (videoAdsModel.nextResetTimeAdd5 > 0 && videoAdsModel.nextResetTimeAdd5 > time + VideoAdsConfig.Current.coldDownTimeSecs)
        {
            videoAdsModel.ResetTimeAdd5();
        }
        if (videoAdsModel.nextResetTimeDoubleLevelWinCoins > 0 && videoAdsModel.nextResetTimeDoubleLevelWinCoins > time + VideoAdsConfig.Current.coldDownTimeSecs)
        {
            videoAdsModel.ResetTimeDoubleLevelWinCoins();
        }
    }

    private void Initialize()
    {
        if (isLowMemoryDevice)
        {
            return;
        }

        AppLovin.SetSdkKey(
            "YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        // The plugin delivers its events to the GameObject with this name, so the object must be
        // named HopVideoAds for onAppLovinEventReceived to be reached.
        AppLovin.SetUnityAdListener("HopVideoAds");
        Cache();
    }

    private void Cache()
    {
        if (isLowMemoryDevice)
        {
            return;
        }

        _videoIsLoading = true;
        AppLovin.LoadRewardedInterstitial();
    }

    public void Show(Action<bool> callback, string placement)
    {
        if (isLowMemoryDevice)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        // Each show request is reported to Adjust before the ad plays, whether or not the ad
        // completes.
        GameManager.Instance.AdjustHelper.PlayVideoAd();
        this._callback = callback;
        this._rewardApproved = true;
        // A null or empty placement uses the call without a placement.
        if (string.IsNullOrEmpty(placement))
        {
            AppLovin.ShowRewardedInterstitial();
        }
        else
        {
            AppLovin.ShowRewardedInterstitial(placement);
        }
    }

    public bool IsCached()
    {
        if (isLowMemoryDevice)
        {
            return false;
        }
        return AppLovin.IsIncentInterstitialReady();
    }

    /// <summary>
    /// Events are matched by substring and the first matching branch wins, so the order of the
    /// checks decides which branch handles an event.
    /// </summary>
    public void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("REWARDAPPROVED"))
        {
        }
        else if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            string[] parsedEvent = ev.Split(_delimeter);
        }
        else if (ev.Contains("LOADEDREWARDED"))
        {
            _videoIsLoading = false;
        }
        else if (ev.Contains("LOADREWARDEDFAILED"))
        {
            // A failed load arms the retry countdown that Update runs.
            _tryLoadWaitingTimeSecsPassed = _tryLoadWaitingTimeSecs;
            _videoIsLoading = false;
        }
        else if (ev.Contains("HIDDENREWARDED"))
        {
            // The next ad is requested as soon as this one closes, so one can be ready for the
            // following entry.
            AppLovin.LoadRewardedInterstitial();
            StartCoroutine(HIDDENREWARDED());
        }
        else if (ev.Contains("USERCLOSEDEARLY"))
        {
            this._rewardApproved = false;
        }
        else if (ev.Contains("VIDEOSTOPPED"))
        {
        }
        else if (ev.Contains("REWARDREJECTED"))
        {
            this._rewardApproved = false;
        }
    }

    private System.Collections.IEnumerator HIDDENREWARDED()
    {
        // Waits 0.2 s of game time before reporting, so any early-close or rejection event
        // received during the wait still changes _rewardApproved.
        yield return new WaitForSeconds(0.2f);
        if (this._callback != null)
        {
            this._callback(this._rewardApproved);
        }
    }
}
