/*
 * Rewarded-video button for the extra-tasks placement, paired with a VideoAdsRewardBox popup. A
 * press first runs the box's fly-out of the current reward, then the base ad flow. When the ad
 * reports back through ShowOver, a success spends one remaining task view, adds the configured
 * coin reward and replays the box's coin animation, while a failure hides the box. Whenever the
 * button goes away, ADS_BUTTON_HIDE is raised so the box can offer its collect button instead.
 */
using QuabeRex;
using UnityEngine;

public class AdsButtonTaskReward : AdsButton
{
    public const string ADS_BUTTON_HIDE = "ADS_BUTTON_HIDE";

    [SerializeField] private VideoAdsRewardBox _boxContainer;

    protected override string placement { get { return "EXTRA_TASKS"; } }

    protected override void Awake()
    {
        base.Awake();
        // Subscribed here and removed in OnDestroy, so the handler does not outlive the component.
        onHide += HideContainerBox;
    }

    private void OnDestroy()
    {
        onHide -= HideContainerBox;
    }

    private void HideContainerBox()
    {
        PopupPanelManager.Current.HideVideoAdsRewardBox(_boxContainer);
        EventManager.ExecuteEvent(ADS_BUTTON_HIDE);
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTask--;
            // ShowOver queues the amount on the gold display with a float.MaxValue delay; the box
            // clears these delayed values again before its next fly-out.
            UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, VideoAdsConfig.Current.taskCoinsReward, false);
            Singleton<GameManager>.Instance.User.AddCash(VideoAdsConfig.Current.taskCoinsReward, TrackGotSource.VideoAds);
            TrackReward();
            _boxContainer.DelayPlayCoinAnim();
        }
        else
        {
            HideContainerBox();
            return;
        }
        // After a success the button rechecks whether it should stay visible; if that turned it
        // off, the box is told so it can show the collect button.
        CheckVisibleAndSetActive(false);
        if (!gameObject.activeSelf)
        {
            EventManager.ExecuteEvent(ADS_BUTTON_HIDE);
        }
    }

    protected override void ShowAds()
    {
        // Presses are ignored while the box is flying a reward out or still counting up its coins.
        // blockEvent stays set until the fly-out finishes, so a second press cannot start a second
        // ad.
        if (_boxContainer.blockEvent || _boxContainer.inAnimationIsPlaying) return;
        _boxContainer.blockEvent = true;
        _boxContainer.RewardWatchAnother(() =>
        {
            _boxContainer.blockEvent = false;
            base.ShowAds();
        });
    }

    protected override bool CheckCountEnough()
    {
        // True once the remaining task view count is zero or below.
        return Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTask <= 0;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfig.Current.taskShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.TaskReward;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Diamond, null) + "." + VideoAdsConfig.Current.taskCoinsReward;
    }
}
