/*
 * Runs the daily bonus popup, which is registered as a cached UI box. On each show it destroys the
 * previous box animation, redraws the five day cells from the user's place in the cycle, spawns a
 * fresh Spine box and caches the day indices for tracking. Claim first looks up the current day's
 * award and marks the day claimed. It then grants every item and queues pending counter changes on
 * the top bar. Finally it opens the gift view at the box's position and hides itself with an OK
 * result.
 */
using System.Collections.Generic;
using QuabeRex;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HopUIDailyBonus : PopupPanel, UICacheInfo {

    /// <summary>
    /// Box skins: SKIN_2 is used only when dayIndexInCycle is 5; every other day uses SKIN_1.
    /// </summary>
    private const string SKIN_1 = "bao_1";
    private const string SKIN_2 = "bao_2";

    [SerializeField]
    private RectTransform boxAnimationContainer;
    /// <summary>
    /// Indexed by day in cycle minus one; RefreshCells reads exactly five entries.
    /// </summary>
    [SerializeField]
    private HopUIDailyBonusCell[] _cells = new HopUIDailyBonusCell[5];

    private SkeletonGraphic _boxAnimation;

    /// <summary>
    /// Cached at show time, so the hide event reports the values seen on show rather than whatever
    /// the user state holds after claiming.
    /// </summary>
    int dayIndex;
    int dayIndexInCycle;

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
        return false;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Returns the instance that Awake registered in the UI cache.
    /// </summary>
    public static HopUIDailyBonus Current
    {
        get
        {
            return UIManager.Instance.GetCacheGameObject<HopUIDailyBonus>();
        }
    }

    protected override void Awake()
    {
        // When the cache does not accept this instance, base Awake is skipped.
        if (!UIManager.Instance.AddCacheGameObject<HopUIDailyBonus>(this))
        {
            return;
        }
        base.Awake();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Only the first child is destroyed. ResetBoxTrans then adds one new child, so one box
        // animation is kept per show.
        if (boxAnimationContainer.transform.childCount > 0)
        {
            Destroy(boxAnimationContainer.transform.GetChild(0).gameObject);
        }
        RefreshCells();
        ResetBoxTrans();
		dayIndex = GameManager.Instance.User.dailybonus.dayIndex;
		dayIndexInCycle = GameManager.Instance.User.dailybonus.dayIndexInCycle;
		Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.ShowBox, dayIndex, dayIndexInCycle, string.Empty);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
		Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.HideBox, dayIndex, dayIndexInCycle, string.Empty);
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        _boxAnimation = null;
    }

    private void ResetBoxTrans()
    {
        GameObject iconObj = AssetUtility.InstantiatePrefab("UIRewardAnimation/DailyBonusBox", true);
        RectTransform iconObjRectTrans = iconObj.GetComponent<RectTransform>();
        // Local position, rotation and scale are reset after parenting so the prefab sits at the
        // container's origin at unit size.
        iconObjRectTrans.SetParent(boxAnimationContainer);
        iconObjRectTrans.anchoredPosition3D = Vector3.zero;
        iconObjRectTrans.anchoredPosition = Vector2.zero;
        iconObjRectTrans.localRotation = Quaternion.identity;
        iconObjRectTrans.localScale = Vector3.one;

        _boxAnimation = iconObj.GetComponentInChildren<SkeletonGraphic>();
        _boxAnimation.Skeleton.SetSkin(GameManager.Instance.User.dailybonus.dayIndexInCycle == 5 ? SKIN_2 : SKIN_1);
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.Close);
    }

    public void Claim()
    {
        // The award is read before dailybonus.Claim() so it matches the day that was shown.
        HopDailyBonusConfigItem award = HopDailyBonusConfig.Current.GetAwardAtDay(GameManager.Instance.User.dailybonus.dayIndex);
        List<SystemAwardItem> items = award.awailableItems;
		Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.ClaimReward, dayIndex, dayIndexInCycle, award.GetRewardString());
        GameManager.Instance.User.dailybonus.Claim();

        // Each stays null unless an item of that kind is granted. If several items share a kind,
        // only the last one's info is kept and passed to the gift view.
        PropertyViewDelayInfo<int> DiamondChangeDelayInfo = null;
        PropertyViewDelayInfo<EnergyStruct> EnergyChangeDelayInfo = null;
        PropertyViewDelayInfo<int> StarChangeDelayInfo = null;
        for (int i = 0; i < items.Count; i++)
        {
            SystemAwardItem item = items[i];
            GameManager.Instance.User.GetAward(item, TrackGotSource.DailyBonus);
            if (item.type == SysteItemType.Diamond)
            {
                // A delay of float.MaxValue keeps the counter change pending rather than letting
                // it time out.
                DiamondChangeDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, false);
            }
            else if (item.type == SysteItemType.Energy)
            {
                // Energy and unlimited energy share one slot: the amount goes in the first
                // EnergyStruct field for energy and in the second for unlimited energy.
                EnergyChangeDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), false);
            }
            else if (item.type == SysteItemType.UnlimitEnergy)
            {
                EnergyChangeDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), false);
            }
            else if (item.type == SysteItemType.Star)
            {
                StarChangeDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, item.num, false);
            }
        }
        // Expects a HopUIDailyBonusEntry in the scene and lets it react to the claim.
        FindObjectOfType<HopUIDailyBonusEntry>().Claim();
        
		if(MapManager.Current != null)
		{
        	// The award's cutscene is handed over only when a map is loaded.
        	MapManager.Current.NextCutsceneId = award.CutsceneId;
		}

		// _boxAnimation is cleared in OnHideEffectDone, so Claim relies on running between a show
		// and the end of the next hide.
		PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(items, _boxAnimation.transform.parent, DiamondChangeDelayInfo, EnergyChangeDelayInfo, StarChangeDelayInfo));

        PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.OK);
    }

    public void RefreshCells()
    {
        // Example: dayIndexInCycle 3 gives cells 0 and 1 Opened, cell 2 CurrentDaySelected, and
        // cells 3 and 4 Closed.
        for (int i = 0; i < 5; i++)
        {
            if (i < GameManager.Instance.User.dailybonus.dayIndexInCycle - 1)
            {
                _cells[i].SetState(HopUIDailyBonusCell.State.Opened);
            }
            else if (i == GameManager.Instance.User.dailybonus.dayIndexInCycle - 1)
            {
                _cells[i].SetState(HopUIDailyBonusCell.State.CurrentDaySelected);
            }
            else
            {
                _cells[i].SetState(HopUIDailyBonusCell.State.Closed);
            }
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
