/*
 * Rewarded-video button that shortens a task's building time. On a successful view it uses one of
 * the user's remaining speed-ups and subtracts the configured seconds from the bound TaskInfo's
 * build timestamp. It then re-checks its own visibility without sending tracking.
 */
using UnityEngine;
using UnityEngine.UI;



public class AdsButtonBuildSpeedUp : AdsButton
{
    [HideInInspector]
    public TaskInfo taskInfo;

    [SerializeField]
    private Text _text;

    protected override string placement
    {
        get
        {
            return "SHORTEN_BUILD_TIME";
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _text.text = VideoAdsConfig.Current.buildingSpeedUpHours + LangConfig.Current.GetLangByKey("timeDisplay.hours");
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            GameManager.Instance.User.videoAdsModel.remainCountBuildingSpeedUp--;
            // taskInfo must be set before the video ends. With one configured hour, this moves the
            // stored build timestamp 3600 seconds earlier.
            taskInfo.SBuildTime -= VideoAdsConfig.Current.buildingSpeedUpSecs;
            TrackReward();
        }
        CheckVisibleAndSetActive(false);
    }

    protected override bool CheckCountEnough()
    {
        // Returns true once no speed-ups remain.
        return GameManager.Instance.User.videoAdsModel.remainCountBuildingSpeedUp <= 0;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfig.Current.buildingSpeedUpCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.BuildingSpeedUp;
    }

    public override string GetAward()
    {
        return "BuildingSpeedUp." + VideoAdsConfig.Current.buildingSpeedUpHours;
    }
}
