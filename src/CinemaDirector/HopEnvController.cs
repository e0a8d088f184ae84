/*
 * Runs the map scene through one instance that other code reaches via Current. A status value's
 * setter switches the user info bar, recomputes camera operability and map pause, then broadcasts
 * the new status. Awake builds the map from a prefab and hides the scene. Start shows it unless
 * the launcher scene is active, and Update queues auto-show popups while the map scene is active
 * and notices may show. Visiting another user's map is a step machine in _visitStep, driven by
 * StartVisit, loading-tip callbacks, the visit-finished event and FinishedVisit. The file also
 * holds a cutscene bonus-award event, an award item type and a timed delay holder for property
 * views.
 */
using QuabeRex.Purchase;
using QuabeRex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HopEnvController : MonoBehaviour
{
    /// <summary>
    /// These strings are EventManager keys: the status event carries the new HopEnvStatus, and the
    /// init event fires with no payload once InitScene(true) has set up the map.
    /// </summary>
    public static string StatusUpdateEvent = "HopEnvControllerStatusUpdateEvent";
    public static string InitFinishedEvent = "HopEnvControllerInitFinishedEvent";

    /// <summary>
    /// Set in Awake, so the last instance to awake is the one Current returns.
    /// </summary>
    private static HopEnvController _current;
    public MapCamera mapCamera;
    public Canvas uiRoot;
    public Canvas uiOverlayRoot;

    /// <summary>
    /// Empty means no skin is being edited, and only then is the camera operable in Editer status.
    /// </summary>
    private string _editerSkinId = string.Empty;
    private VisitFriendType _visitFriendType;
    /// <summary>
    /// Visit step machine: -1 idle, 0 requesting, 1 waiting for data, 2 visiting, 3 leaving, 4
    /// returning home. A failed request sets -2, which moves to -3 while the loading tip hides.
    /// </summary>
    private int _visitStep = -1;
    private string _visitId = string.Empty;
    private string _visitFbId = string.Empty;
    private string _visitFbName = string.Empty;
    /// <summary>
    /// A non-empty key makes the visit a generated local map with that skin, and the camera is then
    /// not moved on entering or leaving.
    /// </summary>
    private string _fakeSkinKey = string.Empty;
    /// <summary>
    /// Status to restore after a visit; None means fall back to LastStatus.
    /// </summary>
    private HopEnvStatus _visitBackStatus;
    private UserModel _visitUserModel;
    /// <summary>
    /// Visit parameters are all false and own-map parameters all true. They are passed to UserInfo
    /// Show, Hide and SetBase.
    /// </summary>
    private UserInfoParams _visitUserInfoParams = new UserInfoParams(false, false, false, false, false);
    private UserInfoParams _userInfoParams = new UserInfoParams(true, true, true, true, true);

    private HopEnvStatus _lastStatus;
    private HopEnvStatus _status;

    public static HopEnvController Current
    {
        get
        {
            return _current;
        }
    }

    public string VisitId
    {
        get
        {
            return _visitId;
        }
    }

    public string VisitFbId
    {
        get
        {
            return _visitFbId;
        }
    }

    public string VisitFbName
    {
        get
        {
            return _visitFbName;
        }
    }

    public int VisitAvatarId
    {
        get
        {
            if (_visitUserModel == null)
            {
                return 0;
            }
            return _visitUserModel.avataId;
        }
    }

    public VisitFriendType VisitFriendType
    {
        get
        {
            return _visitFriendType;
        }
    }

    public HopEnvStatus VisitBackStatus
    {
        get
        {
            return _visitBackStatus;
        }

        set
        {
            _visitBackStatus = value;
        }
    }

    public void SetFakeSkinKey(string key)
    {
        _fakeSkinKey = key;
    }

    public HopEnvStatus LastStatus
    {
        get
        {
            return _lastStatus;
        }
    }

    public HopEnvStatus Status
    {
        get
        {
            return _status;
        }

        set
        {
            // The previous status is saved on every set, even one to the same value. Step 4 of a
            // visit relies on it to return to the status held before Visit.
            _lastStatus = _status;
            _status = value;

            if (UserInfo.Current != null)
            {
                // None, Visit and Cutscene clear the base info bar; every other status shows it
                // with the own-user parameters.
                if (_status == HopEnvStatus.None || _status == HopEnvStatus.Visit || _status == HopEnvStatus.Cutscene)
                {
                    UserInfo.Current.SetBase(null);
                }
                else
                {
                    UserInfo.Current.SetBase(_userInfoParams);
                }
            }

            // Runs before the event fires, so listeners already see the updated camera and pause
            // state.
            UpdateOperable();

            QuabeRex.EventManager.ExecuteEvent(StatusUpdateEvent, _status);
        }
    }

    /// <summary>
    /// Bound to the skin customize event. Passing an empty id in Editer status makes the camera
    /// operable again.
    /// </summary>
    public void UpdateEditerSkin(string id)
    {
        _editerSkinId = id;
        UpdateOperable();
    }

    public void OnUIBoxOverlayInfoChangedEvent()
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            UpdateOperable();
        }
    }

    /// <summary>
    /// Camera: operable only with no overlay box and no blocking cutscene, and only in Normal,
    /// Visit, or Editer with no skin id. Map: paused in any status but Normal, or while a box is
    /// open. So in Visit the camera moves over a paused map.
    /// </summary>
    public void UpdateOperable()
    {
        bool opeable = !UIBoxOverlay.HasBox() && !CutsceneManager.Current.Has(CutsceneStartType.Block);
        if (opeable)
        {
            opeable = Status == HopEnvStatus.Normal || Status == HopEnvStatus.Visit || (Status == HopEnvStatus.Editer && _editerSkinId == string.Empty);
        }
        mapCamera.Operable = opeable;

        MapManager mapManager = MapManager.Current;
        if (mapManager != null)
        {
            mapManager.SetPause(Status != HopEnvStatus.Normal || UIBoxOverlay.HasBox());
        }
    }

    /// <summary>
    /// Awake calls this with false (UI hidden, status None) and Start with true. The true path
    /// binds the UI manager and HUD bubbles to uiRoot, starts map music, sets up MapManager, then
    /// fires InitFinishedEvent.
    /// </summary>
    public void InitScene(bool value)
    {
        uiRoot.gameObject.SetActive(value);
        uiOverlayRoot.gameObject.SetActive(value);

        Status = value ? HopEnvStatus.Normal : HopEnvStatus.None;

        if (value)
        {
            mapCamera.moveCharactor = GameManager.Instance.IsCheat;
            QuabeRex.Singleton<UIManager>.Instance.SetCanvas(uiRoot);
            UIManager.Instance.GetHolderByType(UIHolderType.HUD).SetBubbleParent(uiRoot);
            SoundManager.Instance.PlayMapBGM();
            QuabeRex.Utils.TransformUtil.AddChild(null, MapManager.Current.transform, false);
            MapManager.Current.Init();
            QuabeRex.EventManager.ExecuteEvent(InitFinishedEvent);
        }
    }

    /// <summary>
    /// Runs only after coming back from a level whose last attempt passed. It shows at most one
    /// start-prop claim box and at most one prop claim box.
    /// </summary>
    public void OnLoadingFinished()
    {
        if(GameManager.Instance.LastSceneType == SceneType.LevelScene && GameManager.Instance.User.LevelStatus.IsLastPass)
        {
            for (int i = 1; i < 4; i++)
            {
                StartPropConfEnum pType = QuabeRex.Singleton<GameConfig>.Instance.ConvertToStartType((StartPropType)i);
                // The box shows one level before the configured unlock level. Example: unlockLv 5
                // gives gType 4, so it shows when CurrMaxLevel is 4.
                int gType = CommonConfig.Instance.GetStartPropValue(pType.ToString(), KeyStartPropConfEnum.unlockLv.ToString()) -1;
                if (GameManager.Instance.User.CurrMaxLevel == gType)
                {
                    int id = CommonConfig.Instance.GetStartPropValue(pType.ToString(), KeyStartPropConfEnum.id.ToString());
                    int initNum = CommonConfig.Instance.GetStartPropValue(pType.ToString(), KeyStartPropConfEnum.initNum.ToString());
                    PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(id, 1, initNum), PopupPanelWayType.Normal);
                    break;
                }
            }

            for(int i=1;i< 5; i++)
            {
                PropsType pType = (PropsType)i;
                // Picks a prop that is unlocked at the current max level but not at the level
                // below, that is, one the player has just unlocked.
                if (CommonConfig.Instance.IsPropUnlock(pType, GameManager.Instance.User.CurrMaxLevel) && !CommonConfig.Instance.IsPropUnlock(pType, GameManager.Instance.User.CurrMaxLevel - 1))
                {
                    int initNum = CommonConfig.Instance.GetPropInitNum(pType);
                    PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(i, 2, initNum), PopupPanelWayType.Normal);
                    break;
                }
            }
        }
    }

    void Awake()
    {
        _current = this;

        // Each registration has a matching unregistration in OnDestroy.
        QuabeRex.EventManager.RegisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);
        QuabeRex.EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        QuabeRex.EventManager.RegisterEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);

        GameObject obj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/Default/HopEnv.prefab", true, true);
        obj.name = "HopEnv";
        QuabeRex.Utils.TransformUtil.AddChild(this.transform, obj.transform, false);
        MapManager mapManager = obj.GetComponent<MapManager>();
        // The map starts bound to the player's own user; a visit swaps MapManager.Current.User and
        // step 4 swaps it back.
        mapManager.User = GameManager.Instance.User;
        mapManager.mapCamera = mapCamera;
        mapManager.LoadResouce();

        InitScene(false);
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);        
        QuabeRex.EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        QuabeRex.EventManager.UnregisterEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
    }

    /// <summary>
    /// Set in Start so the one-time checks run on the first Update where notices can show, which
    /// may be many frames later.
    /// </summary>
    bool startCallOnce = false;
    void Start()
    {
        bool showMapState = true;
        // When started from the launcher, the map scene becomes active but stays hidden. Mail is
        // requested with the inverse flag, and the last in-app purchase is recovered.
        if (GameManager.Instance.isLauncherScene())
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneType.MapScene.ToString()));
            showMapState = false;
        }
        InitScene(showMapState);
        GameServerHelper.Instance.GetFriendList(false);
        MailManager.current.RequestMailList(!showMapState);
        MailManager.current.CheckVersionUpdate();
        if (!showMapState)
        {
            DiamondShopBox.RecoverLastIap();
        }
        
        startCallOnce = true;
    }
    
    void Update()
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            if (GameManager.Instance.CanShowNoticeBox())
            {
                if (startCallOnce)
                {
                    CheckAddAutoShowStartCallOnce();
                    startCallOnce = false;
                }
                CheckAddAutoShow();
                PopupPanelManager.Current.AutoShowHelper.UpdateAutoShowPanel();
            }
        }
    }

    private void CheckAddAutoShowStartCallOnce()
    {
        MailManager.current.CheckVersionUpdate();
        DiamondShopBox.CheckNewGift(true);
        if (TaskUpdateShow.Show())
        {
            var req = new AutoShowRequest(PopupPanelType.TaskUpdateUI, null, null, PopupPanelWayType.Normal);
            PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(req, true);
        }
    }

    /// <summary>
    /// Walks the pending purchase results, removing failed ones and ones whose IAP item is unknown.
    /// The first success with a known item queues a success prompt and returns; that result is not
    /// removed here. Without such a result, a logged-in user who qualifies gets the first-login
    /// award box queued.
    /// </summary>
    private void CheckAddAutoShow()
    {
        PurchaseBillingHelper purchaseBiliingHelp = PurchaseBillingHelper.Instance;
        QuabeRex.PurchaseResult result = purchaseBiliingHelp.GetFristPurchaseResult(false);
        IAPConfig iapConfig = IAPConfig.Current;
        while (result != null)
        {
            if (result.code == 0)
            {
                IAPItem iapItem = iapConfig.GetIAPItemByID(result.iapKey);
                if (iapItem != null)
                {
                    var req = new AutoShowRequest(PopupPanelType.PurchasePromptBox_Succ, new PurchasePromptBoxInfo(MTPurchaseResult.Succ, iapItem, null, null), null, PopupPanelWayType.Normal);
                    PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(req, true);
                    return;
                }
            }

            purchaseBiliingHelp.RemovePurchaseResult(result);
            result = purchaseBiliingHelp.GetFristPurchaseResult(false);
        }

        if (FacebookHelper.Instance.IsLoggedIn)
        {
            if(GameManager.Instance.User.GouldReward1stGonnGift())
            {
                AutoShowRequest req = new AutoShowRequest(PopupPanelType.FB1stLoginAwardBox, null, null, PopupPanelWayType.Normal);
                PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(req, true);
                return;
            }
        }
    }

    /// <summary>
    /// Advances the visit one step. Loading-tip callbacks re-enter this method, so one call can
    /// chain several steps.
    /// </summary>
    private void TryVisitNextStep()
    {
        if (_visitStep == 0)
        {
            GameServerHelper.Instance.CurrUserVisit(_visitId);
            LoadingTips.Instance.Show(false, () =>
            {
                // Advances only if still 0. If OnVisitInitEnd has already set -2, the re-entry
                // takes the failure path: -2 becomes -3 when the tip hides, then the info is reset
                // and the disconnect box shows.
                if (_visitStep == 0)
                {
                    _visitStep++;
                }
                TryVisitNextStep();
            });
        }
        else if(_visitStep == -2)
        {
            _visitStep = -3;
            LoadingTips.Instance.Hide(TryVisitNextStep);
        }
        else if (_visitStep == -3)
        {
            ResetVisitInfo();

            PopupPanelManager.Current.ShowNetworkDisconnectivityBox();
        }
        else if (_visitStep == 1)
        {
            // If the visited user's data has not arrived, the step stays at 1 and OnVisitInitEnd
            // resumes the machine.
            if (_visitUserModel != null)
            {
                _visitStep++;
                MapManager.Current.User = _visitUserModel;

                GameManager.Instance.UpdateMapResouceAssetsDownloader(_visitUserModel);
                // Setting Visit moves the pre-visit status into LastStatus, which step 4 restores
                // when no back status was given.
                Status = HopEnvStatus.Visit;
                UserInfo.Current.Show(_visitUserInfoParams);

                LoadingTips.Instance.Hide(null);
                SoundManager.Instance.PlaySocialBGM();

                if (string.IsNullOrEmpty(_fakeSkinKey))
                {
                    mapCamera.ViewViewPoint(MapManager.Current.visitMapCameraViewPoint);
                }
            }
        }
        else if (_visitStep == 3)
        {
            _visitStep++;
            LoadingTips.Instance.Show(false, TryVisitNextStep);            
        }
        else if (_visitStep == 4)
        {
            MapManager.Current.User = GameManager.Instance.User;
            if (_visitBackStatus == HopEnvStatus.None)
            {
                Status = LastStatus;
            }
            else
            {
                Status = _visitBackStatus;
            }
            UserInfo.Current.Hide(_visitUserInfoParams);
            mapCamera.SetOrthographicSizeToDefault();
            if (string.IsNullOrEmpty(_fakeSkinKey))
            {
                // Recentres the camera on the character keyed "C1" in the map's character table.
                mapCamera.ViewPosition(MapManager.Current.Charactors["C1"].transform.position, -1);
            }

            LoadingTips.Instance.Hide(null);
            ResetVisitInfo();
            SoundManager.Instance.PlayMapBGM();
        }
    }

    /// <summary>
    /// Clears the step, fake skin, back status and visit model, then saves data. Visit id, fb id,
    /// fb name and friend type stay readable.
    /// </summary>
    private void ResetVisitInfo()
    {
        _visitStep = -1;
        _fakeSkinKey = string.Empty;
        _visitBackStatus = HopEnvStatus.None;
        _visitUserModel = null;
        GameManager.Instance.SaveData();
    }

    /// <summary>
    /// Ignored while a visit is in progress. An empty id skips the connectivity check, and
    /// OnVisitInitEnd does not treat a null reply as failure for it.
    /// </summary>
    public void StartVisit(string id)
    {
        if (_visitStep != -1)
        {
            return;
        }

        if(!string.IsNullOrEmpty(id) && !NetworkStatus.Instance.IsConnectivityWithFailedNotice())
        {
            return;
        }

        _visitStep = 0;
        _visitId = id;
        TryVisitNextStep();
    }

    private void OnVisitInitEnd(MTJSONObject json)
    {
        // Read before any change: only a handler arriving while the machine waits at step 1
        // re-enters it. At step 0 the loading callback advances instead.
        bool tryNextStep = _visitStep == 1;

        if (!string.IsNullOrEmpty(_visitId) && json == null)
        {
            _visitStep = -2;
            if (tryNextStep)
            {
                TryVisitNextStep();
            }
            return;
        }

        _visitId = string.Empty;

        // A fake skin key discards any server id, so the visit becomes a locally generated one.
        if (string.IsNullOrEmpty(_fakeSkinKey) && json != null && json.count > 0)
        {
            _visitId = json.GetString("vid", string.Empty);
        }

        if (!string.IsNullOrEmpty(_visitId))
        {
            _visitUserModel = UserModel.Create(false, json, UserDataDeserializeType.Local);
            _visitFbId = json.GetString("vfbId", string.Empty);
            _visitFbName = json.GetString("vfbName", string.Empty);

            _visitUserModel.UpdateNoticeSkin(GameManager.Instance.User);

            // Server-provided visits are classified by friend lookup: unknown ids are server
            // random, friends of type MM default, other friends social-network friends.
            FriendModel friendModel = GameManager.Instance.User.GetFriendModel(_visitId);
            if (friendModel == null)
            {
                _visitFriendType = VisitFriendType.ServerRandom;
            }
            else if (friendModel.isFriendType(FriendType.MM))
            {
                _visitFriendType = VisitFriendType.DefaultFriend;
            }
            else
            {
                _visitFriendType = VisitFriendType.FacebookFriend;
            }
        }
        else
        {
            _visitFriendType = VisitFriendType.LocalRandom;
            // The local visit is generated from the player's own user with the fake skin key.
            _visitUserModel = GameManager.Instance.User.GenerateVisit(GameManager.Instance.User, _fakeSkinKey);
            _visitFbId = string.Empty;
            _visitFbName = string.Empty;
        }

        Tracker.Instance.TrackVisitFriends(_visitFriendType, !string.IsNullOrEmpty(_fakeSkinKey));

        if (tryNextStep)
        {
            TryVisitNextStep();
        }
    }

    /// <summary>
    /// Starts the return from any step: 3 shows the loading tip, and its callback runs step 4 to
    /// restore the user, status, camera and music.
    /// </summary>
    public void FinishedVisit()
    {
        _visitStep = 3;
        TryVisitNextStep();
    }
}

#region Cutscene Bonus Reward
namespace CinemaDirector
{
    /// <summary>
    /// At play time with a controller present, shows the bonus manager's awards in a gift view.
    /// Only the first Diamond award gets a delay entry on the gold property view, which is passed
    /// to the view; with no Diamond award it is null.
    /// </summary>
    [CutsceneItem("HopEvncontroller", "Bonus Award Event", CutsceneItemGenre.GlobalItem)]
    public class HopBonusAwardEvent : CinemaGlobalEvent
    {
        public override void Trigger()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (HopEnvController.Current == null)
            {
                return;
            }
            List<SystemAwardItem> showAwardList = BonusDataManager.Instance.AwardList;
            if (showAwardList.Count > 0)
            {
                PropertyViewDelayInfo<int> goldPropertyDelay = null;
                for (int i = 0; i < showAwardList.Count; i++)
                {
                    var item = showAwardList[i];
                    if (item.type == SysteItemType.Diamond)
                    {
                        goldPropertyDelay = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, false);
                        break;
                    }
                }
                OpenGiftView.Data box_data = new OpenGiftView.Data(BonusDataManager.Instance.AwardList, "UIRewardAnimation/BonusGift", goldPropertyDelay, null, null);
                PopupPanelManager.Current.ShowOpenGiftView(box_data);
            }
        }
    }
}
#endregion


[Serializable]
public class SystemAwardItem
{
    public TrackGotSource trackSource;
    public SysteItemType type;
    public System.Object subType;
    public int num;

    /// <summary>
    /// Parses a "type-subtype-count" code split on '-'; the type must name a SysteItemType member.
    /// Example: "Diamond-x-30" gives type Diamond, the subtype for "x" and num 30. Fewer than three
    /// parts or a non-numeric count throws.
    /// </summary>
    public SystemAwardItem(string codeS, TrackGotSource _trackSource)
    {
        var strs = codeS.Split('-');
        type = (SysteItemType)Enum.Parse(typeof(SysteItemType), strs[0]);
        subType = UserModel.GetSystemItemSubtype(type, strs[1]);
        num = int.Parse(strs[2]);
        trackSource = _trackSource;
    }

    /// <summary>
    /// Leaves trackSource at its default value.
    /// </summary>
    public SystemAwardItem(MTJSONObject json)
    {
        type = (SysteItemType)json["type"].i;
        subType = UserModel.GetSystemItemSubtype(type, json["subType"].s);
        num = json["num"].i;
    }

    public SystemAwardItem(SysteItemType type, System.Object subType, int num)
    {
        this.type = type;
        this.subType = subType;
        this.num = num;
    }

    public SystemAwardItem(String systemId, int num)
    {
        UserModel.GetTypeBySystemId(systemId, out type, out subType);        
        this.num = num;
    }

    /// <summary>
    /// Copies field by field; subType is an object reference, so both items share the same subtype
    /// object.
    /// </summary>
    public SystemAwardItem(SystemAwardItem item)
    {
        this.trackSource = item.trackSource;
        this.type = item.type;
        this.subType = item.subType;
        this.num = item.num;
    }

    public override string ToString()
    {
        return String.Format("[SystemAwardItem] type = {0}, subType = {1}, num = {2}", type, subType, num);
    }
}

/// <summary>
/// Holds a value to show once a delay has passed, measured in unscaled time so time scale does not
/// stretch it.
/// </summary>
public class PropertyViewDelayInfo<T>
{
    private float _activeTime;
    private float _delayTime;
    private T _value;
    private bool _delayTimeNotSure = false;

    public PropertyViewDelayInfo(float activeTime, float delayTime, T value, bool delayTimeNotSure = false)
    {
        _delayTimeNotSure = delayTimeNotSure;
        _activeTime = activeTime;
        _delayTime = delayTime;
        _value = value;
    }

    public bool DelayTimeNotSure
    {
        get { return _delayTimeNotSure; }
    }

    /// <summary>
    /// True once unscaledTime reaches activeTime plus delayTime, and never while the delay is
    /// marked unsure. Example: active 10 and delay 2 pass from 12 seconds on.
    /// </summary>
    public bool Check()
    {
        return (!_delayTimeNotSure && UnityEngine.Time.unscaledTime >= _activeTime + _delayTime);
    }

    public T Value
    {
        get
        {
            return _value;
        }
    }
}
