/*
 * Queues and opens popup panels: a panel's prefab is loaded from Resources the first time it is
 * needed, and the cached instance is reused after that. Most Show* wrappers build a
 * PopupPanelAnimInfo through CreateDefaultPopupPanelAnimInfo, which maps a panel type to a prefab
 * path and a tracking type, and hand it to ShowBox. Hide* wrappers build the same kind of info
 * with close details and pass it to the panel's HidePopupPanel, bypassing the queue. ShowBox
 * queues requests whose panel is not cached. CheckLoadBox, AsyncLoadBox and LoadFinished then load
 * them one at a time in request order, sharing _currLoadInfo and two parallel lists. UpdateView
 * keeps this object active and above its siblings while the queue is non-empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;

/// <summary>
/// UICacheInfo registers this object as a global cache entry of the Box holder type, which is how
/// Current finds it again. IEscape reports whether it can currently be escaped.
/// </summary>
public class PopupPanelManager : MonoBehaviour,
    UICacheInfo, IEscape {

    /// <summary>
    /// Acts as the busy flag for the load queue: it is set when CheckLoadBox starts AsyncLoadBox
    /// and cleared by LoadFinished or Reset. While it is set it is the head of
    /// _popupPanelLoadInfoes, which is why LoadFinished removes index 0 from both lists.
    /// </summary>
    private PopupPanelAnimInfo _currLoadInfo;
    /// <summary>
    /// Added lazily by UpdateView the first time the queue is non-empty, then reused on later calls
    /// instead of adding another component.
    /// </summary>
    private UIBoxOverlayInfo _UIBoxOverlayInfo;
    /// <summary>
    /// Parallel to _popupPanelLoadDones: the callback at index i belongs to the request at index i.
    /// Every add or remove must touch both lists together. ShowBox appends, LoadFinished and the
    /// null-skip in CheckLoadBox remove from the front, and Reset clears both.
    /// </summary>
    private List<PopupPanelAnimInfo> _popupPanelLoadInfoes = new List<PopupPanelAnimInfo>();
    private List<Action> _popupPanelLoadDones = new List<Action>();
    /// <summary>
    /// Created in Awake only after registration succeeds, so AutoShowHelper returns null on an
    /// instance whose registration was refused.
    /// </summary>
    private PopupPanelAutoShowHelper _autoShowHelper;

    /// <summary>
    /// Holds the reason from the last ShowStartBox call that passed anything other than
    /// keepSameReason. It starts as otherReason until such a call happens.
    /// </summary>
    private ShowStartBoxReason _lastStartReason = ShowStartBoxReason.otherReason;
    public ShowStartBoxReason GetShowStartBoxReason() {
        return _lastStartReason;
    }

    public PopupPanelAutoShowHelper AutoShowHelper
    {
        get { return _autoShowHelper; }
    }

    #region UICacheInfo

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache() {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject() {
        return this.gameObject;
    }

    #endregion

    /// <summary>
    /// Fetches the instance accepted by UIManager in Awake from its cache rather than from a static
    /// field. It therefore returns whatever UIManager holds, or whatever its lookup yields when
    /// nothing was registered.
    /// </summary>
    static public PopupPanelManager Current {
        get { return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<PopupPanelManager>(); }
    }

    #region IEscape
    /// <summary>
    /// Within this class, only UpdateView sets the active state, and it is active only while load
    /// requests are queued. So escape is offered only while a popup prefab is waiting to load or is
    /// loading.
    /// </summary>
    public bool CanEscape()
    {
        return this.gameObject.activeSelf;
    }
    #endregion

    /// <summary>
    /// If UIManager refuses to cache this instance (AddCacheGameObject returns false), Awake stops
    /// immediately. The object is then not tagged, gets no auto-show helper and is not reset.
    /// </summary>
    void Awake() {
        if (!Singleton<UIManager>.Instance.AddCacheGameObject<PopupPanelManager>(this)) {
            return;
        }

        this.gameObject.tag = "IEscape";

        _autoShowHelper = new PopupPanelAutoShowHelper();
        // Reset starts with empty queues, and its UpdateView call deactivates this object until
        // the first request is queued.
        Reset();
    }

    /// <summary>
    /// Shows this object only while the load queue holds requests. SetAsLastSibling moves it after
    /// its siblings, so it is drawn above them in the same parent.
    /// </summary>
    private void UpdateView() {
        if (_popupPanelLoadInfoes.Count > 0 ) {
            transform.SetAsLastSibling();
            if (_UIBoxOverlayInfo == null) {
                _UIBoxOverlayInfo = this.gameObject.AddComponent<UIBoxOverlayInfo>();
            }
            // The overlay alpha is 100/255, about 0.39, when UIBoxOverlay.HasBox() reports a box,
            // and 0 (fully transparent) otherwise.
            _UIBoxOverlayInfo.alphaValue = UIBoxOverlay.HasBox() ? 100.0f/255.0f : 0.0f;
            this.gameObject.SetActive(true);
        } else {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Drops the current load and every queued request without invoking their callbacks. A prefab
    /// load already in flight still completes, but LoadFinished then sees _currLoadInfo as null and
    /// instantiates nothing.
    /// </summary>
    public void Reset() {
        _currLoadInfo = null;
        _popupPanelLoadInfoes.Clear();
        _popupPanelLoadDones.Clear();

        UpdateView();
    }

    /// <summary>
    /// A null info is ignored and its callback never runs. The cache lookup uses popupPanelType
    /// only, so info.url matters just for the first load of a type. With a cached panel, the panel
    /// is shown and onLoadDone runs synchronously. Otherwise the request is queued and onLoadDone
    /// runs later, after the prefab has been loaded, instantiated and shown.
    /// </summary>
    public void ShowBox(PopupPanelAnimInfo info, Action onLoadDone = null) {
        if (info == null) {
            return;
        }

        PopupPanel popup = Singleton<UIManager>.Instance.GetCacheGameObject(info.popupPanelType) as PopupPanel;

        if (popup == null) {
            _popupPanelLoadInfoes.Add(info);
            _popupPanelLoadDones.Add(onLoadDone);
            CheckLoadBox();
        } else {
            popup.ShowPopupPanel(info);
            if (onLoadDone != null) {
                onLoadDone();
            }
        }

        // This check runs on both paths. The skip button is disabled while the black bar is
        // showing, even when the panel is still only queued.
        if (BlackBar.Current != null && BlackBar.Current.IsShow) {
            SkipButton.Current.SetInteractable(false);
        }
    }

    /// <summary>
    /// While a load is in flight this returns at once, so extra ShowBox calls only enqueue.
    /// LoadFinished calls back here to start the next request.
    /// </summary>
    private void CheckLoadBox() {
        if (_currLoadInfo != null) {
            return;
        }
        // UpdateView must run before StartCoroutine. Unity does not start coroutines on an
        // inactive GameObject, and UpdateView is what activates this object when the queue is
        // non-empty.
        UpdateView();

        while (_popupPanelLoadInfoes.Count > 0) {
            _currLoadInfo = _popupPanelLoadInfoes[0];
            // A null head is dropped together with its callback at the same index, and the loop
            // moves on to the next entry. A non-null head starts one coroutine and the loop stops.
            if (_currLoadInfo == null) {
                _popupPanelLoadInfoes.RemoveAt(0);
                _popupPanelLoadDones.RemoveAt(0);
            } else {
                // Each queued request keeps its own callback at the same index, so callbacks of
                // requests queued behind a running load are still called.
                StartCoroutine(AsyncLoadBox(_popupPanelLoadDones[0]));
                break;
            }
        }
    }

    /// <summary>
    /// The path is resolved relative to a Resources folder. Yielding the ResourceRequest resumes
    /// once loading has finished. The asset is cast with as, so a missing asset or a non-GameObject
    /// asset reaches LoadFinished as null.
    /// </summary>
    private System.Collections.IEnumerator AsyncLoadBox(Action onLoadDone = null) {
        ResourceRequest resourceRequest = Resources.LoadAsync<GameObject>(_currLoadInfo.url);
        yield return resourceRequest;
        LoadFinished(resourceRequest.asset as GameObject, onLoadDone);
    }

    /// <summary>
    /// The _currLoadInfo check discards a load that Reset cancelled while it was running.
    /// </summary>
    private void LoadFinished(GameObject perfab, Action onLoadDone) {

        if (_currLoadInfo != null) {
            GameObject popupObj = UnityEngine.Object.Instantiate(perfab) as GameObject;
            PopupPanel popup = popupObj.GetComponent<PopupPanel>();
            // Parents the new panel into UIManager's Box holder before it is shown.
            Singleton<UIManager>.Instance.AddToHolder(UIHolderType.Box, popup.transform, false);

            // The panel is shown before the callback runs, so callers can use it from onLoadDone.
            popup.ShowPopupPanel(_currLoadInfo);
            if (onLoadDone != null) {
                onLoadDone();
            }

            // The busy flag must be cleared before the CheckLoadBox call below, or that call would
            // return early and the rest of the queue would stall.
            _currLoadInfo = null;
            _popupPanelLoadInfoes.RemoveAt(0);
            _popupPanelLoadDones.RemoveAt(0);
        }

        // This call runs even when the load was discarded. It starts the next queued request, or
        // deactivates this object through UpdateView once the queue is empty.
        CheckLoadBox();
    }

    private static Action qq = null;

    private PopupPanelAnimInfo CreateDefaultPopupPanelAnimInfo<T>() {
        System.Type type = typeof(T);
        return CreateDefaultPopupPanelAnimInfo(type);
    }

    /// <summary>
    /// Maps a panel type to its prefab path under Resources and its tracking type. Types are
    /// compared by exact equality, so a subclass of a listed type falls through. For an unlisted
    /// type, only popupPanelType is set, and url and trackV1 keep their defaults. SendMessageBox
    /// and PurchasePromptBox get a url but no trackV1 here; their wrappers set it from the request
    /// data. Several paths differ from the type name, for example LevelStart loads
    /// "Popup/Startbox".
    /// </summary>
    public PopupPanelAnimInfo CreateDefaultPopupPanelAnimInfo(System.Type type)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = type;

        if (type == typeof(SendMessageBox)) {
            info.url = "Popup/SendAndAskLifeBox";
        } else if (type == typeof(PurchasePromptBox)) {
            info.url = "Popup/PurchasePromptBox";
        } else if (type == typeof(EnergyBox)) {
            // Example: typeof(EnergyBox) yields trackV1 = PopupPanelType.EnergyBox and url =
            // "Popup/EnergyBox".
            info.trackV1 = PopupPanelType.EnergyBox;
            info.url = "Popup/EnergyBox";
        } else if (type == typeof(LevelRequirePreview)) {
            info.trackV1 = PopupPanelType.LevelRequirePreview;
            info.url = "Popup/LevelRequirePreview";
        } else if (type == typeof(LevelStart)) {
            info.trackV1 = PopupPanelType.StartBox;
            info.url = "Popup/Startbox";
        } else if (type == typeof(NoticeBox)) {
            info.trackV1 = PopupPanelType.Notifications;
            info.url = "Popup/Notifications";
        } else if (type == typeof(DiamondShopBox)) {
            info.trackV1 = PopupPanelType.DiamondShop;
            info.url = "Popup/DiamondShop";
        } else if (type == typeof(CheatPanel)) {
            info.trackV1 = PopupPanelType.CheatPanel;
            info.url = "Popup/CheatPanel";
        } else if (type == typeof(PropBuyBox)) {
            info.trackV1 = PopupPanelType.PropBuyBox;
            info.url = "Popup/PropBuyBox";
        } else if (type == typeof(PropClaimBox)) {
            info.trackV1 = PopupPanelType.PropClaimBox;
            info.url = "Popup/PropClaimBox";
        } else if (type == typeof(AddFiveStep)) {
            info.trackV1 = PopupPanelType.Add5;
            info.url = "Popup/Add5";
        } else if (type == typeof(LevelQuit)) {
            info.trackV1 = PopupPanelType.QuitConfirm;
            info.url = "Popup/QuitConfirm";
        } else if (type == typeof(GameQuitComfirmBox)) {
            info.trackV1 = PopupPanelType.GameQuitComfirmBox;
            info.url = "Popup/GameQuitComfirmBox";
        } else if (type == typeof(CongratulationTip)) {
            info.trackV1 = PopupPanelType.CongratulationTip;
            info.url = "Popup/congratulation";
        }else if (type == typeof(HopUIDailyBonus)) {
            info.trackV1 = PopupPanelType.DailyBonus;
            info.url = "Popup/DailyBonus";
        } else if (type == typeof(EvaluationBox)) {
            info.trackV1 = PopupPanelType.Evaluation;
            info.url = "Popup/MapUIRatingGame";
        } else if (type == typeof(OpenGiftView)) {
            info.trackV1 = PopupPanelType.OpenGiftView;
            info.url = "Popup/OpenGiftView";
        } else if (type == typeof(AddStarBox)) {
            info.trackV1 = PopupPanelType.AddStarBox;
            info.url = "Popup/AddStarBox";
        } else if (type == typeof(TimeSpeedUpBox)) {
            info.trackV1 = PopupPanelType.TimeSpeedUpBox;
            info.url = "Popup/TimeSpeedUpBox";
        } else if (type == typeof(SettingBox)) {
            info.trackV1 = PopupPanelType.SettingBox;
            info.url = "Popup/SettingBox";
        } else if (type == typeof(MailBoxUI)) {
            info.trackV1 = PopupPanelType.MailBox;
            info.url = "Popup/MailBox";
        } else if (type == typeof(MailLetterPaper)) {
            info.trackV1 = PopupPanelType.MailPaper;
            info.url = "Popup/MailLetterPaper";
        } else if (type == typeof(TaskUpdateShow)) {
            info.trackV1 = PopupPanelType.TaskUpdateUI;
            info.url = "Popup/TaskUpdateUI";
        } else if (type == typeof(GameBonusBox)) {
            info.trackV1 = PopupPanelType.GameBonusBox;
            info.url = "Popup/GameBonusBox";
        } else if (type == typeof(InputNameBox)) {
            info.trackV1 = PopupPanelType.InputNameBox;
            info.url = "Popup/InputNameBox";
        } else if (type == typeof(CommingSoon)) {
            info.trackV1 = PopupPanelType.CommingSoon;
            info.url = "Popup/CommingSoon";
        } else if (type == typeof(NetworkDisconnectivityBox)) {
            info.trackV1 = PopupPanelType.NetworkDisconnectivityBox;
            info.url = "Popup/NetworkDisconnectivityBox";
        } else if (type == typeof(ResourcesDownloadBox)) {
            info.trackV1 = PopupPanelType.ResourcesDownloadBox;
            info.url = "Popup/ResourcesDownloadBox";
        } else if (type == typeof(NotEnoughStorageBox)) {
            info.trackV1 = PopupPanelType.NotEnoughStorageBox;
            info.url = "Popup/NotEnoughStorageBox";
        } else if (type == typeof(UserSyncChooseBox)) {
            info.trackV1 = PopupPanelType.UserSyncChooseBox;
            info.url = "Popup/UserSyncChooseBox";
        } else if (type == typeof(CharacterInfoPanel)) {
            info.trackV1 = PopupPanelType.CharacterInfoBox;
            info.url = "Popup/CharacterInfoBox";
        } else if (type == typeof(RoomCompeleteBox)) {
            info.trackV1 = PopupPanelType.RoomCompeleteBox;
            info.url = "Popup/RoomCompeleteBox";
        }
        else if (type == typeof(MorePropBuyPanel))
        {
            info.trackV1 = PopupPanelType.LevelFailedPropBuyBox;
            info.url = "Popup/LevelFailPropBuyBox";
        }
        else if (type == typeof(FB1stLoginAwardBox))
        {
            info.trackV1 = PopupPanelType.FB1stLoginAwardBox;
            info.url = "Popup/FB1stLoginAwardBox";
        }
        else if (type == typeof(FacebookConnectedBox))
        {
            info.trackV1 = PopupPanelType.FacebookConnectedBox;
            info.url = "Popup/FacebookConnectedBox";
        }
        else if (type == typeof(UserSyncConfirmBox))
        {
            info.trackV1 = PopupPanelType.UserSyncConfirmBox;
            info.url = "Popup/UserSyncConfirmBox";
        }
        else if (type == typeof(RatingGameFeedbackBox))
        {
            info.trackV1 = PopupPanelType.RatingGameFeedbackBox;
            info.url = "Popup/RatingGameFeedbackBox";
        }
        else if (type == typeof(AlertNoAds))
        {
            info.trackV1 = PopupPanelType.Alert_NoAds;
            info.url = "Popup/Alert_NoAds";
        }
        else if (type == typeof(VideoAdsRewardBox))
        {
            info.trackV1 = PopupPanelType.VideoAdsRewardBox;
            info.url = "Popup/VideoAdsRewardBox";
        }
        else if (type == typeof(CoinSaleGiftBoxPop))
        {
            info.trackV1 = PopupPanelType.CoinSaleGiftBox;
            info.url = "Popup/CoinScaleGiftBox";
        }

        return info;
    }

    /// <summary>
    /// The prefab path is built from the enum name: AlertType.Close gives "Popup/Alert_Close".
    /// Every alert shares popupPanelType Alert. Once an Alert panel is cached, ShowBox reuses it
    /// whatever alertType is passed, and the url is not loaded again.
    /// </summary>
    public void ShowAlert(PopupPanelType type, AlertInfo data, AlertType alertType) {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof (Alert);
        info.url = "Popup/Alert_" + alertType;
        info.trackV1 = type;
        info.data = data;
        ShowBox(info);

    }

    /// <summary>
    /// No url is set because hiding never loads a prefab. The close type travels to the panel as an
    /// int in trackV3.
    /// </summary>
    public void HideAlert(PopupPanel popup, PopupPanelType type, PopupPanelCloseType closeType) {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.trackV1 = type;
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// trackV4 carries the text form of data.type. Here data is dereferenced directly, so callers
    /// must pass a non-null SendMessageInfo.
    /// </summary>
    public void ShowSendMessageBox(SendMessageInfo data) {
        var info = CreateDefaultPopupPanelAnimInfo<SendMessageBox>();

       if (data.actionType == FriendActionType.Send) {
            info.trackV1 = PopupPanelType.SendMessageBox;
        } else if (data.actionType == FriendActionType.Ask) {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        info.data = data;
        info.trackV4 = string.Format("{0}", data.type);
        ShowBox(info);
    }

    public void HideSendMessageBox(PopupPanel popup, SendMessageInfo data, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<SendMessageBox>();

        if (data.actionType == FriendActionType.Send) {
            info.trackV1 = PopupPanelType.SendMessageBox;
        } else {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", data.type);
        // The exit callback is invoked here, during the hide, with data.data. When it returns
        // true, the hide uses wayType Recover.
        if (data != null && data.exitEvent != null &&
            data.exitEvent(data.data)) {
            info.wayType = PopupPanelWayType.Recover;
        }
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// A cancelled purchase shows nothing and logs nothing. The four listed results choose the
    /// tracking type. Any other result is logged as an error and no box is shown.
    /// </summary>
    public void ShowPurchasePromptBox(PurchasePromptBoxInfo data) {
        if (data.type == QuabeRex.Purchase.MTPurchaseResult.Cancel) {
            return;
        }
        var info = CreateDefaultPopupPanelAnimInfo<PurchasePromptBox>();

        if (data.type == QuabeRex.Purchase.MTPurchaseResult.Succ) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Succ;
        } else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Failed) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Failed;
        } else if (data.type == QuabeRex.Purchase.MTPurchaseResult.ServerError) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_ServerError;
        } else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Invalid) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Invalid;
        } else {
            MTDebug.LogError("ShowPurchasePromptBox type = " + data.type);
            return;
        }
        info.data = data;
        // The purchased item's iapID is passed along as trackV4.
        info.trackV4 = data.item.iapID;
        ShowBox(info);
    }

    /// <summary>
    /// Uses the same result-to-tracking mapping as ShowPurchasePromptBox. For an unlisted result it
    /// logs and returns before HidePopupPanel, so the panel is not hidden.
    /// </summary>
    public void HidePurchasePromptBox(PopupPanel popup, PurchasePromptBoxInfo data) {
        var info = CreateDefaultPopupPanelAnimInfo<PurchasePromptBox>();

        if (data.type == QuabeRex.Purchase.MTPurchaseResult.Succ) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Succ;
        } else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Failed) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Failed;
        } else if (data.type == QuabeRex.Purchase.MTPurchaseResult.ServerError) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_ServerError;
        }else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Invalid) {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Invalid;
        } else {
            MTDebug.LogError("HidePurchasePromptBox type = " + data.type);
            return;
        }

        // The exit callback receives data.parameter. When it returns true, the hide uses wayType
        // Recover.
        if (data != null && data.exitEvent != null &&
            data.exitEvent(data.parameter)) {
            info.wayType = PopupPanelWayType.Recover;
        }
        // The close type is always recorded as CloseButton here, since this method takes no close
        // type.
        info.trackV3 = (int)PopupPanelCloseType.CloseButton;
        info.trackV4 = data.item.iapID;
        popup.HidePopupPanel(info);
    }

    public void ShowEnergyBox(EnergyBoxInfo data, PopupPanelWayType wayType) {
        var info = CreateDefaultPopupPanelAnimInfo<EnergyBox>();
        info.data = data;
        // The caller's wayType overrides the default on the info, so the panel can be shown with
        // the caller's chosen way type.
        info.wayType = wayType;
        ShowBox(info);
    }

    public void HideEnergyBox(PopupPanel popup, PopupPanelWayType wayType, PopupPanelCloseType closeType, string trackV4 = "") {
        var info = CreateDefaultPopupPanelAnimInfo<EnergyBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = trackV4;
        popup.HidePopupPanel(info);
    }

    public void ShowNotiPromptBox(NoticeBoxInfo data) {
        var info = CreateDefaultPopupPanelAnimInfo<NoticeBox>();
        info.data = data;
        ShowBox(info);
    }

    public void HideNotiPromptBox(PopupPanel popup, NoticeBoxInfo data, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<NoticeBox>();
        // Same exit-callback rule as the purchase box: a true result from
        // data.exitEvent(data.parameter) switches the hide to Recover.
        if (data != null && data.exitEvent != null &&
            data.exitEvent(data.parameter)) {
            info.wayType = PopupPanelWayType.Recover;
        }
        info.trackV3 =(int) closeType;
        popup.HidePopupPanel(info);

    }

    public void ShowDiamondShopBox(DiamondShopBoxInfo data) {
        var info = CreateDefaultPopupPanelAnimInfo<DiamondShopBox>();
        info.data = data;
        ShowBox(info);
    }

    public void HideDiamondShopBox(PopupPanel popup) {
        var info = CreateDefaultPopupPanelAnimInfo<DiamondShopBox>();
        info.trackV3 = (int)PopupPanelCloseType.HideButton;
        popup.HidePopupPanel(info);
    }


    /// <summary>
    /// trackV4 is the text form of the id from UserModel.GetSystemId, with data.type cast to
    /// SysteItemType and data.id.
    /// </summary>
    public void ShowPropBuyBox(PropBuyInfo data, PopupPanelWayType wayType) {
        var info = CreateDefaultPopupPanelAnimInfo<PropBuyBox>();
        info.data = data;
        info.wayType = wayType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        ShowBox(info);
    }

    public void HidePropBuyBox(PopupPanel popup, PropBuyInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<PropBuyBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        popup.HidePopupPanel(info);
    }

    public void ShowMorePropBuyBox(PropBuyInfo data, PopupPanelWayType wayType)
    {
        var info = CreateDefaultPopupPanelAnimInfo<MorePropBuyPanel>();
        info.data = data;
        info.wayType = wayType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        ShowBox(info);
    }

    public void HideMorePropBuyBox(PopupPanel popup, PropBuyInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
    {
        var info = CreateDefaultPopupPanelAnimInfo<MorePropBuyPanel>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        popup.HidePopupPanel(info);
    }

    public void ShowPropClaimBox(PropClaimInfo data, PopupPanelWayType wayType) {
        var info = CreateDefaultPopupPanelAnimInfo<PropClaimBox>();
        info.data = data;
        info.wayType = wayType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        ShowBox(info);
    }

    public void HidePropClaimBox(PopupPanel popup, PropClaimInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<PropClaimBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Checks run in order, and the first match wins. First, with an editor test config but no
    /// LevelStart panel, it returns to the map scene. Next, a level above maxOpenedLevel with no
    /// test config and no bonus level (-1) shows the coming-soon panel. Then a GameBonusBoxState of
    /// 1 shows the game bonus box instead. Only after these does it record the reason and open the
    /// start box.
    /// </summary>
    public void ShowStartBox(int level, PopupPanelWayType wayType, ShowStartBoxReason reason = ShowStartBoxReason.keepSameReason, Action onLoadDone = null) {
        if (LevelEditor.LevelEditorController.testLevelConf != null && LevelStart.Current == null)  {
            QuabeRex.Singleton<GameManager>.Instance.GotoMapScene();
            return;
        }

        if (level > CommonConfig.maxOpenedLevel && LevelEditor.LevelEditorController.testLevelConf == null && BonusDataManager.Instance.GetBonusLevel() == -1) {
            Current.ShowCommingSoonPanel();
            return;
        }

        if (BonusDataManager.Instance.GameBonusBoxState == 1) {
            Current.ShowGameBonusBoxUI();
            return;
        }

        // The default keepSameReason leaves the stored reason unchanged. Any other value is stored
        // even if the level config later turns out to be missing.
        if (reason != ShowStartBoxReason.keepSameReason) {
            _lastStartReason = reason;
        }

        // Example: ShowStartBox(5, way, ShowStartBoxReason.fromCurrentFailedLevel) gives isRetry
        // true, so trackV1 becomes StartNextLevelBox and LevelStart.IsRetry is true.
        bool isRetry = reason == ShowStartBoxReason.fromCurrentFailedLevel;
        LevelConfig conf = null;
        // An editor test config takes priority over the level number, which is then not used to
        // look up a config.
        if (LevelEditor.LevelEditorController.testLevelConf != null) {
            conf = LevelEditor.LevelEditorController.testLevelConf;
        } else {
            conf = QuabeRex.Singleton<GameConfig>.Instance.GetLevel(level);
        }

        // With no config, a locked-level alert opens instead. For level 12 its text is "Is not
        // opened！(Lv.12)", loaded from "Popup/Alert_Close".
        if (conf == null) {
            AlertInfo data = new AlertInfo();
            data.content = "Is not opened！(Lv." + level + ")";
            ShowAlert(PopupPanelType.Alert_LevelLocked, data, AlertType.Close);
            return;
        }
        var info = CreateDefaultPopupPanelAnimInfo<LevelStart>();
        // Replaces the StartBox tracking type from the mapping with Start, or StartNextLevelBox on
        // a retry.
        info.trackV1 = (isRetry ? PopupPanelType.StartNextLevelBox : PopupPanelType.Start);
        info.data = conf;
        info.wayType = wayType;
        // The static flag is set before ShowBox because a cached LevelStart panel is shown
        // synchronously inside ShowBox.
        LevelStart.IsRetry = isRetry;
        ShowBox(info, onLoadDone);

    }

    public void HideStartBox(PopupPanel popup, PopupPanelWayType wayType, PopupPanelCloseType closeType, string trackV4 = "") {
        var info = CreateDefaultPopupPanelAnimInfo<LevelStart>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = trackV4;
        popup.HidePopupPanel(info);
    }

    public void ShowLevelRequirePreviewBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelRequirePreview>();
        // An empty callback is passed, so the result is the same as passing no callback.
        ShowBox(info, delegate () {
        });
    }

    public void HideLevelRequirePreviewBox(PopupPanel popup) {
        var info = CreateDefaultPopupPanelAnimInfo<LevelRequirePreview>();
        info.trackV3 = (int)PopupPanelCloseType.HideButton;
        popup.HidePopupPanel(info);
    }

    public void ShowCongratulationTip() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CongratulationTip>();
        ShowBox(info);
    }

    public void HideCongratulationTip(PopupPanel popup) {
        var info = CreateDefaultPopupPanelAnimInfo<CongratulationTip>();
        info.trackV3 = (int)PopupPanelCloseType.HideButton;
        popup.HidePopupPanel(info);
    }

    public void ShowEvaluationBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EvaluationBox>();
        ShowBox(info);
    }

    public void HideEvaluationBox(PopupPanel popup) {
        var info = CreateDefaultPopupPanelAnimInfo<EvaluationBox>();
        info.trackV3 = (int)PopupPanelCloseType.HideButton;
        popup.HidePopupPanel(info);
    }

    public void ShowCheatBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CheatPanel>();
        ShowBox(info);
    }

    public void HideCheatBox(PopupPanel popup) {
        var info = CreateDefaultPopupPanelAnimInfo<CheatPanel>();
        info.trackV3 = (int)PopupPanelCloseType.HideButton;
        popup.HidePopupPanel(info);
    }

    public void ShowAdd5Box() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveStep>();
        ShowBox(info);
    }

    public void HideAdd5Box(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<AddFiveStep>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowQuitConfirmBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelQuit>();
        ShowBox(info);
    }

    public void HideQuitConfirmBox(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<LevelQuit>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowQuitGameConfirmBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameQuitComfirmBox>();
        ShowBox(info);
    }

    public void HideQuitGameConfirmBox(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<GameQuitComfirmBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowDailyBonus() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HopUIDailyBonus>();
        ShowBox(info);
    }

    public void HideDailyBonus(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<HopUIDailyBonus>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowOpenGiftView(OpenGiftView.Data data) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenGiftView>();
        info.data = data;
        ShowBox(info);
    }

    public void HideOpenGiftView(PopupPanel popup) {
        var info = CreateDefaultPopupPanelAnimInfo<OpenGiftView>();
        info.trackV3 = (int)PopupPanelCloseType.CloseButton;
        popup.HidePopupPanel(info);
    }

    public void ShowAddStarBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddStarBox>();
        ShowBox(info);
    }

    public void HideAddStarBox(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<AddStarBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowTimeSpeedUpBox(string id, PopupPanelWayType wayType, Action onLoadDone = null) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeSpeedUpBox>();
        // The id string itself is the panel data. onLoadDone follows the ShowBox timing rules:
        // immediate for a cached panel, after loading otherwise.
        info.data = id;
        info.wayType = wayType;
        ShowBox(info, onLoadDone);
    }

    public void HideTimeSpeedUpBox(PopupPanel popup,  PopupPanelCloseType closeType) {
        // A null popup is logged as an error and the hide is skipped.
        if (popup == null) {
            MTDebug.LogError("[PopupPanelManager]HideTimeSpeedUpBox: popup = null");
            return;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeSpeedUpBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowSettingBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SettingBox>();
        ShowBox(info);
    }

    public void HideSettingBox(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<SettingBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowMailBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        ShowBox(info);
    }

    public void HideMailBox(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowMailLetterPaper() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailLetterPaper>();
        ShowBox(info);
    }

    public void HideMailLetterPaper(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<MailLetterPaper>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowTaskUpdateUI() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TaskUpdateShow>();
        ShowBox(info);
    }

    public void HideTaskUpdateUI(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<TaskUpdateShow>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowGameBonusBoxUI() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameBonusBox>();
        ShowBox(info);
    }

    public void HideGameBonusBoxUI(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<GameBonusBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowSaleGiftBoxUI(DiamondPayItem PayItem,string source) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CoinSaleGiftBoxPop>();
        info.data = PayItem;
        // The caller's source string is passed along as trackV4.
        info.trackV4 = source;
        ShowBox(info);
    }

    public void HideSaleGiftBoxUI(PopupPanel popup, PopupPanelCloseType closeType) {
        var info = CreateDefaultPopupPanelAnimInfo<CoinSaleGiftBoxPop>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowInputNameBox(string objName, Action onLoadDone = null) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<InputNameBox>();
        // The object name string is the panel data, and onLoadDone follows the ShowBox timing
        // rules.
        info.data = objName;
        ShowBox(info, onLoadDone);
    }

    /// <summary>
    /// No trackV3 is set here, so the info keeps its default close tracking value.
    /// </summary>
    public void HideInputNameBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<InputNameBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowCommingSoonPanel() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CommingSoon>();
        ShowBox(info);
    }

    public void HideCommingSoonPanel(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CommingSoon>();
        popup.HidePopupPanel(info);
    }

    public void ShowNetworkDisconnectivityBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NetworkDisconnectivityBox>();
        ShowBox(info);
    }

    public void HideNetworkDisconnectivityBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NetworkDisconnectivityBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowResourcesDownloadBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ResourcesDownloadBox>();
        ShowBox(info);
    }

    public void HideResourcesDownloadBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ResourcesDownloadBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowNotEnoughStorageBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NotEnoughStorageBox>();
        ShowBox(info);
    }

    public void HideNotEnoughStorageBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NotEnoughStorageBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowUserSyncChooseBox(QuabeRex.Utils.MTJSONObject serverJS) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncChooseBox>();
        // The server JSON object is passed through unchanged as the panel data.
        info.data = serverJS;
        ShowBox(info);
    }

    public void HideUserSyncChooseBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncChooseBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowCharacterInfoBox(CharacterInfoBoxData data) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CharacterInfoPanel>();
        info.data = data;
        ShowBox(info);
    }

    public void HideCharacterInfoBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CharacterInfoPanel>();
        popup.HidePopupPanel(info);
    }

    public void ShowRoomCompeleteBox(string areaKey = "") {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RoomCompeleteBox>();
        // The area key, empty by default, becomes the panel data.
        info.data = areaKey;
        ShowBox(info);
    }

    public void HideRoomCompeleteBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RoomCompeleteBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowFB1stLoginAwardBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FB1stLoginAwardBox>();
        ShowBox(info);
    }

    public void HideFB1stLoginAwardBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FB1stLoginAwardBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowFacebookConnectedBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FacebookConnectedBox>();
        ShowBox(info);
    }

    public void HideFacebookConnectedBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FacebookConnectedBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowUserSyncConfirmBox(UserSyncChooseBox userSyncChooseBox) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncConfirmBox>();
        // The data is the UserSyncChooseBox instance itself, not a copy of its values.
        info.data = userSyncChooseBox;
        ShowBox(info);
    }

    public void HideUserSyncConfirmBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncConfirmBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowRatingGameFeedbackBox() {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingGameFeedbackBox>();
        ShowBox(info);
    }

    public void HideRatingGameFeedbackBox(PopupPanel popup) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingGameFeedbackBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowNoVideoAdsBox()
    {
        // AlertNoAds has its own mapping entry and prefab rather than going through ShowAlert. It
        // therefore gets its own popupPanelType and cache entry instead of sharing Alert's.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AlertNoAds>();
        ShowBox(info);
    }

    public void HideNoVideoAdsBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AlertNoAds>();
        popup.HidePopupPanel(info);
    }

    public void ShowVideoAdsRewardBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<VideoAdsRewardBox>();
        ShowBox(info);
    }

    public void HideVideoAdsRewardBox(PopupPanel popup)
    {
        // Like the other Hide* wrappers without a close type, this passes the default tracking
        // values to HidePopupPanel.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<VideoAdsRewardBox>();
        popup.HidePopupPanel(info);
    }
}
