/*
 * Acts as the application-wide singleton that drives startup, persistence and scene flow. Launch
 * initialises AssetBundleManager, and its callback loads configs; OnConfigsLoaded then initialises
 * the listed config tables and the cheat hook and, in play mode, calls InitGame. InitGame builds
 * the UserModel from user.db, sets up purchases and raises LaunchComplete. Update does nothing
 * until _isLaunched is set; after that it drives deferred map-asset downloads, server sync and
 * energy recovery each frame. Scene switches go through ExitScene, ChangeScene and
 * LoadLevelBefore, which restarts the scene timer and saves user data, while network and purchase
 * events feed download control and payment tracking.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Collections;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.Networking;
using MTXxtea;
using QuabeRex.Purchase;

/// <summary>
/// Implements MTCheatListener so MTCheat can report authorisation changes once InitCheat registers
/// this instance.
/// </summary>
public class GameManager : Singleton<GameManager>, MTCheatListener 
{
	/// <summary>
	/// Event name raised at the end of UpdateDownloadResourceStatus, after downloading has been
	/// started or stopped, so listeners can react.
	/// </summary>
	public static string ResourceDownloadStatusChange = "GameManagerResourceDownloadStatusChange";
	public delegate void OnLaunchComplete();
	/// <summary>
	/// Raised from InitGame after the user, purchases and asset priorities are set up and
	/// _isLaunched is true.
	/// </summary>
	public event OnLaunchComplete LaunchComplete;

	public bool viewAllSkins;

	/// <summary>
	/// Set only at the end of InitGame; Update and UpdateDownloadResourceStatus return early until
	/// it is true.
	/// </summary>
	private bool _isLaunched = false;
	public bool isLaunched {
		get { return _isLaunched; }
	}

	/// <summary>
	/// Filled by CheckIPCountry with the raw response text; stays empty if the request fails, and
	/// is sent with the ban tracking event.
	/// </summary>
	private string _currCountryCode = string.Empty;
	
	private UserModel _user = null;
	public UserModel User {
		get { return _user; }
	}

	/// <summary>
	/// True when no user.db content was read at startup, so a fresh UserModel was created.
	/// </summary>
	private bool _newInstallUser = false;
	public bool NewInstallUser {
		get { return _newInstallUser; }
	}

	/// <summary>
	/// Level number of the level scene being entered; ExitScene sets it back to -1 when a level is
	/// left.
	/// </summary>
	public int currLevel = -1;

	private AdjustHelper _adjustHelper;
	public AdjustHelper AdjustHelper {
		get { return _adjustHelper; }
	}

	private static string asycSceneName;

	/// <summary>
	/// Start props picked for the next level, keyed by type with counts; created in InitGame, so
	/// the methods below need launch to have completed.
	/// </summary>
	private Dictionary<StartPropType, int> _selectedStartPropDict;
	public Dictionary<StartPropType, int> SelectedStartPropDict {
		get { return _selectedStartPropDict; }
	}

	/// <summary>
	/// Adds num to an existing count or creates the entry, e.g. adding 2 of one type twice yields
	/// 4.
	/// </summary>
	public void AddSelectedStatrProp(StartPropType curType,int num = 1) {
		if (_selectedStartPropDict.ContainsKey(curType))
		{
			_selectedStartPropDict[curType] += num;
		}
		else
		{
			_selectedStartPropDict[curType] = num;
		}
	}

	/// <summary>
	/// Subtracts only from an existing entry; types not in the dictionary are ignored.
	/// </summary>
	public void ReduceSelectedStartProp(StartPropType curType, int num = 1)
	{
		if (_selectedStartPropDict.ContainsKey(curType))
		{
			_selectedStartPropDict[curType] -= num;
		}
	}

	public void ClearSelectedStartProp()
	{
		_selectedStartPropDict.Clear();
	}

	/// <summary>
	/// Charges the selected count to the user's stock through ReduceStartProp, then removes the
	/// entry so the same selection is not charged twice.
	/// </summary>
	public void UseSelectedStartProp(StartPropType propType)
	{
		int num;
		if(_selectedStartPropDict.TryGetValue(propType, out num))
		{
			User.ReduceStartProp(propType, num, TrackGotSource.none);
			_selectedStartPropDict.Remove(propType);
		}
	}

	public FacebookConnectAwardStatus connectFacebookAwardStatus; 

	private LevelStatus _currLevelStatus = null;
	public LevelStatus CurrLevelStatus {
		get { return _currLevelStatus; }
	}

	/// <summary>
	/// Setting the same result again increments _gameResultCount, while a different value replaces
	/// it and resets the count to 0. The count is therefore the number of repeats after the first,
	/// e.g. Win, Win, Win gives 2.
	/// </summary>
	private GameResult _gameResult = GameResult.Quit;
	public GameResult GameResult {
		get { return _gameResult; }
		set {
			if (_gameResult == value) {
				_gameResultCount++;
			} else {
				_gameResult = value;
				_gameResultCount = 0;
			}
		}
	}

	private ulong _gameResultCount = 0;
	public ulong GameResultCount {
		get { return _gameResultCount; }
	}

	/// <summary>
	/// Incremented on each GotoMapScene call that passes the ban and level-editor checks.
	/// </summary>
	public ulong intoMapCount = 0;

	/// <summary>
	/// Set by MarkUpdateMapResouceAssetsDownloaderByCurrUser and consumed in Update, so several
	/// marks in one frame trigger a single download pass.
	/// </summary>
	private bool _currUserModelTaskChanged = false;
	private bool _canDownloadAtCarrierData = false;
	/// <summary>
	/// Holds the UTC timestamp at which timing resumed, or 0 while paused; _currSceneTimeCount
	/// accumulates elapsed time across pauses. See SetSceneTimeStatus.
	/// </summary>
	private long _currSceneTimeStart = -1;
	private long _currSceneTimeCount = 0;

	/// <summary>
	/// Parked GameObjects keyed by name, reparented under this object and deactivated until
	/// GetCashObject claims them.
	/// </summary>
	private Dictionary<string, GameObject> _cashObject = new Dictionary<string, GameObject>();

	/// <summary>
	/// True from a loading ChangeScene until OnLoadingSceneFinish is called.
	/// </summary>
	private bool _hasLoadingScene = false;
	/// <summary>
	/// Limits ShowVersionLow to a single alert per run.
	/// </summary>
	private uint _showVersionLowCount = 0;
	#region UI Management

	/// <summary>
	/// Allows one sync-choice box; ActiveShowSyncChoose re-arms it when the app is paused.
	/// </summary>
	private bool _canShowSyncChoose = true;

	#endregion

	/// <summary>
	/// Registers for network changes so downloads start or stop with connectivity, and starts the
	/// scene timer. Then it adds and configures the cheat, server, tracking, billing, AdjustHelper
	/// and FacebookHelper components on this GameObject.
	/// </summary>
	private void Awake() {
		EventManager.RegisterEvent(NetworkStatus.ConnectivityChange, UpdateDownloadResourceStatus);
		EventManager.RegisterEvent(NetworkStatus.ConnectTypeChange, UpdateDownloadResourceStatus);
		
		SetSceneTimeStatus(-1);

		BubbleExtension.RegisterBubbleResoucePath<ImaginationBubble>("Bubbles/ImaginationBubble");
		BubbleExtension.RegisterBubbleResoucePath<SpeechBubble>("Bubbles/SpeechBubble");
		BubbleExtension.RegisterBubbleResoucePath<NoticeBubble>("Bubbles/NoticeBubble");
		
		MTCheat cheat = gameObject.AddComponent<MTCheat>();
		cheat.baseUrl = "http://ct.gamesvc.example/cheat";
		cheat.appId = "YOUR_CHEAT_APP_ID";
		
		GameServerHelper gameServerHelper = gameObject.AddComponent<GameServerHelper>();
		gameServerHelper.signKey = "YOUR_SIGN_KEY";
		gameServerHelper.version = 1;
		gameServerHelper.urlCommon = "https://hop-api.gamesvc.example";
		gameServerHelper.urlTestCommon = "https://hop-test.gamesvc.example";
		
		Tracker mtTracker = gameObject.AddComponent<Tracker>();
		mtTracker.appId = "YOUR_APP_ID";
		mtTracker.signKey = "YOUR_SIGN_KEY";
		mtTracker.baseUrl = "http://track.gamesvc.example/track.do";

		PurchaseBillingHelper pBillingHelper = gameObject.AddComponent<PurchaseBillingHelper>();
		pBillingHelper.appId = "YOUR_APP_ID";
		pBillingHelper.signKey = "YOUR_SIGN_KEY";
		pBillingHelper.baseUrl = "https://b-api.gamesvc.example/api";
		// Purchase results arrive through this event; OnPurchaseResultEvent handles them.
		EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResultEvent);

		InitAdjustHelper();

		FacebookHelper _facebook = gameObject.AddComponent<FacebookHelper>();
		_facebook.active = true;
		_facebook.appId = "YOUR_FACEBOOK_APP_ID";
		_facebook.nameSpaceName = "matchingtonmansion";
		_facebook.appUrlLink = "https://fb.me/YOUR_APP_LINK_ID";
		_facebook.localCachePicMaxCount = 20;
		_facebook.picTempMaxCount = 25;
		_facebook.picMaxDownloadCount = 15;
	}

	/// <summary>
	/// Adds AdjustHelper only when none is held, so repeated calls keep a single component.
	/// </summary>
	public void InitAdjustHelper()
	{
		if (_adjustHelper == null)
		{
			_adjustHelper = gameObject.AddComponent<AdjustHelper>();
		}
	}
	
	/// <summary>
	/// Only code 0 counts as success. The price is looked up in cents and divided by 100, e.g. 499
	/// becomes 4.99 in the item's currency, then reported to FacebookHelper and to the user model
	/// when one exists.
	/// </summary>
	private void OnPurchaseResultEvent(PurchaseResult result) 
	{
		if (result.code == 0) {
			int priceCents;
			string currency;
			MTPurchaseManager.Instance.PriceCentsAndCurrencyOfItem(result.iapKey, out priceCents, out currency);
			FacebookHelper.Instance.TrackPay(priceCents / 100f, currency);
			if(_user != null)
			{
				_user.userPaid();
				_user.userPaid1();
				_user.userPaid2(priceCents / 100f, currency);
			}
		}
	}

	/// <summary>
	/// Starts the asynchronous launch chain: AssetBundleManager init, then, on code 0, config
	/// loading, sound and path setup. A non-zero code is only logged and the chain stops there.
	/// </summary>
	public void Launch() {
		if (_isLaunched) {
			return;
		}
		// Init ASSETBUNDLEMANAGER
		AssetBundleManager.Instance.Init(GameConfig.CurrABPolicy(), GameConfig.ServerAssetsUrl, null, (int value) => {
			if (value != 0) {
				MTDebug.LogError("[GameManager]Launch: AssetBundleManager.Init Failed! code = " + value);
			} else {
				// Once init succeeds, asset downloads are limited to one at a time.
				AssetBundleManager.Instance.maxAssetDownloaders = 1;
				LoadConfigs();
				SoundManager.InitInstance();
				
				// Init Paths
				PathHolder.Instance.Init();
				Tracker.Instance.confVersion = GameConfig.Instance.confVersion;
			}
		});
	}

	/// <summary>
	/// Cheat-authorised devices are never reported as banned; otherwise the answer comes from
	/// UpdateBan, which returns false.
	/// </summary>
	public bool IsBan() {
		if (IsCheat) {
			return false;
		}
		return UpdateBan();
	}

	private bool UpdateBan() {
		return false;
	}

	/// <summary>
	/// Requests the country code from the country endpoint and stores the response text on success;
	/// it has to be run with StartCoroutine.
	/// </summary>
	private IEnumerator CheckIPCountry() 
	{
		UnityWebRequest www = UnityWebRequest.Get("http://track.gamesvc.example/country.do");
		yield return www.Send();
		
		if (!www.isError) 
		{
			_currCountryCode = www.downloadHandler.text;
		} 
	}

	/// <summary>
	/// Subscribes before calling Load so completion is not missed if Load finishes synchronously.
	/// </summary>
	void LoadConfigs() {
		GameConfig gameConfig = GameConfig.Instance;
		gameConfig.LoadComplete += OnConfigsLoaded;
		gameConfig.Load();
	}

	/// <summary>
	/// Unsubscribes so a later GameConfig load does not rerun startup. The config tables are
	/// initialised before InitGame because InitPurchaseManager reads IAPConfig and InitUser reads
	/// LangConfig.
	/// </summary>
	void OnConfigsLoaded() 
	{
		CommonConfig.Instance.Init();

		GameConfig gameConfig = GameConfig.Instance;
		gameConfig.LoadComplete -= OnConfigsLoaded;
		gameConfig.ParseLevels(gameConfig.GetConfig("levels", true));

		DiamondPayConfig.Current.Init();
		IAPConfig.Current.Init();
		LangConfig.Current.Init();
		PropPayConfig.Current.Init();
		HopDailyBonusConfig.Current.Init();
		TaskConfig.Current.Init();
		TalkConfig.Current.Init();
		SkinConfig.Current.Init();
		MapPointConfig.Current.Init();
		ClickFeedbackConfig.Current.Init();
		CloseupConfig.Current.Init();
		CharactorMoveAnimConfig.Current.Init();
		MapObjectConfig.Current.Init();
		EventConfig.Current.Init();
		LevelSupplyConfig.Current.Init();
		ObjectNameConfig.Current.Init();
		WishingTreeConfig.Current.Init();
		FeedbackConfig.Current.Init();
		VideoAdsConfig.Current.Init();
		AreaConfig.Current.Init();
		LocalMailsConfig.Instance.Init();
		AddMovesConfig.Instance.Init();
		CharacterInfoConfig.Current.Init();
		BonusDataManager.Instance.Init();

		InitCheat();

		// InitGame runs only in play mode; the config tables are initialised either way.
		if (Application.isPlaying) {
			InitGame();
		}

		Singleton<UnitySocial>.Instance.Init();
	}

	/// <summary>
	/// Order matters here. The user must exist before OnUserLogin and the purchase manager, and
	/// _isLaunched is set before LaunchComplete fires and before UpdateDownloadResourceStatus,
	/// which returns early otherwise.
	/// </summary>
	void InitGame()
	{
		InitUser();

		Tracker.Instance.CheckTrackChangeId();

		_selectedStartPropDict = new Dictionary<StartPropType, int>();

		_user.OnUserLogin(true);

		TutorManager.Instance.Init();

		InitPurchaseManager();

		UpdateBan();

		UpdateABResouceAssetsOrder();

		_isLaunched = true;

		if (LaunchComplete != null) {
			LaunchComplete();
		}
		
        UpdateDownloadResourceStatus();

		CharacterInfoManager.Current.UpdateCharacterInfosThroughTask();
	}

	/// <summary>
	/// Refreshes character infos from task state, then persists the user to user.db.
	/// </summary>
	public void OnUserDataUpdated()
	{
		CharacterInfoManager.Current.UpdateCharacterInfosThroughTask();
		SaveData();
	}

	/// <summary>
	/// Builds the platform item catalogue from IAPConfig, casting each item's type to the platform
	/// item type, and hands it to the purchase manager.
	/// </summary>
	private void InitPurchaseManager()
	{
		MTPurchaseManager purchaseManager = gameObject.AddComponent<MTPurchaseManager>();
		purchaseManager.debugInfo = true;

		MTIPurchasePlatformInfo info = new MTIPurchasePlatformInfo();
		info.version = 0;
		IAPConfig iapConfig = IAPConfig.Current;
		foreach (IAPItem entry in iapConfig.items)
		{
			info.items.Add(entry.iapID, new MTIPurchasePlatformItem(entry.iapID, entry.defaultPrice, (MTIPurchasePlatformItemType)entry.type));
		}
		
		purchaseManager.Init(info);
	}

	/// <summary>
	/// Reads user.db, decrypts it with mtcryKey and parses the JSON. If parsing fails an alert is
	/// shown, but UserModel.Create still runs with the null result. A null or empty read marks a
	/// new install, tracks install and device info, and initialises the video ad unlock limits. In
	/// both cases non-Facebook friends are tracked as total minus Facebook friends, e.g. 10 total
	/// and 4 from Facebook gives 4 and 6.
	/// </summary>
	private void InitUser() {
		byte[] userData = FileUtil.SafeReadAllBytes(Application.persistentDataPath + "/user.db");
		if (userData != null && userData.Length > 0) {
			string userDataStr = MTXXTea.DecryptToString(userData, mtcryKey);
			MTJSONObject mtJson = StringUtil.DeserializeFromStringToMTJson(userDataStr);
			if(mtJson == null)
			{
				AlertInfo alertInfo = new AlertInfo();
				alertInfo.content = LangConfig.Current.GetLangByKey("common.userDataException", null, null);
				PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserDataException, alertInfo, AlertType.OK);
			}
			_user = UserModel.Create(true, mtJson, UserDataDeserializeType.Local);
		} else {
			_newInstallUser = true;
			_user = UserModel.Create(true, null, UserDataDeserializeType.Local);
			Tracker.Instance.TrackInstall();

			Tracker.Instance.TrackDeviceInfo();
			_user.videoAdsModel.InitUnlockLimit();
		}
		FacebookHelper.Instance.InitUserInfo();
		int friendCount = _user.GetFBFriendCount();
		Tracker.Instance.FriendsCount(friendCount, Singleton<GameManager>.Instance.User.GetFriendCount() - friendCount);
	}

	void Update() {

		if (!_isLaunched) {
			return;
		}

		if (_adjustHelper != null) {
			_adjustHelper.Login(User.InstallTime);
		}

		// Deferred flag, so the map asset download pass runs at most once per frame.
		if(_currUserModelTaskChanged)
		{
			_currUserModelTaskChanged = false;
            UpdateMapResouceAssetsDownloader(_user);
		}

		if (_user != null) {
			// The dirty flag is cleared only when SyncCurrUserData reports true, so a refused sync
			// is retried on the next frame.
			if(_userDataSyncIsDirty && GameServerHelper.Instance.SyncCurrUserData())
				_userDataSyncIsDirty = false;
			
			_user.EnergyStatus.RecoverLife(false);

			// At day end the user is logged out with true, the same flag InitGame passes to
			// OnUserLogin.
			if (TimeUtil.IsDayEnd(DateTime.Now)) {
				_user.OnUserLogout(true);
			}
		}
	}

	/// <summary>
	/// Set by the mark methods and drained by Update.
	/// </summary>
	private bool _userDataSyncIsDirty = false;
	/// <summary>
	/// Also flags the user model, so its own sync state matches.
	/// </summary>
	public void MarkUserDataSyncIsDirty() {
		_userDataSyncIsDirty = true;
		_user.SyncIsDirty = true;
	}
	
	/// <summary>
	/// Skipped while a sync is in progress; MarkUserDataSyncIsDirty marks either way.
	/// </summary>
	public void MarkSyncUserData() {
		if(!GameServerHelper.Instance.IsSyncing)
			_userDataSyncIsDirty = true;
	}

	#region Save/Load Data
	/// <summary>
	/// On pause it queues a server sync, pauses the scene timer, logs the user out, re-arms the
	/// sync-choice box and saves to disk. On resume it restarts the timer and logs the user back
	/// in.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (pause) {
			MarkSyncUserData();
			SetSceneTimeStatus(0);
			if (_user != null) {
				_user.OnUserLogout(false);
			}
			ActiveShowSyncChoose();
			SaveData();
		} else {
			SetSceneTimeStatus(1);
			if (_user != null) {
				_user.OnUserLogin(false);
			}
		}
	}

	void OnApplicationQuit() {
		if (_user != null) {
			_user.OnUserLogout(false);
		}
		SaveData();
	}

	/// <summary>
	/// Writes the user as local JSON to user.db, encrypted with mtcryKey when isEncry is set.
	/// InitUser decrypts with the same key, so the key and the flag must change together.
	/// </summary>
	public void SaveData() {
		if (_user == null) {
			return;
		}
		string path = Application.persistentDataPath + "/user.db";
		string userData = _user.SerializeToJson(UserDataSerializeType.Local).ToString();
		if (isEncry) {
			byte[] userdataBytes = MTXXTea.Encrypt(userData, mtcryKey);
			FileUtil.SafeWriteAllBytes(path, userdataBytes);
		} else {
			FileUtil.SafeWriteAllText(path, userData);
		}
	}
	
	private bool isEncry = true;
	private const string mtcryKey = "YOUR_SAVE_DATA_KEY";
	#endregion
	
	/// <summary>
	/// True only when MTCheat exists and reports authorisation.
	/// </summary>
	public bool IsCheat {
		get {
			return MTCheat.Instance != null && MTCheat.Instance.Authorized;
		}
	}

	/// <summary>
	/// Links the cheat tool to the tracking id, restores any locally stored authorisation and
	/// registers this object for OnAuthorChanged.
	/// </summary>
	void InitCheat() {
		if (MTCheat.Instance != null) 
		{
			MTCheat.Instance.UserId = Tracker.Instance.TrackId.id;
			MTCheat.Instance.TryLocalGetAuth();
			MTCheat.Instance.AddListener(this);
			Cheat.Current.UpdateActive();
		}
	}

	/// <summary>
	/// Any real change in authorisation, gained or lost, forces a quit through an alert; gaining it
	/// is also tracked.
	/// </summary>
	void MTCheatListener.OnAuthorChanged(bool beforeAuthorized, bool newAuthorized) {
		if (newAuthorized != beforeAuthorized) {
			if (newAuthorized) 
			{
				Tracker.Instance.TrackCheatOpen();
			}

			QuitGameWithAlert(PopupPanelType.Alert_CheatAuthChanged, "Cheat Changed!");
		}
	}

	public void GotoStore() {
		Application.OpenURL(string.Format ("market://details?id={0}", Application.identifier));
	}

	/// <summary>
	/// Confirming the alert calls GotoMapScene.
	/// </summary>
	public void ReloadingMapSceneWithAlert(PopupPanelType type, string info) {
		AlertInfo alertInfo = new AlertInfo();
		alertInfo.content = info;
		alertInfo.onEnsure = GotoMapScene;
		PopupPanelManager.Current.ShowAlert(type, alertInfo, AlertType.CloseOK);
	}

	public void QuitGameWithAlert(PopupPanelType type, string info) {
		AlertInfo alertInfo = new AlertInfo();
		alertInfo.content = info;
		// Every way of dismissing the alert quits, so play cannot continue.
		alertInfo.escapeEvent = alertInfo.onCancel = alertInfo.onClose = alertInfo.onEnsure = QuitGame;
		PopupPanelManager.Current.ShowAlert(type, alertInfo, AlertType.Close);
	}

    /// <summary>
    /// Raises Application_Will_Quit before Application.Quit so listeners can act first.
    /// </summary>
    public void QuitGame() {
        EventManager.ExecuteEvent("Application_Will_Quit");
        Application.Quit();
    }

    #region Local Group

    /// <summary>
    /// Returns the integer stored in group.db, or -1 when ReadAllText returns null.
    /// </summary>
    public int ReadLocalGroupId() {
        string json = FileUtil.ReadAllText(Application.persistentDataPath + "/group.db", null);

        if (json != null)
        {
            return Convert.ToInt32(json);
        }
        else
        {
            return -1;
        }
    }

    public bool WriteLocalGroupId(int newGroupId)
    {
        return FileUtil.WriteAllText(Application.persistentDataPath + "/group.db", newGroupId.ToString(), null);
    }

    #endregion

    #region Scene Management
    private SceneType _currSceneType = SceneType.LauncherScene;
	public SceneType CurrSceneType {
		get { return _currSceneType; }
	}

	/// <summary>
	/// Reading while the timer runs folds the elapsed time into the count and moves the start point
	/// to now, so the returned value is current.
	/// </summary>
	public long CurrSceneTimeCount {
		get {
			if (_currSceneTimeStart > 0) {
				SetSceneTimeStatus(1);
			}
			return _currSceneTimeCount;
		}
	}

	/// <summary>
	/// Returns the parked object reactivated and removes it from the cache, so each key can be
	/// claimed once; a missing key yields null.
	/// </summary>
	public GameObject GetCashObject(string key) {
		GameObject value;
		if (_cashObject.TryGetValue(key, out value)) {
			value.SetActive(true);
			_cashObject.Remove(key);
		}
		return value;
	}

	/// <summary>
	/// Refuses a duplicate key without touching the object. Otherwise it reparents the object under
	/// this one, keeping its world position, and hides it.
	/// </summary>
	public bool AddCashObject(string key, GameObject value) {
		if (_cashObject.ContainsKey(key)) {
			return false;
		}
		_cashObject.Add(key, value);
		value.transform.SetParent(transform, true);
		value.SetActive(false);
		return true;
	}

	/// <summary>
	/// A negative value resets the count to zero and starts timing now; 0 adds the elapsed time and
	/// stops; a positive value adds the elapsed time and restarts. E.g. reset at 100, pause at 130,
	/// resume at 200 and read at 210 gives 30, then 40.
	/// </summary>
	public void SetSceneTimeStatus(int value) {
		long nowTimeStamp = TimeUtil.GetUTCTimestamp(true);
		if (value < 0) {
			// Reset
			_currSceneTimeCount = 0;
			_currSceneTimeStart = nowTimeStamp;
		} else if (value == 0) {
			// Pause
			if (_currSceneTimeStart > 0) {
				_currSceneTimeCount += (nowTimeStamp - _currSceneTimeStart);
			}
			_currSceneTimeStart = 0;
		} else {
			// Continue
			if (_currSceneTimeStart > 0) {
				_currSceneTimeCount += (nowTimeStamp - _currSceneTimeStart);
			}
			_currSceneTimeStart = nowTimeStamp;
		}
	}

	#region NoticeBox

	/// <summary>
	/// Blocks notices while another box or the loading tips are visible. They are allowed in the
	/// launcher once launched with Launcher active, and on the map only when the environment is
	/// Normal and no blocking cutscene is queued; other scenes refuse.
	/// </summary>
	public bool CanShowNoticeBox()
	{
		if(UIBoxOverlay.HasBox())
			return false;
		
		if(LoadingTips.Instance != null && LoadingTips.Instance.gameObject.activeSelf)
			return false;

		if(CurrSceneType == SceneType.LauncherScene)
			return isLaunched && Launcher.active;
		else if(CurrSceneType == SceneType.MapScene)
			return HopEnvController.Current.Status == HopEnvStatus.Normal && 
				CutsceneManager.Current != null && 
				!CutsceneManager.Current.Has(CutsceneStartType.Block);

		return false;
	}

	/// <summary>
	/// Shows the alert at most once per run, and each way of dismissing it sends the player to the
	/// store.
	/// </summary>
	public bool ShowVersionLow()
	{
		if(_showVersionLowCount != 0 || !CanShowNoticeBox())
			return false;

		_showVersionLowCount++;
		AlertInfo alertInfo = new AlertInfo();
		alertInfo.content = LangConfig.Current.GetLangByKey("notice.sync.disable", null, null);
		alertInfo.escapeEvent = alertInfo.onCancel = alertInfo.onClose = alertInfo.onEnsure = GotoStore;
		PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserDataDisSyncable, alertInfo, AlertType.Close);
		return true;
	}

	public bool CanShowSyncChoose
	{
		get { return _canShowSyncChoose; }
	}


	public void ActiveShowSyncChoose()
	{
		_canShowSyncChoose = true;
	}

	/// <summary>
	/// Uses up the one-shot permission only when the box is actually shown.
	/// </summary>
	public bool ShowSyncChoose(MTJSONObject serverJS)
	{
		if(!_canShowSyncChoose || !CanShowNoticeBox())
			return false;

		_canShowSyncChoose = false;
		PopupPanelManager.Current.ShowUserSyncChooseBox(serverJS);
		return true;
	}

	#endregion

	/// <summary>
	/// Scene before the latest ChangeScene; LoadLevelBefore checks it to park map objects when
	/// leaving the map.
	/// </summary>
	public SceneType LastSceneType { get; private set; }

	public void GotoLevelEditorScene(int level = 0) {
		ExitScene();
		TutorManager.Instance.active = true;
		LevelEditor.LevelEditorController.editLevel = level;
		ChangeScene(SceneType.LevelEditorScene, true);
	}

	/// <summary>
	/// Stores the test config and seed for the level controller and turns off tutorials and
	/// gameplay tracking before entering the level.
	/// </summary>
	public void TestLevelSeed(int level, int seed, MTJSONObject levelData) {
		LevelEditor.LevelEditorController.testLevelConf = new LevelConfig(levelData.dict);
		LevelEditor.LevelEditorController.testLevelSeed = seed;
		TutorManager.Instance.active = false;
		GamePlayTracker.Instance.active = false;
		GotoLevelScene(level);
	}

	/// <summary>
	/// A banned player stays put and a ban event is tracked; an active test level config sends the
	/// player back to the level editor instead.
	/// </summary>
	public void GotoMapScene() {

		if(IsBan())
		{
			Tracker.Instance.Track("ban", new string[] { Application.systemLanguage.ToString(), _currCountryCode });
			return;
		}

		if (LevelEditor.LevelEditorController.testLevelConf != null)
		{
			GotoLevelEditorScene(0);
			return;
		}
		ExitScene();

		GameConfig.Instance.CheckUpdate();
		intoMapCount++;
		// From the launcher the map is built in place: the launcher scene is unloaded
		// asynchronously and its main camera hidden, with no loading screen. Other scenes take the
		// loading path, and the enterMap flag tells the two cases apart.
		if (isLauncherScene()) {
			_currSceneType = SceneType.MapScene;
			SoundManager.Instance.OnSceneSwitched(SceneType.MapScene);
			LoadLevelBefore();
			HopEnvController.Current.InitScene(true);
			Camera.main.gameObject.SetActive(false);
			StartCoroutine(OnUnloadSceneAsync(SceneManager.UnloadSceneAsync(SceneType.LauncherScene.ToString())));

			Tracker.Instance.Track("enterMap", new string[] { "0" });
		} else {
			ChangeScene(SceneType.MapScene, true);

			Tracker.Instance.Track("enterMap", new string[] { "1" });
		}
	}

	/// <summary>
	/// Waits for the unload to finish before releasing unused assets, so the launcher's assets are
	/// no longer referenced.
	/// </summary>
	IEnumerator OnUnloadSceneAsync(AsyncOperation async)
	{
		while(!async.isDone)
			yield return null;
		
		Resources.UnloadUnusedAssets();
	}

	public void GotoLauncherScene() {
		ExitScene();
		ChangeScene(SceneType.LauncherScene, false);
	}

	/// <summary>
	/// With no test config, the user's main or bonus level status is reused when its level matches;
	/// if no status is set, a new LevelStatus is created.
	/// </summary>
	public void GotoLevelScene(int level) {
		ExitScene();
		currLevel = level;

		if (LevelEditor.LevelEditorController.testLevelConf == null) {
			if (level == User.LevelStatus.Level) {
				_currLevelStatus = User.LevelStatus;
			}
			else if (level == BonusDataManager.Instance.BonusLevelStatus.Level)
			{
				_currLevelStatus = BonusDataManager.Instance.BonusLevelStatus;
			}
		}

		if (_currLevelStatus == null) {
			_currLevelStatus = new LevelStatus(User, level);
		}
		ChangeScene(SceneType.LevelScene, true);
	}

	public bool isLauncherScene() {
		return _currSceneType == SceneType.LauncherScene;
	}

	public bool isLevelScene() {
		return _currSceneType == SceneType.LevelScene;
	}

	public bool isMapScene() {
		return _currSceneType == SceneType.MapScene;
	}

	/// <summary>
	/// Is current map scene
	/// </summary>
	public bool IsActiveMapScene() {
		// False while a loading scene is in progress, even though ChangeScene has already set the
		// type to MapScene.
		return !_hasLoadingScene && _currSceneType == SceneType.MapScene;
	}

	public bool HasLoadingScene()
	{
		return _hasLoadingScene;
	}

	/// <summary>
	/// Leaving a level records whether it was passed. If it was, the status advances to the next
	/// level, or to GetBonusLevel for the bonus status, e.g. passing level 12 resets it to 13.
	/// Leaving the map reports the scene time.
	/// </summary>
	private void ExitScene() {
		if (isLevelScene()) {
			TutorManager.UnRegist("level");
			_currLevelStatus.IsLastPass = _currLevelStatus.IsPass;
			if (_currLevelStatus.IsPass) {
				int nextLevel = _currLevelStatus.Level + 1;
				if (_currLevelStatus == BonusDataManager.Instance.BonusLevelStatus)
					nextLevel = BonusDataManager.Instance.GetBonusLevel();
				_currLevelStatus.Reset(nextLevel);
			}
			currLevel = -1;
			_currLevelStatus = null;
		} else if (isMapScene()) {
			TutorManager.UnRegist("map");

			Tracker.Instance.TrackLevelMap(CurrSceneTimeCount);
		}
	}
	
	public void OnLoadingSceneFinish()
	{
		_hasLoadingScene = false;
	}

	/// <summary>
	/// The scene type switches at once. With loading, the scene load waits until LoadingTips has
	/// finished showing and goes through LoadingScene; otherwise the target scene loads directly.
	/// </summary>
	private void ChangeScene(SceneType type, bool loading) {
		LastSceneType = _currSceneType;
		_currSceneType = type;

		if (loading) {
			_hasLoadingScene = true;
			LoadingTips.Instance.Show(true, ChangeSceneLoadingShowFinished);
		} else {
			LoadLevelBefore();
			SceneManager.LoadScene(type.ToString());
		}
	}

	private void ChangeSceneLoadingShowFinished()
	{
		LoadLevelBefore();
		SceneManager.LoadScene("LoadingScene");
	}

	/// <summary>
	/// Runs just before a scene load. It parks map area objects when leaving the map, restarts the
	/// scene timer, saves, and resets the UI hierarchy and user info.
	/// </summary>
	private void LoadLevelBefore() {
		// 将地图物体隐藏。
		if (LastSceneType == SceneType.MapScene) {
			foreach (KeyValuePair<string, MapArea> item in MapManager.Current.mapArea) {
				item.Value.CashGameObject();
			}
		}

		SetSceneTimeStatus(-1);
		SaveData();
		UIManager.Instance.ResetUIHierarchy();

		UserInfo.Current.Reset();
	}
	#endregion

	#region AssetBundle Management
	/// <summary>
	/// Setting this re-evaluates whether missing-asset downloads should run.
	/// </summary>
	public bool CanDownloadAtCarrierData { 
		get {
			return _canDownloadAtCarrierData;
		}
		set {
			_canDownloadAtCarrierData = value;
			UpdateDownloadResourceStatus();
		}
	}

	public void MarkUpdateMapResouceAssetsDownloaderByCurrUser()
	{
		_currUserModelTaskChanged = true;
	}

	/// <summary>
	/// Marks each area's unlock path as highest priority, walking from the last area to the first.
	/// On low-memory devices it also lowercases the small necessary names in place, then
	/// prioritises and downloads each one.
	/// </summary>
	public void UpdateABResouceAssetsOrder()
	{
		AreaConfig areaConfig = AreaConfig.Current;
		for (int i = areaConfig.items.Count - 1; i >- 1; i--)
		{
			AssetBundleManager.Instance.SetMissingAssetsHighestPriority(false, areaConfig.items[i].UnlockResourcePath());
		}

		if (GameConfig.IsLowMemoryDevice())
		{
			for (int i = 0; i < GameConfig.AB_SMALL_NECESSARY_NAMES.Length; ++i)
			{
				GameConfig.AB_SMALL_NECESSARY_NAMES[i] = GameConfig.AB_SMALL_NECESSARY_NAMES[i].ToLower();
				AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, GameConfig.AB_SMALL_NECESSARY_NAMES[i]);
				AssetBundleManager.Instance.DownloadMissingAssets(true, GameConfig.AB_SMALL_NECESSARY_NAMES[i]);
			}
		}
	}

	/// <summary>
	/// Queues missing assets only for the areas whose IsActive returns true for this user.
	/// </summary>
	public void UpdateMapResouceAssetsDownloader(UserModel user)
	{
		AreaConfig areaConfig = AreaConfig.Current;
		foreach (var item in areaConfig.items)
		{
			if(item.IsActive(user))
			{
				string path = item.UnlockResourcePath();
				AssetBundleManager.Instance.DownloadMissingAssets(false, path);
			}
		}
	}

	/// <summary>
	/// Downloading runs on Wi-Fi, or on other connections only when CanDownloadAtCarrierData is
	/// true, and stops when there is no connectivity. It is started or stopped only when its state
	/// must change, and after launch the status event fires on each call.
	/// </summary>
	private void UpdateDownloadResourceStatus()
	{
		if(!_isLaunched)
			return;

		bool shouldStop = true;

		bool isDownloading = AssetBundleManager.Instance.isDownloadingMissingAssets;
		if(Singleton<NetworkStatus>.Instance.IsConnectivity)
		{
			NetworkStatusConnectType connectType = Singleton<NetworkStatus>.Instance.ConnectType;
			if(connectType == NetworkStatusConnectType.Wifi)
			{
				shouldStop = false;
				
				if (!isDownloading) {
					AssetBundleManager.Instance.StartDownloadMissingAssets(false);
				}
			} 
			else if (CanDownloadAtCarrierData)
			{
				shouldStop = false;

				if (!isDownloading) {
					AssetBundleManager.Instance.StartDownloadMissingAssets(false);
				}
			}
		}

		if (shouldStop && isDownloading) {
			AssetBundleManager.Instance.StopDownloadMissingAssets(false);
		}

		EventManager.ExecuteEvent(ResourceDownloadStatusChange);
	}
	#endregion

	#region 大厅画质选择

	/// <summary>
	/// Native resolution captured on the first ChangeResolution call; -1 until then.
	/// </summary>
	private int _defultResultionW = -1;
	private int _defultResultionH = -1;
	private bool _currIsDefultResultion = true;

	public int DefultResultionW
	{
		get { return _defultResultionW; }
	}

	public int DefultResultionH
	{
		get { return _defultResultionH; }
	}

	/// <summary>
	/// Toggles between the captured native resolution and a reduced one based on 1728x972, widened
	/// or heightened to match the screen's aspect ratio. E.g. a 2400x1080 screen is wider, so the
	/// width becomes floor(972*2.222)=2160, and since 2160/2400 is 0.9 the resolution 2160x972 is
	/// applied.
	/// </summary>
	public void ChangeResolution()
	{
		if(_defultResultionW == -1)
		{
			_defultResultionW = Screen.currentResolution.width;
			_defultResultionH = Screen.currentResolution.height;
		}
			

		if(_currIsDefultResultion)
		{
			
			int currWidth = Screen.currentResolution.width;
			int currHeight = Screen.currentResolution.height;

			float scaleX = 1728;
			float scaleY = 972;
			
			float defultScale = scaleX/scaleY;
			float currScale = ((float)currWidth/(float)currHeight);
			
			if(defultScale < currScale)
			{
				scaleX = Mathf.FloorToInt(scaleY * currScale);
			}
			else if(defultScale > currScale)
			{
				scaleY = Mathf.FloorToInt(scaleX / currScale);
			}

			float resoPer = scaleX/(float)currWidth;

			// Only downscales: if the adjusted width is not below the screen width, nothing is
			// applied and the flag stays true.
			if(resoPer < 1)
			{
				Screen.SetResolution((int)scaleX, (int)scaleY, true);
				_currIsDefultResultion = false;
			}
		}
		else
		{
			Screen.SetResolution(_defultResultionW, _defultResultionH, true);
			_currIsDefultResultion = true;
		}
	}
	#endregion
}
