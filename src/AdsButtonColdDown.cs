/*
 * Base class for rewarded-video buttons that wait out a cooldown. A small state machine decides
 * the look: Normal shows the text and enables the button, ColdDown shows a countdown to
 * NextResetTime and disables it, and Invisible deactivates the whole object.
 * CheckVisibleAndSetActive picks the state from CheckVisible and hideReason, and it runs whenever
 * the object is enabled. While in ColdDown, LateUpdate ticks the timer against
 * Timmer.localTimeStamp and returns the button to Normal when the time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// 带倒计时的视频广告按钮
/// </summary>
public abstract class AdsButtonColdDown : AdsButton
{
    protected enum State
    {
        None,
        Normal,
        Invisible,
        ColdDown,
    }

    [SerializeField]
    private Text _coldDownText;
    
    [SerializeField]
    private GameObject _text;
    
    protected State _state;
    
    /// <summary>
    /// 获取广告冷却解除的时间
    /// </summary>
    protected abstract int NextResetTime();
	
    protected override void Awake()
    {
        base.Awake();
        _state = State.Normal;
        _coldDownText.gameObject.SetActive(false);
        _text.SetActive(true);
        _button.interactable = true;
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            _button.interactable = false;
            // Moving to None means a later SetState(Normal) is not skipped by its same-state
            // check, so the text and the interactable button get restored.
            if (_state == State.Normal)
            {
                _state = State.None;
            }
        }
    }

    private void OnEnable()
    {
        CheckVisibleAndSetActive();
    }

    void LateUpdate()
    {
        switch (_state)
        {
            case State.ColdDown:
                // For example, a reset time of 1000 at local time 400.5 leaves 599.5 and shows
                // FormatTime(599). Once the value goes negative, the button tracks a show entry
                // and returns to Normal.
                double left = NextResetTime() - Timmer.localTimeStamp;
                if (left >= 0)
                {
                    _coldDownText.text = StringUtil.FormatTime((int)left);
                }
                else
                {
                    CheckVisible();
                    Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
                    SetState(State.Normal);
                }
                break;
            
            case State.Invisible:
                // 这个切换显示时, 会主动通知
                break;

            case State.Normal:
                // 这个切换显示时, 会主动通知
                break;

            default:
                break;
        }
    }

    private void SetState(State s)
    {
        // Repeating the current state does nothing, so the UI changes below run only on a real
        // transition.
        if (_state == s)
        {
            return;
        }
        
        _state = s;
        switch (_state)
        {
            case State.ColdDown:
                _coldDownText.gameObject.SetActive(true);
                _text.SetActive(false);
                _button.interactable = false;
                break;
            case State.Invisible:
                // Deactivating the object also stops LateUpdate. OnEnable re-runs the visibility
                // check when the object is shown again.
                gameObject.SetActive(false);
                break;
            case State.Normal:
                _coldDownText.gameObject.SetActive(false);
                _text.SetActive(true);
                _button.interactable = true;
                break;
            default:
                break;
        }
    }

    protected override bool CheckColdDown()
    {
        return NextResetTime() - Timmer.localTimeStamp > 0;
    }
    
    public override void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        bool res = CheckVisible();
        if (res)
        {
            SetState(State.Normal);
        }
        else
        {
            // Only a countdown reason keeps the button on screen with a timer; any other reason
            // hides it.
            if (hideReason == VideoAdsTrackHideEntryReason.Countdown)
            {
                SetState(State.ColdDown);
            }
            else
            {
                SetState(State.Invisible);
            }
        }
        if (sendTrack)
        {
            if (res)
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
            }
            else
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), hideReason);
            }
        }
    }
}
