using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// The game's achievements on the platform's social service. The player is signed in at Init;
/// while not signed in nothing is reported and the achievements button stays hidden. Signing in
/// reports the task achievements already earned. Each achievement is reported once a session.
/// </summary>
public class UnitySocial : Singleton<UnitySocial>
{
    private const string CouchSkinId = "sofa";
    private const int PopularityVisitorCount = 1;

    private readonly HashSet<string> _unlocked = new HashSet<string>();

    public bool Activeable
    {
        get { return Social.localUser.authenticated; }
    }

    public void Init()
    {
        Social.localUser.Authenticate(OnAuthenticated);
    }

    private void OnAuthenticated(bool success)
    {
        if (success)
        {
            AchievementConfig.Current.TryGotAchievementIds();
        }
    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void UnlockAchievement(string achievementId)
    {
        if (!Activeable || _unlocked.Contains(achievementId))
        {
            return;
        }
        Social.ReportProgress(achievementId, 100.0, success =>
        {
            if (success)
            {
                _unlocked.Add(achievementId);
            }
        });
    }

    public void TryGotFirstEditerAchievement()
    {
        UnlockAchievement(GPGSIds.achievement_redecorate);
    }

    public void TryGotSwitchColorAndColorAchievement()
    {
        UnlockAchievement(GPGSIds.achievement_double_rainbow);
    }

    public void TryGotVisitUnlockSkinAchievement(string id)
    {
        if (id == CouchSkinId)
        {
            UnlockAchievement(GPGSIds.achievement_couch_hunter);
        }
    }

    /// <summary>
    /// dayIndex is the day of the next bonus, so passing the cycle's length means a whole cycle of
    /// daily bonuses was claimed.
    /// </summary>
    public void TryDailyBoundsIndexAchievement(int dayIndex)
    {
        if (dayIndex > HopDailyBonusModel.CYCLE_COUNT)
        {
            UnlockAchievement(GPGSIds.achievement_the_fancy_box);
        }
    }

    public void TryVisitorAchievement(int visitCount)
    {
        if (visitCount >= PopularityVisitorCount)
        {
            UnlockAchievement(GPGSIds.achievement_popularity);
        }
    }
}
