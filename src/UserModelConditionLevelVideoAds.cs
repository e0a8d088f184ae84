/*
 * Passes only when the user is one level below the video-ad unlock level and adsPaid is false;
 * with unlockLevel 10, that means CurrMaxLevel 9. When it passes, it also clears the last-and-new
 * task state and sets AdsButtonTask.forceShow, so evaluating it has side effects.
 */
using QuabeRex;
using UnityEngine;
using CinemaDirector;

public class UserModelConditionLevelVideoAds : UserModelCondition
{
    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user))
            return false;

        var unlock = user.CurrMaxLevel+1 == VideoAdsConfig.Current.unlockLevel && !user.adsPaid;
        if (unlock)
        {
            user.taskLastAndNewState.ClearTaskLastAndNewState();
            AdsButtonTask.forceShow = true;
        }

        return unlock;
    }
}
