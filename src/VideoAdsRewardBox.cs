/*
 * Popup that presents the task video-ad coin reward and lets the player either collect it or watch
 * another ad. Showing it registers for ADS_BUTTON_HIDE, chooses between the ad button and the
 * collect button, and starts a coin animation that counts the amount up; hiding unregisters. Two
 * flags gate input: inAnimationIsPlaying while the count-up runs and blockEvent while a reward
 * flies out. Both collecting and watching another fly the coins out, but only collecting closes
 * the box.
 */
using QuabeRex;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdsRewardBox : PopupPanel
{
    [SerializeField] private FlyProp _flyProp;
    [SerializeField] private AdsButtonTaskReward _adsButton;
    [SerializeField] private GameObject _collectButton;
    /// <summary>
    /// Set by RewardAndClose and by the ad button during its fly-out; cleared when the box is shown
    /// again or when the watch-another fly-out finishes.
    /// </summary>
    [HideInInspector] public bool blockEvent;
    [HideInInspector] public bool inAnimationIsPlaying;
    [SerializeField] private Text _numText;
    [SerializeField] private SkeletonGraphic _coinAnim;
    [SerializeField] private GameObject _coinImg;

    public override bool CanEscape()
    {
        // While the count-up or a fly-out runs, returns true without acting. Otherwise, when the
        // base allows escape, it collects the reward, which also closes the box.
        if (inAnimationIsPlaying) return true;
        if (blockEvent)
            return true;
        if (!base.CanEscape())
            return false;
        RewardAndClose();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _coinImg.SetActive(false);
        blockEvent = false;
        EventManager.RegisterEvent(AdsButtonTaskReward.ADS_BUTTON_HIDE, OnRewardBoxAdsButtonHide);
        _adsButton.CheckVisibleAndSetActive(true);
        // Only one of the two buttons is visible: collect appears only when the ad button has
        // hidden itself.
        _collectButton.SetActive(!_adsButton.gameObject.activeSelf);
        _numText.text = VideoAdsConfig.Current.taskCoinsReward.ToString();
        DelayPlayCoinAnim();
    }

    public void HideCoinAndNum()
    {
        _coinImg.SetActive(false);
        _numText.gameObject.SetActive(false);
        _coinAnim.gameObject.SetActive(false);
    }

    public void DelayPlayCoinAnim()
    {
        StartCoroutine(DelayPlayCoinAnimInner(0.2f));
    }

    private System.Collections.IEnumerator DelayPlayCoinAnimInner(float delay)
    {
        inAnimationIsPlaying = true;
        _coinImg.SetActive(false);
        _numText.gameObject.SetActive(false);
        _coinAnim.gameObject.SetActive(false);
        // Text and coin stay hidden for the delay (0.2 seconds from DelayPlayCoinAnim); then the
        // coin plays its in clip followed by a looping still.
        yield return new WaitForSeconds(delay);
        _numText.gameObject.SetActive(true);
        _coinAnim.gameObject.SetActive(true);
        _coinAnim.Skeleton.PoseWithAnimation("in", 0f, false);
        _coinAnim.AnimationState.SetAnimation(0, "in", false);
        _coinAnim.AnimationState.AddAnimation(0, "still", true, 0);
        var gapTime = 0.04f;
        var upgradeTimes = 10f;
        for (var i = 0; i < upgradeTimes; i++)
        {
            // Ten steps 0.04 seconds apart count the number up and fade it in. With a reward of
            // 25, step 1 shows 2 at alpha 0.1, step 5 shows 12 at 0.5 and step 10 shows 25 at 1.
            var percentage = (i + 1) * 1f / upgradeTimes;
            _numText.text = ((int) (VideoAdsConfig.Current.taskCoinsReward * percentage)).ToString();
            _numText.color = new Color(_numText.color.r, _numText.color.g, _numText.color.b, percentage);
            yield return new WaitForSeconds(gapTime);
        }
        // Until this point CanEscape, RewardAndClose and the ad button's press do nothing.
        inAnimationIsPlaying = false;
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }

    protected override void OnHideEffectStart()
    {
        EventManager.UnregisterEvent(AdsButtonTaskReward.ADS_BUTTON_HIDE, OnRewardBoxAdsButtonHide);
    }

    private void OnRewardBoxAdsButtonHide()
    { 
        // The collect button is shown only while the box is active in the hierarchy.
        if (gameObject != null && gameObject.activeInHierarchy )
        {
            _collectButton.SetActive(true);
        }
    }

    public void RewardAndClose()
    {
        if (inAnimationIsPlaying) return;
        // Also does nothing while IsShowOrHide reports true.
        if (IsShowOrHide())
            return;
        if (blockEvent)
            return;
        // Set before the fly-out and not cleared here; it is cleared the next time the box is
        // shown.
        blockEvent = true;
        _coinImg.SetActive(true);
        UserInfo.Current.goldPropertyView.ClearDelayValues();
        _flyProp.item.type = SysteItemType.Diamond;
        _flyProp.item.num = VideoAdsConfig.Current.taskCoinsReward;
        _coinAnim.AnimationState.SetAnimation(0, "out", false);
        // The first callback hides the coin and number and closes the box; no second callback is
        // given.
        _flyProp.Fly(() =>
        {
            _coinImg.SetActive(false);
            _numText.gameObject.SetActive(false);
            PopupPanelManager.Current.HideVideoAdsRewardBox(this);
        }, null);
    }

    /// <summary>
    /// Same fly-out as RewardAndClose, but without the guards or the flag, and the box stays open.
    /// The second callback runs flyOver and then resets the number to the full reward for the next
    /// count-up.
    /// </summary>
    public void RewardWatchAnother(System.Action flyOver)
    {
        _coinImg.SetActive(true);
        UserInfo.Current.goldPropertyView.ClearDelayValues();
        _flyProp.item.type = SysteItemType.Diamond;
        _flyProp.item.num = VideoAdsConfig.Current.taskCoinsReward;
        _coinAnim.AnimationState.SetAnimation(0, "out", false);
        _flyProp.Fly(() =>
        {
            _coinImg.SetActive(false);
            _numText.gameObject.SetActive(false);
        }, () =>
        {
            flyOver();
            _numText.text = VideoAdsConfig.Current.taskCoinsReward.ToString();
        });
    }
}
