/*
 * Base class for buttons that offer a rewarded video; it decides when the button is shown and runs
 * the play flow. CheckVisibleAndSetActive runs an ordered chain of checks, stores the first reason
 * that blocks the entry in hideReason and reports show or hide to the Tracker. A click tracks the
 * entry, and ShowAds then either hands playback to HopVideoAds with ShowOver as the callback or,
 * when no ad is loaded, shows a notice, hides the button and fires onHide. Subclasses supply the
 * award, track source, placement and closed check, and may override the other check hooks, which
 * default to not blocking.
 */
using UnityEngine;
using System;
using QuabeRex;

public abstract class AdsButton : MonoBehaviour
{
    protected UnityEngine.UI.Button _button;
    /// <summary>
    /// Reason from the last visibility check; it is sent with every later tracking event of this
    /// button, not only with hide events.
    /// </summary>
    protected VideoAdsTrackHideEntryReason hideReason;
    
    protected abstract string placement { get; }

    protected AdsButton()
    { 
    }

    /// <summary>
    /// Invoked only when a click finds no ad ready and the button hides itself.
    /// </summary>
    public Action onHide;
    public abstract string GetAward();
    public abstract VideoAdsTrackSource GetTrackSource();
    public abstract bool CheckClosed();

    protected virtual void Awake()
    {
        _button = GetComponent<UnityEngine.UI.Button>();
        // Needs a Button on the same GameObject; the listener is added once per Awake.
        _button.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClickEntry, this.GetTrackSource(), this.GetAward(), this.hideReason);
            this.ShowAds();
        });
    }

    protected virtual void ShowAds()
    {
        if (HopVideoAds.instance.IsCached())
        {
            // The connecting overlay and the stopped music stay until ShowOver undoes both, so
            // every path through HopVideoAds.Show has to end by calling the callback.
            ConnectingServerCanvas.instance.Show();
            SoundManager.Instance.StopBGMusic();
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.BeginPlay, GetTrackSource(), GetAward(), this.hideReason);
            HopVideoAds.instance.Show(ShowOver, placement);
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
            // Passes false so no second hide event is sent; the next line tracks the hide with the
            // NotReady reason instead of the stored one.
            this.CheckVisibleAndSetActive(false);
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, this.GetTrackSource(), this.GetAward(), VideoAdsTrackHideEntryReason.NotReady);
            if (onHide != null)
            {
                onHide();
            }
        }
    }

    public virtual void ShowOver( bool succ )
    {
        SoundManager.Instance.ResumeBGMusic();
        ConnectingServerCanvas.instance.Hide();
        if (succ)
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.PlayComplete, GetTrackSource(), GetAward(), hideReason);
            // Only a completed view uses up one of the global plays that CheckVisibleInner tests
            // through remainCountTotal.
            GameManager.Instance.User.videoAdsModel.remainCountTotal--;
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.PlayFailed, GetTrackSource(), GetAward(), hideReason);
        }
    }

    public virtual void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        bool visible = CheckVisible();
        this.gameObject.SetActive(visible);
        if (sendTrack)
        {
            if (visible)
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
            }
            else
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), hideReason);
            }
        }
    }

    public virtual bool CheckVisible()
    {
        bool visible = CheckVisibleInner();
        return visible;
    }

    private bool CheckVisibleInner()
    {
        // Cleared first, so a visible result reports None rather than a reason left over from an
        // earlier check.
        this.hideReason = VideoAdsTrackHideEntryReason.None;
        // The checks run in this order and the first match wins: a device that is offline and also
        // under the unlock level reports NetworkNotReachable, not LevelNotEnough.
        if (VideoAdsConfig.Current.totalShowCountMax == 0)
        {
            this.hideReason = VideoAdsTrackHideEntryReason.AdsNotOpen;
            return false;
        }
        else if (HopVideoAds.instance.isLowMemoryDevice)
        {
            this.hideReason = VideoAdsTrackHideEntryReason.IsLowMemoryDevice;
            return false;
        }
        else if (!NetworkStatus.Instance.IsConnectivity)
        {
            this.hideReason = VideoAdsTrackHideEntryReason.NetworkNotReachable;
            return false;
        }
        else if (!HopVideoAds.instance.IsCached())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.NotReady;
            return false;
        }
        else if (this.CheckLevelNotEnough())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.LevelNotEnough;
            return false;
        }
        else if (this.CheckClosed())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.Closed;
            return false;
        }
        else if (this.CheckPaid())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.HasPaid;
            return false;
        }
        else if (GameManager.Instance.User.videoAdsModel.CheckUnlockLimit())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.InstallDayLimit;
            return false;
        }
        else if (GameManager.Instance.User.videoAdsModel.remainCountTotal <= 0)
        {
            this.hideReason = VideoAdsTrackHideEntryReason.GlobalCountEnough;
            return false;
        }
        else if (CheckCountEnough())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.CountEnough;
            return false;
        }
        else if (CheckColdDown())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.Countdown;
            return false;
        }
        else if (AllTaskComplete())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.AllTaskComplete;
            return false;
        }
        else if (CheckTaskAnimationBlock())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.TaskAnimationBlock;
            return false;
        }
        else if (CheckAddFiveNotFirstTime())
        {
            this.hideReason = VideoAdsTrackHideEntryReason.AddFiveNotFirstTime;
            return false;
        }
        return true;
    }

    protected virtual bool CheckLevelNotEnough()
    {
        // The next level to play is CurrMaxLevel + 1. With unlockLevel 6, the entry stays hidden
        // at CurrMaxLevel 4 (5 < 6) and appears at 5 (6 < 6 is false).
        return GameManager.Instance.User.CurrMaxLevel + 1 < VideoAdsConfig.Current.unlockLevel;
    }

    protected virtual bool CheckCountEnough()
    {
        // Hook that a subclass overrides to add its own limit; the default never blocks.
        return false;
    }

    protected virtual bool CheckColdDown()
    {
        return false;
    }

    protected virtual bool CheckTaskAnimationBlock()
    {
        return false;
    }

    protected virtual bool CheckAddFiveNotFirstTime()
    {
        return false;
    }

    protected virtual bool AllTaskComplete()
    {
        return false;
    }

    protected virtual bool CheckPaid()
    {
        // The user's adsPaid flag hides the entry with the HasPaid reason.
        return GameManager.Instance.User.adsPaid;
    }

    protected void TrackReward()
    {
        // Sends ClaimReward with the same source, award and stored reason as the other events of
        // this button.
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClaimReward, GetTrackSource(), GetAward(), hideReason);
    }
}
