/*
 * Shows the diamond shop popup and runs a timed diamond gift offer whose state is static and
 * shared by every instance. When the show animation starts, the panel reads its
 * DiamondShopBoxInfo, calls CheckNewGift without a popup, then UpdateList fills the pay items and
 * gift tile and sizes the grid and background from their counts. On the static side,
 * CurrentGiftItems holds the active gifts and GiftItmesStartTime holds their start times;
 * NewGiftStart adds or restarts a gift, EndOfGift removes it, and both raise
 * DiamondGiftStateEvent. NextGiftTime, CostCoin, lastIap, CurrentGift and lastGiftTime go through
 * SerializeToJson and DeserializeFromJson, and RecoverLastIap rebuilds the active gift from the
 * loaded CurrentGift and lastGiftTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
///     钻石商店Box.
/// </summary>
public class DiamondShopBox : PopupPanel
{
    /// <summary>
    /// The items.
    /// </summary>
    public DiamondShopItem[] items;

    /// <summary>
    /// The _info.
    /// </summary>
    private DiamondShopBoxInfo _info;

    /// <summary>
    /// 判断是否可以折叠
    /// </summary>
    /// <value><c>true</c> if fold U; otherwise, <c>false</c>.</value>
    private bool FoldUI
    {
        get
        {
            // Folding takes effect only while a gift is active; with no gifts the full list shows
            // and the More button stays hidden, even before UnFold is called.
            return _foldUI && CurrentGiftItems.Count > 0;
        }
    }

    /// <summary>The _foldUI</summary>
    private bool _foldUI = true;

    /// <summary>The Current Gift Item and time.</summary>
    private static List<DiamondPayItem> CurrentGiftItems = new List<DiamondPayItem>();
    /// <summary>
    /// Maps a gift's iapKey to the UTC second it started. GetLeftTime also needs the pay item in
    /// CurrentGiftItems, so the two collections are added to and removed from together.
    /// </summary>
    public static Dictionary<string, int> GiftItmesStartTime = new Dictionary<string, int>();

    /// <summary>
    /// Raised with true when a gift starts or is recovered with time left, and with false when a
    /// gift ends.
    /// </summary>
    public static String DiamondGiftStateEvent = "DiamondGiftStateEvent";

    /// <summary>The NextGiftTime</summary>
    public static int NextGiftTime = 0;
    /// <summary>
    /// Set to zero whenever a gift starts. While no purchase is recorded, NextTimeGiftLogic offers
    /// the same grade when this is above zero and calls GetPayGiftItemPreviousGrace when it is
    /// zero.
    /// </summary>
    public static int CostCoin = 0;
    /// <summary>
    /// UTC second of the latest NewGiftStart. PurchasedGrade searches purchases from this time on,
    /// and RecoverLastIap uses it as the restored gift's start.
    /// </summary>
    public static int lastGiftTime = 0;

    /// the more Btn
    public GameObject MoreBtn;

    /// 整体宽度的Rect
    public RectTransform Rect_Grid;

    /// 礼物宽度的Rect
    public RectTransform Rect_Gift;

    /// 非特殊宽度的Rect
    public RectTransform Rect_Normail;

    /// Bg宽度的Rect
    public RectTransform BgRect;

    public UnityEngine.UI.ScrollRect scrollRect;

    /// <summary>
    /// Last gift started. EndOfGift clears only CurrentGift, so this survives the gift's end and
    /// NextTimeGiftLogic takes the next grade from it.
    /// </summary>
    static DiamondPayItem lastIap;

    /// <summary>
    /// 当前展示的礼物
    /// </summary>
    public static DiamondPayItem CurrentGift;

    /// <summary>
    /// 展开UI
    /// </summary>
    public void UnFold()
    {
        // Compares the effective FoldUI before and after, so the list is rebuilt and tracked only
        // when the view really changes; with no gifts FoldUI is already false and nothing happens.
        bool _oldFoldUI = FoldUI;
        _foldUI = false;

        if (_oldFoldUI != FoldUI)
        {
            UpdateList();

            if (!FoldUI)
                Tracker.Instance.Track("shop", "UnFoldUI", _info.paySourceVia.ToString());
        }
    }
    /// <summary>
    /// 开始购买
    /// </summary>
    public void StartBuy(DiamondShopItem buyItem)
    {
        // Disables every button handle under the panel first, then sets the bought item's handles
        // to loading; when buyItem lies under this panel, the second pass overrides the first for
        // its buttons.
        UIButtonStatusHandle[] handles = GetComponentsInChildren<UIButtonStatusHandle>();
        if (handles != null)
        {
            for (int i = 0; i < handles.Length; i++)
            {
                handles[i].SetStatus(UIButtonStatus.disenable);
            }
        }

        UIButtonStatusHandle[] itemHandles = buyItem.gameObject.GetComponentsInChildren<UIButtonStatusHandle>();
        if (itemHandles != null)
        {
            for (int i = 0; i < itemHandles.Length; i++)
            {
                itemHandles[i].SetStatus(UIButtonStatus.loading);
            }
        }
    }

    /// <summary>
    /// 购买结束
    /// </summary>
    public void FinishedBuy()
    {
        // Returns to the panel recorded in _info before turning all button handles back to
        // enabled.
        OnClose();
        UIButtonStatusHandle[] handles = GetComponentsInChildren<UIButtonStatusHandle>();
        if (handles != null)
        {
            for (int i = 0; i < handles.Length; i++)
            {
                handles[i].SetStatus(UIButtonStatus.enable);
            }
        }
    }

    #region Interface implements

    /// <summary>
    /// Awake here.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The gift tile stays hidden until UpdateList finds at least one gift to show.
        Rect_Gift.gameObject.SetActive(false);
    }


    /// <summary>
    /// 动画开始后
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // ClickClose, UnFold, OnClose and UpdateList all read _info, so it has to be set here
        // before they run.
        _info = _popupPanelAnimInfo.data as DiamondShopBoxInfo;

        Tracker.Instance.Track("shop", "EntryShop", _info.paySourceVia.ToString());

        // Can start a gift without queuing its popup, so that a new gift already appears in the
        // list built next.
        CheckNewGift(false);

        UpdateList();
    }

    /// <summary>
    /// 初始化items
    /// </summary>
    void UpdateList()
    {
        DiamondPayConfig config = DiamondPayConfig.Current;
        if (config == null || config.diamondPayItems == null)
        {
            MTDebug.LogError("[DiamondShopBox] diamondPayConfig == null || diamondPayConfig.diamondPayItems == null");
            return;
        }

        MoreBtn.SetActive(FoldUI);

        List<DiamondPayItem> showList = new List<DiamondPayItem>();

        for (int i = 0; i < config.diamondPayItems.Count; i++)
        {
            // When folded only even indexes are kept: 7 config items give indexes 0, 2, 4 and 6,
            // so 4 items.
            if (FoldUI)
            {
                if (i % 2 == 0)
                {
                    showList.Add(config.diamondPayItems[i]);
                }
            }
            else
            {
                showList.Add(config.diamondPayItems[i]);
            }
        }

        // 刷新菜单item
        for (int i = 0; i < items.Length; i++)
        {
            // Slots beyond showList are hidden, and showList entries beyond the items array are
            // not shown.
            if (i < showList.Count)
            {
                items[i].UpdateDiamondPayItem(this, showList[i], _info.paySourceVia);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }

        List<DiamondPayItem> giftList = new List<DiamondPayItem>();

        for (int i = 0; i < CurrentGiftItems.Count; i++)
        {
            // When folded only the first active gift is listed.
            if (FoldUI)
            {
                if (i == 0)
                {
                    giftList.Add(CurrentGiftItems[i]);
                }
            }
            else
            {
                giftList.Add(CurrentGiftItems[i]);
            }
        }

        if (giftList.Count > 0)
        {
            Rect_Gift.gameObject.SetActive(true);
            DiamondShopItem giftIetm = Rect_Gift.transform.Find("shopItemGift").GetComponent<DiamondShopItem>();
            for (int i = 0; i < giftList.Count; i++)
            {
                DiamondShopItem shopItem = null;
                // Only one gift tile exists; shopItem stays null for any index above 0, so only
                // the first gift is laid out on it.
                if (i == 0)
                {
                    // Only the single gift tile is filled, so only the first gift is shown, even
                    // when unfolded.
                    shopItem = giftIetm;
                }
                if (shopItem != null)
                {
                    shopItem.UpdateDiamondPayItem(this, CurrentGiftItems[i], _info.paySourceVia);
                }
            }
        }

        // One gift gives 1 * 596 - 20 = 576.
        int giftRectWidth = giftList.Count * 596 - 20;

        int normailSpacing = 20;
        // The column count rounds up: 7 items give 3 + 1 = 4 columns, and 4 * 437 - 20 = 1728.
        int normailRectColumnCount = showList.Count / 2 + showList.Count % 2;
        int normailRectWidth = normailRectColumnCount * 437 - 20;

        Rect_Gift.sizeDelta = new Vector2(giftRectWidth, Rect_Gift.sizeDelta.y);
        Rect_Normail.sizeDelta = new Vector2(normailRectWidth, Rect_Normail.sizeDelta.y);

        // With one gift and 4 columns: 576 + 1728 + 20 = 2324.
        int allWidth = giftRectWidth + normailRectWidth + normailSpacing;
        Rect_Grid.sizeDelta = new Vector2(allWidth, Rect_Grid.sizeDelta.y);

        //加上 蓝色框边 和  黄色关闭按钮 的距离
        allWidth += 65;
        // In that example, adding 65 gives 2389, which is over 1730, so the background is capped
        // at 1730 and horizontal scrolling is turned on. Smaller totals keep their width and turn
        // scrolling off.
        if (allWidth > 1730)
        {
            scrollRect.horizontal = true;
            allWidth = 1730;
        }
        else
        {
            scrollRect.horizontal = false;
        }


        BgRect.sizeDelta = new Vector2(allWidth, BgRect.sizeDelta.y);
    }

    /// <summary>
    /// Covers the can escape.
    /// </summary>
    /// <returns>The can escape.</returns>
    public override bool CanEscape()
    {
        // Escape closes the panel only when the base class allows it, and closing also reopens the
        // previous panel.
        if (!base.CanEscape())
        {
            return false;
        }

        OnClose();
        return true;
    }

    #endregion

    private void OnClose()
    {
        // Reopens the panel named by backType in Recover mode, casting _info.data to the type that
        // panel needs, then hides this box. Any other backType just hides the box.
        if (_info.backType == typeof(EnergyBox))
        {
            PopupPanelManager.Current.ShowEnergyBox(((EnergyBoxInfo)_info.data), PopupPanelWayType.Recover);
        }
        else if (_info.backType == typeof(PropBuyBox))
        {
            PopupPanelManager.Current.ShowPropBuyBox(((PropBuyInfo)_info.data), PopupPanelWayType.Recover);
        }
        else if (_info.backType == typeof(TimeSpeedUpBox))
        {
            PopupPanelManager.Current.ShowTimeSpeedUpBox(((String)_info.data), PopupPanelWayType.Recover);
        }
        else if (_info.backType == typeof(MorePropBuyPanel))
        {
            PopupPanelManager.Current.ShowMorePropBuyBox(((PropBuyInfo)_info.data), PopupPanelWayType.Recover);
        }
        PopupPanelManager.Current.HideDiamondShopBox(this);
    }

    public void ClickClose()
    {
        Tracker.Instance.Track("shop", "ClickClose", _info.paySourceVia.ToString());
        OnClose();
    }

    /// <summary>
    /// 检查购买记录 看看买过哪个Gift，拿到grade
    /// </summary>
    /// <value>The purchased grade.</value>
    public static int PurchasedGrade
    {
        get
        {
            // Finds the most expensive purchase made between lastGiftTime and now and returns its
            // pay item's Grade. Returns 0 when there is no such purchase or the key has no pay
            // item.
            long curTime = TimeUtil.GetUTCTimestamp();
            string iapKey = QuabeRex.Singleton<GameManager>.Instance.User.GetExpensivestPurchaseRecord(lastGiftTime, (int)curTime);
            if (iapKey != null)
            {
                DiamondPayItem payItem = DiamondPayConfig.Current.GetPayItem(iapKey);
                if (payItem != null)
                {
                    return payItem.Grade;
                }
            }

            return 0;
        }
    }

    public static int GetLeftTime(string key)
    {
        // Time left = DurationTime minus the seconds since the start, clamped at 0. A gift started
        // at 1000 with duration 600, checked at 1300, has 300 left. A key missing from either
        // collection gives 0.
        if (GiftItmesStartTime.ContainsKey(key))
        {
            long curTime = TimeUtil.GetUTCTimestamp();
            int diff = (int)curTime - GiftItmesStartTime[key];

            foreach (var item in CurrentGiftItems)
            {
                if (item.iapKey == key)
                {
                    return Mathf.Max(item.DurationTime - diff, 0);
                }
            }
        }
        return 0;
    }

    public static void RecoverLastIap()
    {
        // Puts the saved gift back with its saved start time, then removes it again if it has
        // already expired, so only a live gift raises the event.
        if (CurrentGift != null)
        {
            CurrentGiftItems.Add(CurrentGift);
            GiftItmesStartTime.Add(CurrentGift.iapKey, lastGiftTime);
            int leftTime = GetLeftTime(CurrentGift.iapKey);
            if (leftTime <= 0)
            {
                CurrentGiftItems.Remove(CurrentGift);
                GiftItmesStartTime.Remove(CurrentGift.iapKey);
            }
            else
            {
                EventManager.ExecuteEvent(DiamondGiftStateEvent, true);
            }

        }

        // Subscribes PurchaseResult, so that a successful purchase of a gift's item ends that
        // gift.
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, PurchaseResult);
    }

    public static void CheckNewGift(bool showPop = true)
    {
        int currentTime = (int)(TimeUtil.GetUTCTimestamp());
        // Walks backwards because EndOfGift removes entries from CurrentGiftItems during the loop.
        for (int i = CurrentGiftItems.Count - 1; i >= 0; i--)
        {
            DiamondPayItem payitem = CurrentGiftItems[i];
            if (currentTime - GiftItmesStartTime[payitem.iapKey] >= payitem.DurationTime)
            {
            }

            if (GetLeftTime(payitem.iapKey) <= 0)
            {
                EndOfGift(CurrentGiftItems[i]);
            }
        }

        DiamondPayItem item = null;
        // NextGiftTime is zero until a gift has started (and again after Reset), so the first-time
        // rules apply only in that case.
        if (NextGiftTime == 0)
        {
            item = FirstTimeGiftLogic();
        }
        else
        {
            item = NextTimeGiftLogic();
        }

        if (item != null)
        {
            NewGiftStart(item, "AutoPop", showPop);
        }

        string debugLog = $"checkResult:{item == null} , currentTime:{currentTime} , nextTime:{NextGiftTime} , lastIap:{(lastIap == null ? "null" : lastIap.iapKey)} , PurchasedGrade:{PurchasedGrade} , CostCoin{CostCoin}";
    }

    /// <summary>
    /// 充值到账回调
    /// </summary>
    private static void PurchaseResult(PurchaseResult result)
    {
        for (int i = 0; i < CurrentGiftItems.Count; i++)
        {
            // A gift's pay key goes through IAPConfig to its store IAP id, which is compared with
            // the result's key. Code 0 counts as success; other results leave the gift running.
            if (result.iapKey == IAPConfig.Current.GetIAPIDByItem(IAPConfig.Current.GetIAPItemByKey(CurrentGiftItems[i].iapKey)) && result.code == 0)
            {
                // 结束当前Gift
                EndOfGift(CurrentGiftItems[i]);
            }
            else
            {
                //不是Diamond Gift类型买的钻石，或者购买失败 ，不关闭
            }
        }
    }

    /// <summary>
    /// 按照首次儲值相关逻辑拿钻石礼物
    /// </summary>
    private static DiamondPayItem FirstTimeGiftLogic()
    {
        // Offers nothing until the player's max level reaches comeOutLevel, and in both day
        // windows only while CashBase is below that window's coin threshold. The later window is
        // checked first, and only there can a player with a recorded purchase get the next grade
        // up.
        int comeOutLevel = CommonConfig.FirstPromotionComeOutLevel;
        int grade = PurchasedGrade;
        var curTime = TimeUtil.GetUTCTimestamp();
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        // Whole days since install, rounded down: 200000 seconds / 60 / 60 / 24 gives 2.
        int playDays = ((int)curTime - user.InstallTime) / 60 / 60 / 24;

        if (user.CurrMaxLevel >= comeOutLevel)
        {
            if (playDays >= CommonConfig.OtherPromotionComeOutDay)
            {
                if (user.CashBase < CommonConfig.OtherPromotionComeOutCoins)
                {
                    if (grade == 0)
                    {
                        DiamondPayItem item = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false); // 活动档次
                        return item;
                    }
                    else
                    {
                        // 活动档次不可能大于等于活动时充过的钱档次，下一档grade肯定大于0
                        DiamondPayItem item = DiamondPayConfig.Current.GetPayGiftItemNextGrace(grade, true);
                        return item;
                    }
                }
            }
            else if (playDays >= CommonConfig.FirstPromotionComeOutDay)
            {
                //炼制对沽存Coin做了限制
                if (user.CashBase < CommonConfig.FirstPromotionComeOutCoins)
                {
                    if (grade == 0)
                    {
                        DiamondPayItem item = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false); // 活动档次
                        return item;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 按照常规逻辑拿钻石礼物
    /// </summary>
    private static DiamondPayItem NextTimeGiftLogic()
    {
        DiamondPayItem item = null;
        var curTime = TimeUtil.GetUTCTimestamp();
        // Before NextGiftTime nothing is chosen, and the method returns null.
        if (curTime > NextGiftTime)
        {
            int grade = lastIap == null ? 0 : lastIap.Grade;
            if (grade == 0)
            {
                grade = 2;      // 从2开始，（第一个Gift是3）
            }
            // A purchase since the last gift moves the offer up a grade, CostCoin above zero keeps
            // the same grade, and otherwise GetPayGiftItemPreviousGrace is used.
            if (PurchasedGrade > 0)
            {
                item = DiamondPayConfig.Current.GetPayGiftItemNextGrace(grade, true);
            }
            else if (CostCoin > 0)
            {
                item = DiamondPayConfig.Current.GetPayGiftItemByGrace(grade, false);
            }
            else
            {
                item = DiamondPayConfig.Current.GetPayGiftItemPreviousGrace(grade, false);
            }

        }

        //过滤出存coin低于的档次
        if (item != null)
        {
            UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
            // Final gate: the chosen item is offered only while CashBase is below its
            // ComeOutCoins.
            if (user.CashBase < item.ComeOutCoins)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// 某个iap商品的礼物开始
    /// </summary>
    public static void NewGiftStart(DiamondPayItem giftItem, string sourse, bool showPop = true)
    {
        if (giftItem == null)
        {
            return;
        }

        long curTime = TimeUtil.GetUTCTimestamp();

        // The next gift is due after this one's duration plus its interval: at 1000, with interval
        // 3600 and duration 600, that is 5200.
        NextGiftTime = (int)curTime + giftItem.GetIntervalTime() + giftItem.DurationTime;
        CostCoin = 0;
        lastIap = giftItem;
        CurrentGift = giftItem;

        lastGiftTime = (int)curTime;
        // Restarting a gift that is already active only resets its start time, so the list never
        // holds the same key twice.
        if (GiftItmesStartTime.ContainsKey(giftItem.iapKey))
        {
            GiftItmesStartTime[giftItem.iapKey] = (int)curTime;
        }
        else
        {
            CurrentGiftItems.Add(giftItem);
            GiftItmesStartTime.Add(giftItem.iapKey, (int)curTime);
        }

        EventManager.ExecuteEvent(DiamondGiftStateEvent, true);

        if (showPop)
        {
            // The popup is queued through AutoShowHelper rather than opened at once.
            AutoShowRequest request = new AutoShowRequest(PopupPanelType.CoinSaleGiftBox);
            request.data1 = giftItem;
            request.data2 = sourse;
            PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(request);
        }

        IAPItem iapItem = IAPConfig.Current.GetIAPItemByKey(giftItem.iapKey);
        Tracker.Instance.Track("giftBoxActive", iapItem.iapID, giftItem.iapKey);
    }

    private static void EndOfGift(DiamondPayItem giftItem)
    {
        if (giftItem == null)
        {
            return;
        }
        // Clears CurrentGift only when it is this gift, so ending some other gift leaves the one
        // on display alone.
        if (CurrentGift != null && giftItem.iapKey == CurrentGift.iapKey)
        {
            CurrentGift = null;
        }

        // Brings the next gift forward by the unused time, e.g. 5200 with 300 seconds left becomes
        // 4900. This must run before the key is removed, because GetLeftTime returns 0 once the
        // key is gone.
        NextGiftTime -= GetLeftTime(giftItem.iapKey);

        GiftItmesStartTime.Remove(giftItem.iapKey);
        CurrentGiftItems.Remove(giftItem);

        EventManager.ExecuteEvent(DiamondGiftStateEvent, false);
    }

    /// <summary>
    /// The DeserializeFromJson.
    /// </summary>
    /// <param name="curJson">Cur json.</param>
    /// <param name="type">Type.</param>
    public static void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
    {
        // Only the Normal type is read, and missing keys fall back to their defaults. The active
        // gift list is not rebuilt here; RecoverLastIap does that from CurrentGift and
        // lastGiftTime.
        if (curJson == null)
        {
            return;
        }

        if (UserDataDeserializeType.Normal == type)
        {
            NextGiftTime = curJson.GetInt("DiamondGift_NextGiftTime", 0);
            CostCoin = curJson.GetInt("DiamondGift_CostCoin", 0);
            string lastIapKey = curJson.GetString("DiamondGift_lastIap", string.Empty);
            var lastIapV = DiamondPayConfig.Current.GetPayItem(lastIapKey);

            lastIap = lastIapV;

            string currentIapKey = curJson.GetString("DiamondGift_currentIap", string.Empty);
            var currentIapV = DiamondPayConfig.Current.GetPayItem(currentIapKey);
            CurrentGift = currentIapV;

            lastGiftTime = curJson.GetInt("DiamondGift_lastGiftTime", 0);
        }
    }

    /// <summary>
    /// The SerializeToJson.
    /// </summary>
    /// <param name="type">Type.</param>
    public static MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        // Gifts are stored by iapKey, and only CurrentGift and lastGiftTime describe the active
        // gift. Types other than Normal give null.
        if (UserDataSerializeType.Normal == type)
        {
            var g = MTJSONObject.CreateDict();

            g.Set("DiamondGift_NextGiftTime", NextGiftTime);
            g.Set("DiamondGift_CostCoin", CostCoin);

            string iapKey = lastIap == null ? string.Empty : lastIap.iapKey;
            g.Set("DiamondGift_lastIap", iapKey);

            string currentIapKey = CurrentGift == null ? string.Empty : CurrentGift.iapKey;
            g.Set("DiamondGift_currentIap", currentIapKey);

            g.Set("DiamondGift_lastGiftTime", lastGiftTime);

            return g;
        }
        return null;
    }

    /// <summary>
    /// //重置
    /// </summary>
    public static void Reset()
    {
        // Clears the saved fields but leaves CurrentGiftItems and GiftItmesStartTime as they are.
        NextGiftTime = 0;
        CostCoin = 0;
        lastIap = null;
        lastGiftTime = 0;
        CurrentGift = null;
    }

    static Action<PurchaseResult> boo;
}
