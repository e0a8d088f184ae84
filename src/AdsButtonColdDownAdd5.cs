/*
 * Rewarded-video button on the extra-moves popup, with a cooldown based on the user's
 * nextResetTimeAdd5. A successful view tracks the reward, starts a new cooldown of
 * coldDownTimeSecs from now, and grants the moves through the enclosing AddFiveStep. For that
 * reason the button must sit under that popup.
 */
using UnityEngine;


/// <summary>
/// 加五步视频广告按钮
/// </summary>
public class AdsButtonColdDownAdd5 : AdsButtonColdDown
{
    protected override string placement
    {
        get
        {
            return "EXTRA_MOVES";
        }
    }

    protected override int NextResetTime()
    {
        return GameManager.Instance.User.videoAdsModel.nextResetTimeAdd5;
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        
        if (succ)
        {
            TrackReward();
            GameManager.Instance.User.videoAdsModel.ResetTimeAdd5();
            gameObject.GetComponentInParent<AddFiveStep>().OnAdd5MovesAds();
        }
    }

    protected override bool CheckAddFiveNotFirstTime()
    {
        // Returns true once the level log's addFiveStep is non-zero.
        return LevelController.Current.levelLog.addFiveStep != 0;
    }

    public override bool CheckClosed()
    {
        return !VideoAdsConfig.Current.addFiveAdsOpen;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.AddFive;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Prop, PropsType.Add5Moves) + ".1";
    }

    protected override bool CheckPaid()
    {
        return GameManager.Instance.User.adsPaid1;
    }
}
