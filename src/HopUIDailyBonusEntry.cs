/*
 * Side button for the daily bonus that appears at startup when the user's daily bonus check for
 * dayIndex passes, opens the daily bonus popup on click and slides out when Claim is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class HopUIDailyBonusEntry : MapButtonEntry
{
    public int dayIndex = 1;

    protected override void Awake()
    {
        List<SystemAwardItem> items = HopDailyBonusConfig.Current.GetAwardAtDay(QuabeRex.Singleton<GameManager>.Instance.User.dailybonus.dayIndex).awailableItems;

        base.Awake();
        // Runs after base.Awake so the container and content are cached before Show uses them.
        if (QuabeRex.Singleton<GameManager>.Instance.User.dailybonus.Check(dayIndex))
        {
            Show();
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        PopupPanelManager.Current.ShowDailyBonus();
    }

    public void Claim()
    {
        Hide();
    }
}
