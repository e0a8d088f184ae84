/*
 * Video-ad button that rewards one energy. On a successful ad it uses up one of the user's
 * remaining energy-ad views, flies a one-unit reward item, adds one energy tracked as a video-ad
 * gain and reports the reward; visibility is checked again whether or not the ad succeeded.
 */
using QuabeRex;
using QuabeRex.Track;
using UnityEngine;
using UnityEngine.UI;

public class AdsButtonEnergy : AdsButton
{
    [SerializeField]
    private FlyProp flyProp;

    protected override string placement
    {
        get { return "P1_ADD_LIFE"; }
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            Singleton<GameManager>.Instance.User.videoAdsModel.remainCountEnergy--;
            flyProp.item.num = 1;
            flyProp.Fly();
            Singleton<GameManager>.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.VideoAds);
            TrackReward();
        }

        CheckVisibleAndSetActive(false);
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfig.Current.energyShowCountMax <= 0;
    }

    protected override bool CheckCountEnough()
    {
        // True once no energy-ad views remain.
        return Singleton<GameManager>.Instance.User.videoAdsModel.remainCountEnergy <= 0;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Energy) + ".1";
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.EnergyBox;
    }
}
