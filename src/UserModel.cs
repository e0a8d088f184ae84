using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The constructor is private, so a model is only obtained through Create or GenerateVisit, and
/// both call Reset before the model is used.
/// </summary>
public class UserModel
{
    /// <summary>
    /// Both the fbId and devId setters raise this event, but only on the current user's model, so
    /// listeners see any change of either identifier.
    /// </summary>
    public static string UIDChangeEvent = "UserModelUIDChangeEvent";

    public static string DEVIDChangeEvent = "UserModelDEVIDChangeEvent";


    /// <summary>
    /// Target format version for stored JSON. UpdateJson applies one migration step per version
    /// below this value, and SerializeToJson stamps it into every output, so raising it requires
    /// adding the matching branch to the ref overload of UpdateJson.
    /// </summary>
    private static int dataVersion = 4;

    public int DataVersion
    {
        get { return dataVersion; }
    }

    /// <summary>
    /// Server-side knowledge of the first-connect gift. Unknow is the state after Reset and after
    /// the current user's fbId changes, and while it stays Unknow GouldReward1stGonnGift returns
    /// false.
    /// </summary>
    public enum Got1stConnGiftState
    {
        Unknow, Got, NotGot
    }

    /// <summary>
    /// SyncNum: 云存档版本号
    /// </summary>
    private int _syncNum = -1;
    /// <summary>
    /// SyncIsDirty: 上一次数据的最后更新，是否已经同步到云端
    /// </summary>
    private bool _syncIsDirty = false;
    /// <summary>
    /// ConfigVersion： 记录该设备第一次安装时，配置文件的版本
    /// </summary>
    private int _configVersion;
    /// <summary>
    /// InstallTime: 该设备首次安装时的Unix时间戳
    /// </summary>
    private int _installTime;


    /// <summary>
    /// Device identifier. For the current user Reset fills it from Tracker's TrackId, and for other
    /// models it stays empty unless JSON or the setter provides one.
    /// </summary>
    private string _devId = string.Empty;
    private string _fbId = string.Empty;
    private PlatformType _loginPlatform;
    private EnergyStatus energyStatus;
    private int _cash;
    private double _todayOnlineTime;
    private double _lastLoginTime;
    private bool _musicEnabled;
    private bool _soundEnabled;
    private int _tutorIndex;
    private double _lastDailyRewardTime;
    private int _currentVisitCount;

    private double _lastAutoShowFacebookConnnectBoxTime;
    private double _lastAutoShowSendFriendEnergyBoxTime;

    /// <summary>
    /// Prop counts keyed by system id strings of the form "Type-SubType" built by GetSystemId.
    /// Values may go negative through IncPropVariation, and readers clamp them with GetProp(...,
    /// true).
    /// </summary>
    private Dictionary<string, int> _props = new Dictionary<string, int>();

    private HashSet<int> _passedTutorIndexSet = new HashSet<int>();
    private HashSet<int> _completedTutorialIds = new HashSet<int>();
    private LevelStatus _levelStatus;
    private StarInfo _starInfo;
    private Dictionary<string, bool> _events = new Dictionary<string, bool>();
    private Dictionary<string, FriendModel> _friendModels = new Dictionary<string, FriendModel>();
    private Dictionary<string, FriendModel> _friendModelsFB = new Dictionary<string, FriendModel>();
    /// <summary>
    /// Snapshot array of _friendModels ordered by descending MaxLevel. It is only rebuilt by
    /// SortFriends, so any code that edits _friendModels must call SortFriends for this array and
    /// the change event to follow.
    /// </summary>
    private FriendModel[] _friendModelsSorted = new FriendModel[0];
    /// <summary>
    /// -1 means no baseline has been recorded yet. NewVisitCount replaces it with the current count
    /// on first read, so the first read reports zero new visits.
    /// </summary>
    private int _lastVisitCount = -1;
    private Dictionary<string, TaskInfo> _tasks = new Dictionary<string, TaskInfo>();
    private TaskLastAndNewState _taskLastAndNewState;
    private Dictionary<string, SkinStatus> _skins = new Dictionary<string, SkinStatus>();
    private Dictionary<string, SkinGroupStatus> _skinGroups = new Dictionary<string, SkinGroupStatus>();
    private Dictionary<string, string> _objNames = new Dictionary<string, string>();
    private List<PurchaseRecord> _purchaseRecords = new List<PurchaseRecord>();


    private string _fbName = string.Empty;

    private bool _currUser;

    private LevelLog _offlinelevelLog;

    /// <summary>
    /// Collects server entries this client does not recognise, as chosen by
    /// UpdateServerDirtyPayload. It is cleared on Reset and at the start of each server override,
    /// and only SerializeToJson with ServerFull sends it back.
    /// </summary>
    private QuabeRex.Utils.MTJSONObject _dirtyPayload = QuabeRex.Utils.MTJSONObject.CreateDict();

    private int _wishingTreeTapsCount;
    /// <summary>
    /// -1 means no baseline. HasNewVisitorWishingTree then reports false. Reset sets it to 0
    /// instead, and ClearWishingTreeData puts it back to -1.
    /// </summary>
    private int _lastWishingTreeTapsCount = -1;
    public HopDailyBonusModel dailybonus;
    private PlayerRateStatus rateStatus;
    private int _avatarId;
    private bool _newTaskAvailable;

    private Dictionary<string, CharacterInfoModel> _knownCharacters = new Dictionary<string, CharacterInfoModel>();

    public LoadingTipsSkinStatus loadingTipsStatus;

    // from facebook
    private string _getFriendListLastAccectTime = "-1";
    /// <summary>
    /// 2 * 24 * 3600 = 172800 seconds between forced full friend-list refreshes.
    /// </summary>
    private const int FORCE_RESET_FRIEND_LIST_GAP_TIME = 2 * 24 * 3600; // 2 day.
    /// <summary>
    /// Unix time at which the next full friend-list refresh is forced. -1 means no deadline has
    /// been set, and RefreshNextTimeResetGetFriendListTime starts one on its next call.
    /// </summary>
    private int _nextTimeResetGetFriendListTime = -1;

    private VideoAdsModel _videoAdsModel;

    private string _paidCurrency;
    private int _wishingTreeTrueTaps;


    private HashSet<int> _updateScorelevels = new HashSet<int>();
    private Dictionary<FriendActionType, List<MessageInfo>> _friendsActionInfo = new Dictionary<FriendActionType, List<MessageInfo>>();
    /// <summary>
    /// Cool-down in seconds, compared against UnityEngine.Time.time differences in ClickActionAble.
    /// The default 7200 is two hours of running time.
    /// </summary>
    public int clickActionLimitTime = 7200;
    /// <summary>
    /// Per-id Time.time of the last recorded click action. It is not serialized and Reset clears
    /// it, so cool-downs do not survive a restart.
    /// </summary>
    private Dictionary<string, float> _lastClickActionTime = new Dictionary<string, float>();


    /// <summary>
    /// Filled from outside this class. SerializeToJson counts the gift as received when this is Got
    /// or got1stConnGiftClient is set.
    /// </summary>
    public Got1stConnGiftState got1stConnGiftServer = Got1stConnGiftState.Unknow;
    public bool got1stConnGiftClient = false;

    /// <summary>
    /// Skin ids that a visited model wants to highlight. GenerateVisit and UpdateNoticeSkin fill
    /// it. It is neither serialized nor cleared by Reset.
    /// </summary>
    private HashSet<string> _noticeSkinIds = new HashSet<string>();

    // 云存档是肯定可以不过滤的，因为传到服务器的时候会过滤（遇到不认识的配置项直接session holder）.
    // 而本地存储也可以不过滤，因为，逻辑模块比较多，可能会依赖于过滤块的其他属性，但此块的属性，可能访问不到了。
    // 不过滤的话，每次get的时候判断下KEY是否存在，存在的话，构建一个对象，否则构建失败。即可。
    private UserModel(bool currUser)
    {
        // Only the flag is stored here. Collections start empty and components such as
        // _levelStatus stay null until Reset creates them, so Reset must run before any other
        // member is used.
        this._currUser = currUser;
    }

    /// <summary>
    /// Returns the live array field itself. Its contents only change when SortFriends replaces the
    /// array.
    /// </summary>
    public FriendModel[] sortedFriend { get { return _friendModelsSorted; } }

    // 头像
    public int avataId
    {
        set
        {
            this._avatarId = value;
        }
        get
        {
            return this._avatarId;
        }
    }

    public PlayerRateStatus RateStatus
    {
        get { return rateStatus; }
    }

    public bool CurrUser
    {
        get
        {
            return _currUser;
        }
    }

    public VideoAdsModel videoAdsModel
    {
        get
        {
            return _videoAdsModel;
        }
    }

    /// <summary>
    /// Starts true after Reset, and UpdateJson step 2 adds it as true when old data lacks the key.
    /// </summary>
    public bool adsPaid { get; set; }

    public void userPaid()
    {
        // Once true it stays true. Otherwise it becomes true only while the next level to play is
        // below the config's unlockLevel, e.g. CurrMaxLevel 4 and unlockLevel 10 give 5 < 10, so
        // true.
        adsPaid = adsPaid || CurrMaxLevel + 1 < VideoAdsConfig.Current.unlockLevel;
    }

    public bool adsPaid1 { get; set; }

    public void userPaid1()
    {
        // Same rule as userPaid but against unlockLevel1 and the separate adsPaid1 flag.
        adsPaid1 = adsPaid1 || CurrMaxLevel + 1 < VideoAdsConfig.Current.unlockLevel1;
    }

    public float paidCount { get; private set; }

    public void userPaid2(float count, string currency)
    {
        // The currency is overwritten on each call while counts accumulate regardless of currency,
        // so paidCount sums amounts from whatever currencies were passed.
        _paidCurrency = currency;
        paidCount += count;
    }

    public string paidString
    {
        // Joins the accumulated total and the last currency, e.g. paidCount 4.99 with currency
        // "USD" gives "4.99 USD".
        get { return paidCount + " " + _paidCurrency; }
    }

    public bool GouldReward1stGonnGift()
    {
        // True only when the client has not yet claimed the gift and the server explicitly
        // answered NotGot. Both Unknow and Got block it.
        return !got1stConnGiftClient && got1stConnGiftServer == Got1stConnGiftState.NotGot;
    }

    public static UserModel Create(bool currUser, QuabeRex.Utils.MTJSONObject curJson, UserDataDeserializeType type)
    {
        // Reset runs first so every component exists and holds defaults. DeserializeFromJson then
        // overwrites only the sections present in the JSON, and a null JSON leaves a fresh default
        // user.
        UserModel newUser = new UserModel(currUser);
        newUser.Reset();
        if (curJson != null)
        {
            newUser.DeserializeFromJson(curJson, type);
        }
        // Reset never touches _installTime, so a zero here means neither the JSON nor earlier code
        // set it. The current UTC Unix time is then recorded as the install time.
        if (newUser.InstallTime == 0)
        {
            newUser.InstallTime = (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        }

        return newUser;
    }

    /// <summary>
    /// Loads sections in a fixed order. Migration comes first, then dirty-payload filtering for
    /// server data, then each section. Sections missing from the JSON either keep the values Reset
    /// left or are reset explicitly. The block guarded by Local holds device-only fields, so a
    /// server override leaves them as they were.
    /// </summary>
    public void DeserializeFromJson(QuabeRex.Utils.MTJSONObject curJson, UserDataDeserializeType type)
    {
        if (curJson == null)
        {
            return;
        }

        // Migration must happen before any key is read, because older versions store props under
        // numeric keys and keep separate variation values that later steps fold in.
        UpdateJson(curJson, type);

        if (type == UserDataDeserializeType.ServerOverride)
        {
            // Runs after migration so that it only removes entries that remain unrecognised in the
            // upgraded layout. The removed entries are taken out of curJson, so the readers below
            // never see them.
            UpdateServerDirtyPayload(curJson);
        }

        // A missing syncNum yields -1, the same value Reset and ChangeUID use.
        SyncNum = curJson.GetInt("syncNum", -1);

        // Goes through the CashBase setter, which clamps negatives to 0 and notifies the UI
        // binding for the current user.
        CashBase = curJson.GetInt("cash", 0);

        // When the key is absent the energy state is not reset here and keeps what it held before,
        // which after Create is the Reset default.
        var energynJson = curJson.Get("energyStatus");
        if (energynJson != null)
        {
            energyStatus.DeserializeFromJson(energynJson);
        }

        // Props are rebuilt completely from JSON. When "props" is missing the user ends with no
        // props at all, not the initial ones Reset seeded.
        _props.Clear();
        QuabeRex.Utils.MTJSONObject propsJson = curJson.Get("props");
        if (propsJson != null && propsJson.count > 0)
        {
            foreach (var item in propsJson.dict)
            {
                if (!_props.ContainsKey(item.Key))
                {
                    _props.Add(item.Key, item.Value.i);
                }
                else
                {
                    _props[item.Key] = item.Value.i;
                }
            }
        }

        // Purchase records are replaced, not merged, so the stored list fully defines history
        // after loading.
        _purchaseRecords.Clear();
        QuabeRex.Utils.MTJSONObject purchaseRecordsJson = curJson.Get("purchaseRecords");
        if (purchaseRecordsJson != null && purchaseRecordsJson.count > 0)
        {
            foreach (var item in purchaseRecordsJson.list)
            {
                PurchaseRecord record = new PurchaseRecord();
                record.DeserializeFromJson(item);
                _purchaseRecords.Add(record);
            }
        }
        // Listeners are told about purchase changes only when server data replaces the current
        // user's records. Local loads stay silent.
        if (_currUser && type == UserDataDeserializeType.ServerOverride)
        {
            QuabeRex.EventManager.ExecuteEvent(PurchaseRecord.PurchaseRecordUpdateEvent);
        }

        QuabeRex.Utils.MTJSONObject skinsJson = curJson.Get("skins");
        // Existing SkinStatus objects are reused and updated in place, so references handed out
        // earlier by GetSkinStatus stay the ones held in _skins.
        HashSet<string> currSkins = new HashSet<string>();
        if (skinsJson != null && skinsJson.count > 0)
        {
            foreach (var item in skinsJson.dict)
            {
                string key = item.Key;
                SkinStatus skinStatus;
                if (!_skins.TryGetValue(key, out skinStatus))
                {
                    skinStatus = new SkinStatus(this, key);
                    _skins.Add(key, skinStatus);
                }
                currSkins.Add(key);
                skinStatus.DeserializeFromJson(item.Value, type);
            }
        }
        // Skins missing from this JSON are reset rather than removed, which keeps the dictionary
        // entries and object identities while clearing their state.
        foreach (var item in _skins)
        {
            if (!currSkins.Contains(item.Key))
            {
                item.Value.Reset();
            }
        }

        QuabeRex.Utils.MTJSONObject starInfoJson = curJson.Get("starInfo");
        if (starInfoJson != null)
        {
            _starInfo.DeserializeFromJson(starInfoJson);
        }
        else
        {
            // With no starInfo in the JSON, stars go back to StarInfo's own reset state. This path
            // does not re-apply CommonConfig.initStar the way Reset does.
            _starInfo.Reset();
        }

        QuabeRex.Utils.MTJSONObject levelStatusJson = curJson.Get("levelStatus");
        if (levelStatusJson != null)
        {
            _levelStatus.DeserializeFromJson(levelStatusJson, type);
        }
        else
        {
            // A missing levelStatus restarts level progress at level 1.
            _levelStatus.Reset(1);
        }

        if (_currUser)
        {
            // Bonus data lives in a singleton shared by the current user, so other models never
            // read it. A null JSON is passed through unchanged.
            BonusDataManager.Instance.DeserializeFromJson(curJson.Get("bonusData"), type);
        }

        WishingTreeTapsCount = curJson.GetInt("taps", 0);
        WishingTreeTrueTaps = curJson.GetInt("trueTaps", 0);

        // A server override discards every local TaskInfo and rebuilds one per configured task,
        // and clears TaskUpdateShow before any task data is read. Local loads keep and update
        // existing entries.
        if (type == UserDataDeserializeType.ServerOverride)
        {
            _tasks.Clear();
            foreach (KeyValuePair<string, TaskItem> pair in TaskConfig.Current.items)
            {
                TaskInfo task = new TaskInfo(this, pair.Key);
                _tasks.Add(pair.Key, task);
            }
            TaskUpdateShow.ClearData();
        }
        QuabeRex.Utils.MTJSONObject tasksUpdateJson = curJson.Get("tasksUpdate");
        if (tasksUpdateJson != null)
        {
            TaskUpdateShow.DeserializeFromJson(this, tasksUpdateJson);
        }

        Dictionary<string, TaskItem> configTasks = TaskConfig.Current.items;
        QuabeRex.Utils.MTJSONObject tasksJson = curJson.Get("tasks");
        // The whole merge, including the active-state pass, is skipped when "tasks" is absent or
        // empty.
        if (tasksJson != null && tasksJson.count > 0)
        {
            List<TaskInfo> newTask = new List<TaskInfo>();
            foreach (var item in tasksJson.dict)
            {
                string key = item.Key;
                // Known tasks are updated in place. This relies on _tasks holding an entry for
                // each configured id, which Reset and the server-override rebuild above both
                // ensure.
                if (_tasks.ContainsKey(key))
                {
                    _tasks[key].DeserializeFromJson(item.Value);
                    continue;
                }
                // Ids not in _tasks are deserialized into TaskInfo objects that are never added to
                // _tasks. They only reach TaskUpdateShow.MergeData below, and only for the current
                // user.
                TaskInfo taskInfo = new TaskInfo(this, key);
                taskInfo.DeserializeFromJson(item.Value);
                newTask.Add(taskInfo);
            }

            // Update Active State
            foreach (var item in configTasks.Keys)
            {
                // Indexes _tasks directly by each configured key, so it needs _tasks to contain
                // every TaskConfig entry. Otherwise the indexer throws KeyNotFoundException.
                _tasks[item].AmendmentActiveStatus(true);
            }

            if (_currUser)
            {
                TaskUpdateShow.MergeData(this, newTask);
                AchievementConfig.Current.TryGotAchievementIds();
            }
        }
        // Runs even when the key is missing, so TaskLastAndNewState receives null and must handle
        // it.
        taskLastAndNewState.DeserializeFromJson(curJson.Get("taskLastAndNewState"), type);

        // Both tutorial sets are replaced by the JSON contents. An absent key leaves them empty.
        _passedTutorIndexSet.Clear();
        QuabeRex.Utils.MTJSONObject passedTutorIndexJson = curJson.Get("passedTutorIndex");
        if (passedTutorIndexJson != null)
        {
            List<QuabeRex.Utils.MTJSONObject> indexes = passedTutorIndexJson.list;
            for (int i = 0; i < indexes.Count; i++)
            {
                int index = indexes[i].i;
                if (!_passedTutorIndexSet.Contains(index))
                {
                    _passedTutorIndexSet.Add(index);
                }
            }
        }

        _completedTutorialIds.Clear();
        var completedTutorialIdsJson = curJson.Get("completedTutorialIds");
        if (completedTutorialIdsJson != null)
        {
            foreach (var item in completedTutorialIdsJson.list)
            {
                _completedTutorialIds.Add(item.i);
            }
        }

        // Events are rebuilt from the JSON dictionary. Dictionary.Add would throw on a duplicate
        // key, which a JSON object's unique keys prevent.
        _events.Clear();
        QuabeRex.Utils.MTJSONObject eventsJson = curJson.Get("events");
        if (eventsJson != null && eventsJson.count > 0)
        {
            foreach (var item in eventsJson.dict)
            {
                _events.Add(item.Key, item.Value.b);
            }
        }

        // Because the dictionary is cleared first, the TryGetValue below always misses and every
        // group becomes a new SkinGroupStatus. Unlike skins, earlier group references are not
        // kept.
        _skinGroups.Clear();
        QuabeRex.Utils.MTJSONObject skinGroupsJson = curJson.Get("skinGroups");
        if (skinGroupsJson != null && skinGroupsJson.count > 0)
        {
            foreach (var item in skinGroupsJson.dict)
            {
                string key = item.Key;
                SkinGroupStatus skinGroupStatus;
                if (!_skinGroups.TryGetValue(key, out skinGroupStatus))
                {
                    skinGroupStatus = new SkinGroupStatus(this, key);
                    _skinGroups.Add(key, skinGroupStatus);
                }
                skinGroupStatus.DeserializeFromJson(item.Value);
            }
        }

        _objNames.Clear();
        QuabeRex.Utils.MTJSONObject objNamesJson = curJson.Get("objNames");
        if (objNamesJson != null && objNamesJson.count > 0)
        {
            foreach (var item in objNamesJson.dict)
            {
                _objNames.Add(item.Key, item.Value.s);
            }
        }

        if (CurrUser)
        {
            var purchasesJS = curJson.Get("PurchaseData");
            PurchaseDataManager.Current.DeserializeFromJson(purchasesJS);
        }

        // Device-local settings and social state. Each read defaults to the current value, so keys
        // absent from older saves leave what Reset set.
        if (type == UserDataDeserializeType.Local)
        {
            // Writes the field directly, which skips the fbId setter's side effects: gift-state
            // reset, fbName clearing, marking sync dirty, the sync chooser and the UID event.
            _fbId = curJson.GetString("fbId", fbId);
            // Uses the property, so for the current user loading a devId raises UIDChangeEvent and
            // DEVIDChangeEvent.
            devId = curJson.GetString("devId", devId);
            _syncIsDirty = curJson.GetBool("syncIsDirty", _syncIsDirty);
            // Keeps the larger of the stored value and the one Reset took from GameConfig, so it
            // never moves backwards. Stored 3 with current 5 gives 5, and stored 7 with current 5
            // gives 7.
            _configVersion = Math.Max(curJson.GetInt("configVersion", _configVersion), _configVersion);
            _installTime = curJson.GetInt("installTime", _installTime);
            TodayOnlineTime = Convert.ToDouble(curJson.GetString("todayOnlineTime", TodayOnlineTime.ToString()));
            LastLoginTime = Convert.ToDouble(curJson.GetString("lastLoginTime", LastLoginTime.ToString()));
            MusicEnabled = curJson.GetBool("musicEnabled", MusicEnabled);
            SoundEnabled = curJson.GetBool("soundEnabled", SoundEnabled);
            LoginPlatform = (PlatformType)curJson.GetInt("loginPlatform", (int)LoginPlatform);
            LastDailyRewardTime = Convert.ToDouble(curJson.GetString("lastDailyRewardTime", LastDailyRewardTime.ToString()));
            LastAutoShowFacebookConnnectBoxTime = Convert.ToDouble(curJson.GetString("lastAutoShowFacebookConnnectBoxTime", LastAutoShowFacebookConnnectBoxTime.ToString()));
            LastAutoShowSendFriendEnergyBoxTime = Convert.ToDouble(curJson.GetString("lastAutoShowSendFriendEnergyBoxTime", LastAutoShowSendFriendEnergyBoxTime.ToString()));
            TutorIndex = curJson.GetInt("tutorIndex", TutorIndex);
            NewTaskAvailable = curJson.GetBool("newTaskAvailable", NewTaskAvailable);
            _nextTimeResetGetFriendListTime = curJson.GetInt("nextTimeResetGetFriendListTime", _nextTimeResetGetFriendListTime);
            getFriendListLastAccectTime = curJson.GetString("getFriendListLastAccectTime", getFriendListLastAccectTime);

            currentVisitCount = curJson.GetInt("currentVisitCount", currentVisitCount);
            lastVisitCount = curJson.GetInt("lastVisitCount", lastVisitCount);

            // Passes the sub-object even when it is absent, so VideoAdsModel must accept null.
            _videoAdsModel.DeserializeFromJson(curJson.Get("videoAdsModel"));

            _lastWishingTreeTapsCount = curJson.GetInt("lastWishingTreeTapsCount", _lastWishingTreeTapsCount);

            paidCount = curJson.GetFloat("paidCount", paidCount);
            _paidCurrency = curJson.GetString("paidCurrency", _paidCurrency);
            adsPaid = curJson.GetBool("adsPaid", adsPaid);
            adsPaid1 = curJson.GetBool("adsPaid1", adsPaid1);

            // Clears the name first, so a save without fbName ends empty rather than keeping a
            // previous value.
            _fbName = string.Empty;
            _fbName = curJson.GetString("fbName", _fbName);

            _avatarId = curJson.GetInt("avatarId", _avatarId);
            // The current user always ends up with a non-zero avatar. A zero from the save is
            // replaced with MTRandom.GetRandomInt(1, 10).
            if (_currUser && _avatarId == 0)
            {
                _avatarId = QuabeRex.Actions.MTRandom.GetRandomInt(1, 10);
            }

            // The default is false, not the current value, so a save without the key clears the
            // client-side claim.
            got1stConnGiftClient = curJson.GetBool("got1stConnGiftClient", false);

            QuabeRex.Utils.MTJSONObject rateJson = curJson.Get("playerRate");
            if (rateJson != null)
            {
                rateStatus.DeserializeFromJson(rateJson);
            }

            // friends:
            QuabeRex.Utils.MTJSONObject friendsJson = curJson.Get("friendModels");
            // Friends are merged into the existing dictionary and nothing is removed here. Each
            // entry's JSON updates a reused or new FriendModel.
            if (friendsJson != null && friendsJson.count > 0)
            {
                foreach (var item in friendsJson.dict)
                {
                    string friendID = item.Key;
                    QuabeRex.Utils.MTJSONObject friendInfo = item.Value;
                    FriendModel friendModel = null;
                    if (_friendModels.ContainsKey(friendID))
                    {
                        friendModel = _friendModels[friendID];
                    }
                    else
                    {
                        friendModel = new FriendModel(this);
                        _friendModels.Add(friendID, friendModel);
                    }
                    friendModel.DeserializeFromJson(friendInfo);
                }
            }

            // Called even when no friends were read, so the sorted array and
            // FRIEND_LIST_CHANGE_EVENT always follow this load.
            SortFriends();

            // The stored log, when present, is handed to a new LevelLog through its
            // DeserializeToJson method. An absent key leaves OfflinelevelLog as it was, which
            // after Reset is null.
            var offlineLevelLogJson = curJson.Get("offlinelevelLog");
            if (offlineLevelLogJson != null)
            {
                _offlinelevelLog = new LevelLog();
                _offlinelevelLog.DeserializeToJson(offlineLevelLogJson);
            }

            var dailybonusjson = curJson.Get("dailyBonus");
            if (dailybonusjson != null)
            {
                dailybonus.DeserializeFromJson(dailybonusjson);
            }

            var loadingtipsstatusjson = curJson.Get("loadingTipsStatus");
            if (loadingtipsstatusjson != null)
            {
                loadingTipsStatus.DeserializeFromJson(loadingtipsstatusjson);
            }

            // Characters are merged by key. Existing CharacterInfoModel instances are updated in
            // place and entries missing from the JSON remain.
            var knownCharacterInfoJson = curJson.Get("characterInfos");
            if (knownCharacterInfoJson != null)
            {
                foreach (var characterKey in knownCharacterInfoJson.dict.Keys)
                {
                    CharacterInfoModel character;
                    if (!_knownCharacters.TryGetValue(characterKey, out character))
                    {
                        character = new CharacterInfoModel();
                        _knownCharacters.Add(characterKey, character);
                    }

                    character.DeserializeFromJson(knownCharacterInfoJson.dict[characterKey]);
                }
            }

            // Mail and diamond-shop gift data are singletons, so only the current user's save
            // feeds them.
            if (_currUser)
            {
                var mailJson = curJson.Get("mailData");
                if (mailJson != null)
                {
                    MailManager.current.DeserializeFromJson(mailJson);
                }

                var gashBoxJson = curJson.Get("DiamondShopGiftData");
                DiamondShopBox.DeserializeFromJson(gashBoxJson, type);
            }
        }

        // Runs after every load of the current user, local or server, whether or not anything
        // changed.
        if (_currUser)
        {
            QuabeRex.Singleton<GameManager>.Instance.MarkUpdateMapResouceAssetsDownloaderByCurrUser();
        }
    }

    /// <summary>
    /// Builds a fresh JSON dict. Props, cash, skins and similar sections are written for every
    /// type. ServerFull adds the dirty payload. Any other type adds device-local fields, friends,
    /// mail and timers instead. A Local save is what DeserializeFromJson with Local reads back.
    /// </summary>
    public QuabeRex.Utils.MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        QuabeRex.Utils.MTJSONObject curJson = QuabeRex.Utils.MTJSONObject.CreateDict();


        curJson.Set("devId", _devId);
        curJson.Set("fbId", _fbId);
        curJson.Set("configVersion", _configVersion);
        curJson.Set("dataVersion", dataVersion);


        QuabeRex.Utils.MTJSONObject skinsJson = QuabeRex.Utils.MTJSONObject.CreateDict();
        foreach (var item in _skins)
        {
            skinsJson.Set(item.Key, item.Value.SerializeToJson(type));
        }
        curJson.Set("skins", skinsJson);

        curJson.Set("starInfo", _starInfo.SerializeToJson(type));
        curJson.Set("levelStatus", _levelStatus.SerializeToJson(type));
        curJson.Set("bonusData", BonusDataManager.Instance.SerializeToJson(type));

        curJson.Set("energyStatus", energyStatus.SerializeToJson());
        // Written through Cash, which equals CashBase and is already clamped to 0 or more.
        curJson.Set("cash", Cash);
        QuabeRex.Utils.MTJSONObject propsJson = QuabeRex.Utils.MTJSONObject.CreateDict();
        foreach (var item in _props)
        {
            // Values go through GetProp with correct = true, so negative counts are saved as 0.
            propsJson.Set(item.Key.ToString(), GetProp(item.Key, true));
        }
        curJson.Set("props", propsJson);

        /// purchases
        QuabeRex.Utils.MTJSONObject purchaseRecordsJson = QuabeRex.Utils.MTJSONObject.CreateList();
        foreach (var item in _purchaseRecords)
        {
            purchaseRecordsJson.Add(item.SerializeToJson());
        }
        curJson.Set("purchaseRecords", purchaseRecordsJson);

        // Taps are written only for Local saves, while DeserializeFromJson reads "taps" for every
        // type.
        if (type == UserDataSerializeType.Local)
        {
            curJson.Set("taps", WishingTreeTapsCount);
        }

        // The same boolean is written under different keys. Local uses "got1stConnGiftClient",
        // which DeserializeFromJson reads back. Server saves use "got1stFbConnGift". Either a
        // client claim or a server Got yields true.
        if (type == UserDataSerializeType.Local)
        {
            curJson.Set("got1stConnGiftClient", got1stConnGiftClient || got1stConnGiftServer == Got1stConnGiftState.Got);
        }
        else
        {
            curJson.Set("got1stFbConnGift", got1stConnGiftClient || got1stConnGiftServer == Got1stConnGiftState.Got);
        }

        QuabeRex.Utils.MTJSONObject passTutorIndexJson = QuabeRex.Utils.MTJSONObject.CreateList();
        foreach (var item in _passedTutorIndexSet)
        {
            passTutorIndexJson.Add(item);
        }
        curJson.Set("passedTutorIndex", passTutorIndexJson);

        var completedTutorialIdsJson = QuabeRex.Utils.MTJSONObject.CreateList();
        foreach (var item in _completedTutorialIds)
        {
            completedTutorialIdsJson.Add(item);
        }
        curJson.Set("completedTutorialIds", completedTutorialIdsJson);

        QuabeRex.Utils.MTJSONObject eventsJson = QuabeRex.Utils.MTJSONObject.CreateDict();
        foreach (var item in _events)
        {
            eventsJson.Set(item.Key, item.Value);
        }
        curJson.Set("events", eventsJson);

        QuabeRex.Utils.MTJSONObject tasksJson = QuabeRex.Utils.MTJSONObject.CreateDict();
        foreach (var item in _tasks)
        {
            if (item.Value.Status == TaskStatus.Unfit) // 没有激活的任务Task不用存储
                continue;
            tasksJson.Set(item.Key.ToString(), item.Value.SerializeToJson());
        }
        curJson.Set("tasks", tasksJson);

        QuabeRex.Utils.MTJSONObject tasksUpdateJson = TaskUpdateShow.SerializeToJson();
        curJson.Set("tasksUpdate", tasksUpdateJson);

        QuabeRex.Utils.MTJSONObject skinGroupsJson = QuabeRex.Utils.MTJSONObject.CreateDict();
        foreach (var item in _skinGroups)
        {
            skinGroupsJson.Set(item.Key, item.Value.SerializeToJson());
        }
        curJson.Set("skinGroups", skinGroupsJson);

        QuabeRex.Utils.MTJSONObject objNamesJson = QuabeRex.Utils.MTJSONObject.CreateDict();
        foreach (var item in _objNames)
        {
            objNamesJson.Set(item.Key, item.Value);
        }
        curJson.Set("objNames", objNamesJson);

        curJson.Set("adsPaid", adsPaid);
        curJson.Set("adsPaid1", adsPaid1);

        curJson.Set("avatarId", _avatarId);

        if (CurrUser)
        {
            var purchasesJS = PurchaseDataManager.Current.SerializeToJson();
            curJson.Set("PurchaseData", purchasesJS);
        }

        // Only ServerFull echoes back the entries that UpdateServerDirtyPayload held aside, so the
        // server keeps data this client did not understand.
        if (type == UserDataSerializeType.ServerFull)
        {
            curJson.Set("dirtyPayload", _dirtyPayload);
        }
        else
        {
            // Every type other than ServerFull, including Local, takes this branch and writes the
            // sync counters, timers, friends and singleton-backed data.
            curJson.Set("syncNum", _syncNum);
            curJson.Set("syncIsDirty", _syncIsDirty);
            curJson.Set("installTime", _installTime);

            curJson.Set("loginPlatform", (int)_loginPlatform);
            curJson.Set("todayOnlineTime", _todayOnlineTime.ToString());
            curJson.Set("lastLoginTime", _lastLoginTime.ToString());
            curJson.Set("musicEnabled", _musicEnabled);
            curJson.Set("soundEnabled", _soundEnabled);
            curJson.Set("tutorIndex", _tutorIndex);
            curJson.Set("lastDailyRewardTime", _lastDailyRewardTime.ToString());
            curJson.Set("lastAutoShowFacebookConnnectBoxTime", _lastAutoShowFacebookConnnectBoxTime.ToString());
            curJson.Set("lastAutoShowSendFriendEnergyBoxTime", _lastAutoShowSendFriendEnergyBoxTime.ToString());

            curJson.Set("dailyBonus", dailybonus.SerializeToJson());

            curJson.Set("newTaskAvailable", _newTaskAvailable);

            curJson.Set("getFriendListLastAccectTime", _getFriendListLastAccectTime);
            curJson.Set("nextTimeResetGetFriendListTime", _nextTimeResetGetFriendListTime);

            curJson.Set("currentVisitCount", _currentVisitCount);
            curJson.Set("lastVisitCount", _lastVisitCount);

            curJson.Set("loadingTipsStatus", loadingTipsStatus.SerializeToJson());
            curJson.Set("fbName", _fbName);

            curJson.Set("lastWishingTreeTapsCount", _lastWishingTreeTapsCount);

            curJson.Set("paidCount", paidCount);
            curJson.Set("paidCurrency", _paidCurrency);

            curJson.Set("playerRate", rateStatus.SerializeToJson());

            QuabeRex.Utils.MTJSONObject friendsJson = QuabeRex.Utils.MTJSONObject.CreateDict();
            foreach (var item in _friendModels)
            {
                friendsJson.Set(item.Key, item.Value.SerializeToJson());
            }
            curJson.Set("friendModels", friendsJson);

            if (_offlinelevelLog != null)
            {
                curJson.Set("offlinelevelLog", _offlinelevelLog.SerializeToJson());
            }

            QuabeRex.Utils.MTJSONObject knownCharacterInfoJson = QuabeRex.Utils.MTJSONObject.CreateDict();
            foreach (var item in _knownCharacters)
            {
                knownCharacterInfoJson.Set(item.Key, item.Value.SerializeToJson());
            }
            curJson.Set("characterInfos", knownCharacterInfoJson);

            var mailJson = MailManager.current.SerializeToJson();
            curJson.Set("mailData", mailJson);

            curJson.Set("taskLastAndNewState", taskLastAndNewState.SerializeToJson());

            curJson.Set("videoAdsModel", _videoAdsModel.SerializeToJson());

            var gachaBoxJson = DiamondShopBox.SerializeToJson(type);
            curJson.Set("DiamondShopGiftData", gachaBoxJson);
        }

        return curJson;
    }

    /// <summary>
    /// Splits unrecognised server entries off before the real load. Prop keys that parse as
    /// integers, meaning the old numeric key format, and task ids missing from TaskConfig are moved
    /// into _dirtyPayload and deleted from serverJS. The current user is then marked for sync so
    /// the payload gets sent back.
    /// </summary>
    private void UpdateServerDirtyPayload(QuabeRex.Utils.MTJSONObject serverJS)
    {
        // Each server override starts a new payload, so entries from an earlier override are
        // dropped.
        _dirtyPayload.dict.Clear();

        QuabeRex.Utils.MTJSONObject subJS;
        HashSet<string> toRemoveKeys = new HashSet<string>();

        //
        subJS = serverJS.Get("props");
        if (subJS != null)
        {
            // 修正数据污染. 当前第一版本(dataVersion=0)，没有Variation的概念。但是服务器值可能包含（刚好玩家手机里有key相同的东西）
            // 那么为了不受服务器污染，服务器下发版本很低的东西，如果发现服务器包含Variation数据（使用增量/增廉，判断事实），把该数据存入dirty。
            int tempInt;
            foreach (var item in subJS.dict)
            {
                // Example: after migration a key such as "Prop-Spoon" fails int.TryParse and
                // stays, while a leftover numeric key such as "30001" parses and is moved out.
                if (int.TryParse(item.Key, out tempInt))
                {
                    toRemoveKeys.Add(item.Key);
                }
            }
            if (toRemoveKeys.Count > 0)
            {
                _dirtyPayload.Add("props", QuabeRex.Utils.MTJSONObject.CreateDict());
                foreach (var key in toRemoveKeys)
                {
                    _dirtyPayload["props"].Add(key, subJS[key]);
                    // Keys are first collected in toRemoveKeys and deleted afterwards, because
                    // removing from subJS.dict while enumerating it would invalidate the
                    // enumeration.
                    subJS.Remove(key);
                }
                toRemoveKeys.Clear();
            }
        }

        //
        subJS = serverJS.Get("tasks");
        if (subJS != null)
        {
            foreach (var item in subJS.dict)
            {
                // Tasks whose ids the current TaskConfig does not know are held aside in the same
                // way, so the task loader never creates entries for them.
                if (TaskConfig.Current.GetItem(item.Key) == null)
                {
                    toRemoveKeys.Add(item.Key);
                }
            }
            if (toRemoveKeys.Count > 0)
            {
                _dirtyPayload.Add("tasks", QuabeRex.Utils.MTJSONObject.CreateDict());
                foreach (var key in toRemoveKeys)
                {
                    _dirtyPayload["tasks"].Add(key, subJS[key]);
                    subJS.Remove(key);
                }
                toRemoveKeys.Clear();
            }
        }

        // Flags the current user's data as needing upload so the dirty payload and the cleaned
        // state reach the server.
        if (_currUser)
        {
            QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
        }
    }

    /// <summary>
    /// Returns the model to a new-player state. Sub-objects are created on first use and reset
    /// afterwards, so references other code holds stay valid. It leaves _installTime, paidCount,
    /// _paidCurrency, got1stConnGiftClient and _nextTimeResetGetFriendListTime unchanged. For the
    /// current user it also resets shared managers, and in every case it finishes with
    /// USER_MODEL_RESET_EVENT.
    /// </summary>
    public void Reset()
    {
        _syncNum = -1;
        _dirtyPayload.dict.Clear();

        _syncIsDirty = false;
        // Starts from the running config's version. A Local load later keeps whichever is larger.
        _configVersion = QuabeRex.Singleton<GameConfig>.Instance.confVersion;
        _passedTutorIndexSet.Clear();
        _completedTutorialIds.Clear();
        _friendsActionInfo.Clear();
        _lastClickActionTime.Clear();
        _updateScorelevels.Clear();

        // Depends on _currUser, which is why the flag is set in the constructor before Reset runs.
        _devId = _currUser ? Tracker.Instance.TrackId.id : string.Empty;
        _fbId = string.Empty;
        _loginPlatform = PlatformType.None;

        if (_levelStatus == null)
        {
            this._levelStatus = new LevelStatus(this, 1);
        }
        else
        {
            _levelStatus.Reset(1);
        }
        if (energyStatus == null)
        {
            this.energyStatus = new EnergyStatus(this);
        }
        else
        {
            energyStatus.Reset();
        }
        if (dailybonus == null)
        {
            dailybonus = new HopDailyBonusModel();
        }
        else
        {
            dailybonus.Reset();
        }
        if (loadingTipsStatus == null)
        {
            loadingTipsStatus = new LoadingTipsSkinStatus();
        }
        else
        {
            loadingTipsStatus.Reset();
        }
        if (rateStatus == null)
        {
            rateStatus = new PlayerRateStatus();
        }
        else
        {
            rateStatus.Reset();
        }
        if (_videoAdsModel == null)
        {
            _videoAdsModel = new VideoAdsModel(this);
        }
        // Called even on a just-created VideoAdsModel, so its defaults always come from its own
        // Reset.
        _videoAdsModel.Reset();
        // Only created here. Its Reset is called further down and only for the current user, so
        // other models keep a freshly constructed state.
        if (_taskLastAndNewState == null)
        {
            _taskLastAndNewState = new TaskLastAndNewState(this);
        }
        _friendModels.Clear();
        _friendModelsSorted = new FriendModel[0];
        _currentVisitCount = 0;
        _lastVisitCount = -1;

        // Rebuilds one TaskInfo per configured task and then marks all of them active. This keeps
        // the rule that _tasks covers TaskConfig, which DeserializeFromJson relies on.
        _tasks.Clear();
        foreach (KeyValuePair<string, TaskItem> pair in TaskConfig.Current.items)
        {
            TaskInfo task = new TaskInfo(this, pair.Key);
            _tasks.Add(pair.Key, task);
        }

        foreach (var item in _tasks)
        {
            item.Value.AmendmentActiveStatus(true);
        }

        _skins.Clear();
        _skinGroups.Clear();
        _objNames.Clear();
        _events.Clear();
        _knownCharacters.Clear();


        _fbName = string.Empty;
        _avatarId = 0;

        if (_starInfo == null)
        {
            this._starInfo = new StarInfo(this);
        }
        else
        {
            _starInfo.Reset();
        }
        // Initial stars and cash come from CommonConfig. CashBase also notifies the UI binding for
        // the current user.
        _starInfo.Base = CommonConfig.initStar;
        CashBase = CommonConfig.initCash;
        TodayOnlineTime = 0;
        LastLoginTime = 0;
        MusicEnabled = true;
        SoundEnabled = true;
        TutorIndex = 1;
        LastDailyRewardTime = 0;
        LastAutoShowFacebookConnnectBoxTime = 0;
        LastAutoShowSendFriendEnergyBoxTime = 0;
        NewTaskAvailable = false;

        getFriendListLastAccectTime = "-1";

        WishingTreeTapsCount = 0;
        // Sets the baseline to 0, unlike the -1 field default, so after Reset any positive tap
        // count makes HasNewVisitorWishingTree true.
        _lastWishingTreeTapsCount = 0;

        got1stConnGiftServer = Got1stConnGiftState.Unknow;

        // New players start with both ad flags set. userPaid and userPaid1 can only keep them
        // true.
        adsPaid = true;
        adsPaid1 = true;

        // 服务器掉线到时候，不想重置，所以组件很可能，Reset导至为空。
        _props.Clear();

        // The prop dictionary is reseeded with three starting props and the Spoon prop from
        // config. SetPropBase also fires prop-change notifications for the current user.
        SetPropBase(SysteItemType.StartProp, StartPropType.Stripe, CommonConfig.InitStartStripNum);
        SetPropBase(SysteItemType.StartProp, StartPropType.Square, CommonConfig.InitStartSquareNum);
        SetPropBase(SysteItemType.StartProp, StartPropType.ColorBomb, CommonConfig.InitStartColorNum);
        SetPropBase(SysteItemType.Prop, PropsType.Spoon, CommonConfig.Instance.GetPropInitNum(PropsType.Spoon));

        _purchaseRecords.Clear();

        OfflinelevelLog = null;


        // Shared singletons hold state for the current user only, so they are reset only when this
        // model is that user.
        if (_currUser)
        {
            QuabeRex.Singleton<GameManager>.Instance.currLevel = -1;
            BonusDataManager.Instance.Reset(this);
            TaskUpdateShow.ClearData();
            MailManager.current.Clear();
            taskLastAndNewState.Reset();
            PurchaseDataManager.Current.Reset();
            DiamondShopBox.Reset();

        }

        // Raised for every model, including visit models built by GenerateVisit, with the model as
        // argument.
        QuabeRex.EventManager.ExecuteEvent<UserModel>(USER_MODEL_RESET_EVENT, this);
    }

    /// <summary>
    /// Builds a JSON list of friend uids, the keys of _friendModels. No other friend data is
    /// included.
    /// </summary>
    public QuabeRex.Utils.MTJSONObject GetFriendModelsJson()
    {
        QuabeRex.Utils.MTJSONObject friendModelsJson = QuabeRex.Utils.MTJSONObject.CreateList();
        foreach (var item in _friendModels)
        {
            friendModelsJson.Add(item.Key);
        }

        return friendModelsJson;
    }

    /// <summary>
    /// Reads dataVersion, defaulting to 0 when absent, and applies each missing step in turn. For
    /// example a version-1 save runs steps 1, 2 and 3 and ends at 4. Data already at or above the
    /// current version is not changed apart from the version key.
    /// </summary>
    public static void UpdateJson(QuabeRex.Utils.MTJSONObject curJson, UserDataDeserializeType type)
    {
        if (curJson == null)
        {
            return;
        }

        int verion = curJson.GetInt("dataVersion", 0);

        while (verion < dataVersion)
        {
            UpdateJson(ref curJson, verion);
            verion++;
        }

        // After the loop verion is at least dataVersion, so the JSON records the version it now
        // matches.
        curJson.Add("dataVersion", verion);
    }

    /// <summary>
    /// 兼容历史版本，更新每个dataVersion版本的存储格式。streing palyerprefs.
    /// </summary>
    /// <param name="curJson"></param>
    /// <param name="dataVersion"></param>
    public static void UpdateJson(ref QuabeRex.Utils.MTJSONObject curJson, int dataVersion)
    {
        // Inside this overload the parameter dataVersion hides the static field of the same name,
        // so every comparison below is against the step being applied, not the current format
        // version.
        QuabeRex.Utils.MTJSONObject subJS;
        // Step 0 adds starSpent, renames numeric prop keys to the "Type-SubType" form and adds
        // unlockedSkins to skins that own something.
        if (dataVersion == 0)
        {
            // starInfo.Base = level - variation - own

            int level = 0;

            subJS = curJson.Get("levelStatus");
            if (subJS != null)
            {
                level = subJS.GetInt("level", level);
            }

            subJS = curJson.Get("starInfo");
            if (subJS != null)
            {
                int _base = subJS.GetInt("base", 0);
                int variation = subJS.GetInt("variation", 0);

                // Example: level 20, base 5 and variation 3 store starSpent 20 - 5 - 3 = 12.
                subJS.Add("starSpent", level - _base - variation);
                // 只有星级上存在问题（要么于关卡不同步可能关卡扩充已经与現版本不符）关卡存储不存在问题，故不修改。
            }

            // pros

            subJS = curJson.Get("props");
            if (subJS != null)
            {
                HashSet<string> removeKeys = new HashSet<string>();

                foreach (var item in subJS.dict)
                {
                    removeKeys.Add(item.Key);
                }

                foreach (var removeKey in removeKeys)
                {
                    // Numeric keys are split arithmetically. For example "20003" gives 20003 /
                    // 10000 = 2 as the type and 20003 % 10000 = 3 as the subtype. The boxed int
                    // subtype makes GetSystemId look up the PropsType or StartPropType name when
                    // the type is one of those.
                    var iRemoveKey = int.Parse(removeKey);
                    SysteItemType sysType = (SysteItemType)(iRemoveKey / 10000);
                    int subType = iRemoveKey % 10000;
                    // 清除一个key值，当然也可以直接增加一个key值，但是象问题1这类大方向的东西没有什么作用，而且如果针对性修复key问题的话。看来有点弄巧成拙的意味/
                    subJS.ChangeKeyName(removeKey, GetSystemId(sysType, subType));
                }
            }
            // propsVariation
            subJS = curJson.Get("propsVariation");
            if (subJS != null)
            {
                HashSet<string> removeKeys = new HashSet<string>();

                foreach (var item in subJS.dict)
                {
                    removeKeys.Add(item.Key);
                }

                foreach (var removeKey in removeKeys)
                {
                    var iRemoveKey = int.Parse(removeKey);
                    SysteItemType sysType = (SysteItemType)(iRemoveKey / 10000);
                    int subType = iRemoveKey % 10000;
                    // 清除一个key值，当然也可以直接增加一个key值，但是象问题1这类大方向的东西没有什么作用，而且如果针对性修复key问题的话。看来有点弄巧成拙的意味/
                    subJS.ChangeKeyName(removeKey, GetSystemId(sysType, subType));
                }
            }

            subJS = curJson.Get("offlinelevelLog");
            if (subJS != null)
            {
                // Indexes usedProps without a null check, so this branch expects any stored
                // offline log to contain that key.
                subJS = subJS["usedProps"];

                HashSet<string> removeKeys = new HashSet<string>();
                foreach (var item in subJS.dict)
                {
                    removeKeys.Add(item.Key);
                }

                foreach (var removeKey in removeKeys)
                {
                    var iRemoveKey = int.Parse(removeKey);
                    SysteItemType sysType = (SysteItemType)(iRemoveKey / 10000);
                    int subType = iRemoveKey % 10000;
                    // 清除一个key值，当然也可以直接增加一个key值，但是象问题1这类大方向的东西没有什么作用，而且如果针对性修复key问题的话。看来有点弄巧成拙的意味/
                    subJS.ChangeKeyName(removeKey, GetSystemId(sysType, subType));
                }
            }

            // 修复皮肤逻辑
            subJS = curJson.Get("skins");
            if (subJS != null)
            {
                // 防止多出来的奖励皮肤
                foreach (var item in subJS.dict)
                {
                    // Every skin entry with at least one owned skin gets an unlockedSkins list of
                    // indexes 0, 1 and 2, added next to its existing data.
                    if (item.Value["ownSkins"] != null && item.Value["ownSkins"].count > 0)
                    {
                        // 这个片段的逻辑写的比较硬编码，背离了Skin的组束逻辑。但无关痛痒，不过滤的话反而有可能出问题。
                        // 因为，本地并不严重独立问题，所以没必要Create动态一个ID，另外发现这也并不是一个严重的BUG（影响面、触发人群/不会多次、应用退入多次）
                        // 假设有影响的话，看视图绘制，会显示出皮肤配列，并且使用有效皮肤进行展示。
                        QuabeRex.Utils.MTJSONObject skin1_confs = QuabeRex.Utils.MTJSONObject.CreateList();
                        for (int i = 0; i < 3; i++)
                        {
                            skin1_confs.Add(i);
                        }
                        item.Value.Add("unlockedSkins", skin1_confs);
                    }
                }
            }
        }
        else if (dataVersion == 1)
        {
            // everthing is Variation( :) )

            // starInfo
            subJS = curJson.Get("starInfo");
            // Step 1 folds each separately stored variation into its base value. For stars, base 5
            // with variation 3 becomes base 8.
            if (subJS != null)
            {
                int _base = subJS.GetInt("base", 0);
                int variation = subJS.GetInt("variation", 0);

                subJS.Set("base", _base + variation);
            }
            // playCountVariation
            subJS = curJson.Get("levelStatus");
            if (subJS != null)
            {
                int playCount = subJS.GetInt("playCount", 0);
                int playCountVariation = curJson.GetInt("playCountVariation", 0);

                // The variation is read from the top level of the save, not from levelStatus, and
                // added into levelStatus.playCount.
                subJS.Set("playCount", playCount + playCountVariation);
            }
            // cashVariation

            subJS = curJson.Get("cashVariation");
            if (subJS != null)
            {
                int cash = curJson.GetInt("cash", 0);
                // cashVariation is a plain number, read through its i field and added to cash.
                curJson.Set("cash", cash + subJS.i);
            }

            // propsVariation.
            subJS = curJson.Get("propsVariation");
            if (subJS != null)
            {
                QuabeRex.Utils.MTJSONObject propsJson = curJson.Get("props");
                foreach (var item in subJS.dict)
                {
                    // Each variation is added to the matching props entry, and a missing entry
                    // counts as 0.
                    propsJson.Set(item.Key, propsJson.GetInt(item.Key, 0) + item.Value.i);
                }
            }

            // 通过检查，发现新版本从来不会错误的将variation值存储入props中，但是早期的（变量率不同步问题，通过remove key解决）.
            // 但是！truncated key 引起了新问题，如果服务器下发的是乱天写内容，且使用相同的key值呢？
            // 好在我们配置的是具有侷限性的，限定于 prop的最大值为3回。故增廉，解决。

            subJS = curJson.Get("props");
            int propsValue;
            if (subJS != null)
            {
                HashSet<string> removeKeys = new HashSet<string>();
                foreach (var item in subJS.dict)
                {
                    if (int.TryParse(item.Key, out propsValue))
                    {
                        removeKeys.Add(item.Key);
                    }
                }

                // After folding, any key that still parses as an integer is deleted. Step 0 has
                // already renamed numeric keys, so only entries with leftover numeric keys are
                // affected.
                foreach (var removeKey in removeKeys)
                {
                    subJS.Remove(removeKey);
                }
            }
        }
        else if (dataVersion == 2)
        {
            // 修复服务器道具下发逻辑错误的问题（当时服务器是客户端时间状态干预生命恢复的.
            long curTime = QuabeRex.Utils.TimeUtil.GetLocalTimeZoneSeconds();
            // Step 2 stores energy timestamps relative to the current local-time-zone seconds. A
            // missing timestamp defaults to now and so becomes 0.
            subJS = curJson.Get("energyStatus");
            if (subJS != null)
            {
                long healthTime = subJS.GetLong("lastEnergyTime", curTime);

                long infiniteHealthTime = subJS.GetLong("lastUnLimitEnergyTime", curTime);

                // Example: lastEnergyTime 1000100 with curTime 1000000 is stored as 100.
                subJS.Set("lastEnergyTime", healthTime - curTime);
                subJS.Set("lastUnLimitEnergyTime", infiniteHealthTime - curTime);
            }

            // 这个可能有点洗数据（因为操作，别人未完成拉数据操作所致）
            var adsPaid = curJson.Get("adsPaid");
            // Saves from before this key existed are treated as adsPaid true, matching the Reset
            // default.
            if (adsPaid == null)
            {
                curJson.Set("adsPaid", true);
            }
        }
        else if (dataVersion == 3)
        {
            // Step 3 only touches the task-update section and hands the work to TaskUpdateShow
            // with the step number 3.
            TaskUpdateShow.UpdateJson(ref curJson, dataVersion);
        }
    }

    public int ConfigVersion
    {
        get
        {
            return _configVersion;
        }
    }

    /// <summary>
    /// Holds -1 after Reset and ChangeUID and whenever JSON has no syncNum.
    /// </summary>
    public int SyncNum
    {
        get
        {
            return _syncNum;
        }
        set
        {
            _syncNum = value;

        }
    }

    public bool SyncIsDirty
    {
        get
        {
            return _syncIsDirty;
        }
        set
        {
            _syncIsDirty = value;
        }
    }

    public int InstallTime
    {
        get
        {
            return _installTime;
        }
        set
        {
            // Stores only when the value differs. The effect is identical to a plain assignment.
            if (_installTime != value)
            {
                _installTime = value;
            }
        }
    }

    public LevelStatus LevelStatus
    {
        get
        {
            return _levelStatus;
        }
    }
    public int CurrMaxLevel
    {
        // Highest finished level. Example: Level 12 not yet passed gives 11, and once passed gives
        // 12.
        get { return _levelStatus.IsPass ? _levelStatus.Level : _levelStatus.Level - 1; }
    }
    public void SetTutorPassed(int index)
    {
        _passedTutorIndexSet.Add(index);
    }
    public bool IsTutorPassed(int index)
    {
        if (_passedTutorIndexSet.Contains(index))
        {
            return true;
        }
        return false;
    }
    public void AddCompletedTutorialId(int id)
    {
        _completedTutorialIds.Add(id);
    }
    public bool IsCompletedTutorialId(int id)
    {
        return _completedTutorialIds.Contains(id);
    }

    public Dictionary<string, CharacterInfoModel> KnownCharacters
    {
        get { return _knownCharacters; }
    }

    public bool IsActive(string activeTask)
    {
        // An empty id counts as satisfied. Otherwise the task must be Finish. Unknown ids get a
        // fresh TaskInfo from GetTaskInfo, so they are judged by that object's initial status.
        if (activeTask == string.Empty || GetTaskInfo(activeTask).Status == TaskStatus.Finish)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no statuses every configured id is returned. Otherwise configured tasks are filtered by
    /// status. Ids outside TaskConfig are never returned, even if _tasks holds them.
    /// </summary>
    public List<string> GetTasks(params TaskStatus[] statuses)
    {
        HashSet<TaskStatus> sts = new HashSet<TaskStatus>();
        for (int i = 0; i < statuses.Length; i++)
        {
            sts.Add(statuses[i]);
        }
        List<string> ids = new List<string>();
        if (sts.Count > 0)
        {
            foreach (var item in TaskConfig.Current.items)
            {
                TaskInfo taskInfo = GetTaskInfo(item.Key);
                if (sts.Contains(taskInfo.Status))
                {
                    ids.Add(taskInfo.Id);
                }
            }
        }
        else
        {
            foreach (var item in TaskConfig.Current.items)
            {
                ids.Add(item.Key);
            }
        }
        return ids;
    }

    public TaskLastAndNewState taskLastAndNewState { get { return _taskLastAndNewState; } }
    public TaskInfo GetTaskInfo(string id)
    {
        // Unknown ids get a new TaskInfo that is not stored, so changes made to it are lost and a
        // later call returns another fresh object.
        if (_tasks.ContainsKey(id))
        {
            return _tasks[id];
        }
        else
        {
            TaskInfo taskInfo = new TaskInfo(this, id);
            return taskInfo;
        }
    }
    public SkinStatus GetSkinStatus(string id)
    {
        SkinStatus skin = null;
        // Creates and stores a status on first request. Merely querying a skin therefore adds it
        // to _skins and to later saves.
        if (!_skins.TryGetValue(id, out skin))
        {
            skin = new SkinStatus(this, id);
            _skins.Add(id, skin);
        }
        return skin;
    }
    public SkinGroupStatus GetSkinGroupStatus(string id)
    {
        // Returns null for an empty id or when SkinConfig has no items for the group. Otherwise
        // the group status is created on demand and stored.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        var groupItems = SkinConfig.Current.GetGroupItems(id);
        if (groupItems == null)
        {
            return null;

        }
        SkinGroupStatus skinGroup = null;
        if (!_skinGroups.TryGetValue(id, out skinGroup))
        {
            skinGroup = new SkinGroupStatus(this, id);
            _skinGroups.Add(id, skinGroup);
        }
        return skinGroup;
    }
    /// <summary>
    /// An index counts as unlocked if either the skin's own status or its group status lists it. A
    /// skin without a group relies on its own list.
    /// </summary>
    public bool IsLockSkin(string id, int index)
    {
        SkinStatus skin = GetSkinStatus(id);
        SkinGroupStatus skinGroup = GetSkinGroupStatus(SkinConfig.Current.GetGroupIdBySkinId(id));
        if (skin.UnlockSkins.Contains(index))
        {
            return false;
        }
        if (skinGroup != null && skinGroup.UnlockSkins.Contains(index))
        {
            return false;
        }
        return true;
    }
    public List<SkinItem> GetUnlockSkins(string id)
    {
        List<SkinItem> list = new List<SkinItem>();
        SkinStatus skin = GetSkinStatus(id);
        SkinGroupStatus skinGroup = GetSkinGroupStatus(SkinConfig.Current.GetGroupIdBySkinId(id));
        List<SkinItem> configItem = SkinConfig.Current.GetItems(id);
        // Walks the configured items in config order and keeps those unlocked by the skin or by
        // its group, so the result follows the config's ordering.
        foreach (var item in configItem)
        {
            if (skin.UnlockSkins.Contains(item.index))
            {
                list.Add(item);
            }
            else if (skinGroup != null && skinGroup.UnlockSkins.Contains(item.index))
            {
                list.Add(item);
            }
        }
        return list;
    }

    public void GetSkin(string key, TrackGotSource trackSource, bool newSkin)
    {
        string skinId;
        int skinIndex;
        // The combined key is split into skin id and index by SkinItem.GetItemKeyByKey, and the
        // skin status is created if needed before the index is granted.
        SkinItem.GetItemKeyByKey(key, out skinId, out skinIndex);
        SkinStatus skin = GetSkinStatus(skinId);

        skin.GotSkin(skinIndex, trackSource, newSkin);
    }

    /// <summary>
    /// Copies the props into a new dictionary through GetProp, so with correct = true negative
    /// counts come out as 0. The source keys are unique, so the ContainsKey test never skips one.
    /// </summary>
    public Dictionary<string, int> PropsValue(bool correct)
    {
        Dictionary<string, int> props = new Dictionary<string, int>();
        foreach (var item in _props)
        {
            if (!props.ContainsKey(item.Key))
            {
                props.Add(item.Key, GetProp(item.Key, correct));
            }
        }
        return props;
    }
    /// <summary>
    /// A missing id yields 0. With correct the result is clamped at 0, e.g. a stored -2 reads as 0,
    /// or as -2 when correct is false.
    /// </summary>
    public int GetProp(string systemId, bool correct)
    {
        int ret = 0;
        if (_props.ContainsKey(systemId))
        {
            ret += _props[systemId];
        }
        if (correct)
        {
            ret = Mathf.Max(0, ret);
        }
        return ret;
    }

    /// <summary>
    /// Reads the raw stored value with no clamping. TryGetValue leaves ret at 0 for missing ids.
    /// </summary>
    public int GetPropBase(string systemId)
    {
        int ret = 0;
        _props.TryGetValue(systemId, out ret);
        return ret;
    }

    /// <summary>
    /// Overwrites the stored count, unlike IncPropVariation which adds. The current user's UI is
    /// notified through the prop binding matching the main type. No sync flag or tracking is
    /// involved.
    /// </summary>
    private void SetPropBase(SysteItemType mainType, object subType, int num)
    {
        string systemId = GetSystemId(mainType, subType);
        if (!_props.ContainsKey(systemId))
        {
            _props.Add(systemId, num);
        }
        else
        {
            _props[systemId] = num;
        }
        // notice prop change
        if (_currUser)
        {
            if (mainType == SysteItemType.StartProp)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserStartProps.ToString(), null, 0f);
            }
            else if (mainType == SysteItemType.Prop)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserProps.ToString(), null, 0f);
            }
        }
    }
    /// <summary>
    /// Useless code!!!!! useless.
    /// </summary>
    /// <param name="systemId"></param>
    /// <param name="num"></param>
    private void SetPropBase(string systemId, int num)
    {
        if (!_props.ContainsKey(systemId))
        {
            _props.Add(systemId, num);
        }
        else
        {
            _props[systemId] = num;
        }
        // notice prop change
        if (_currUser)
        {
            SysteItemType type;
            object subType = null;
            // Recovers the main type from the id string so the same StartProp or Prop notification
            // as the typed overload can be chosen.
            GetTypeBySystemId(systemId, out type, out subType);
            if (type == SysteItemType.StartProp)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserStartProps.ToString(), null, 0f);
            }
            else if (type == SysteItemType.Prop)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserProps.ToString(), null, 0f);
            }
        }

    }
    /// <summary>
    /// Adds num, which may be negative, to the stored count with no lower bound, so counts can drop
    /// below 0 until read through GetProp. For the current user it marks data for sync, tracks a
    /// gain or a use with the clamped new total, and fires the UI notification.
    /// </summary>
    private void IncPropVariation(SysteItemType mainType, object subType, int num, TrackGotSource trackSource)
    {
        string systemId = GetSystemId(mainType, subType);
        if (!_props.ContainsKey(systemId))
        {
            _props.Add(systemId, num);
        }
        else
        {
            _props[systemId] = _props[systemId] + num;
        }

        // notice prop change
        if (_currUser)
        {
            QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();

            // A zero change is neither tracked as a gain nor as a use.
            if (num > 0)
            {
                Tracker.Instance.TrackGotProp(systemId, num, trackSource, GetProp(systemId, true));
            }
            else if (num < 0)
            {
                Tracker.Instance.TrackUseProp(systemId, GetProp(systemId, true));
            }

            if (mainType == SysteItemType.StartProp)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserStartProps.ToString(), null, 0f);
            }
            else if (mainType == SysteItemType.Prop)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserProps.ToString(), null, 0f);
            }
        }
    }

    public int GetProp(PropsType type, bool correct = true)
    {
        return GetProp(GetSystemId(SysteItemType.Prop, type), correct);
    }
    /// <summary>
    /// Accepts only positive amounts. Zero or negative values are logged as errors and change
    /// nothing.
    /// </summary>
    public void AddProp(PropsType type, int num, TrackGotSource trackSource)
    {
        if (num > 0)
        {
            IncPropVariation(SysteItemType.Prop, type, num, trackSource);
        }
        else
        {
            MTDebug.LogError("Shouldn't be negtive");
        }
    }
    /// <summary>
    /// Takes a positive amount and subtracts it through a negated variation. Non-positive values
    /// are logged and ignored.
    /// </summary>
    public void ReduceProp(PropsType type, int num, TrackGotSource trackSource)
    {
        if (num > 0)
        {
            IncPropVariation(SysteItemType.Prop, type, -num, trackSource);
        }
        else
        {
            MTDebug.LogError("Shouldn't be positive");
        }
    }

    public int GetStartProp(StartPropType type, bool correct = true)
    {
        return GetProp(GetSystemId(SysteItemType.StartProp, type), correct);
    }
    public void AddStartProp(StartPropType type, int num, TrackGotSource trackSource)
    {
        if (num > 0)
        {
            IncPropVariation(SysteItemType.StartProp, type, num, trackSource);
        }
        else
        {
            MTDebug.LogError("Shouldn't be negtive");
        }
    }
    /// <summary>
    /// Non-positive amounts are ignored without logging.
    /// </summary>
    public void ReduceStartProp(StartPropType type, int num, TrackGotSource trackSource)
    {
        if (num > 0)
        {
            IncPropVariation(SysteItemType.StartProp, type, -num, trackSource);
        }
    }

    public StarInfo StarInfo
    {
        get
        {
            return _starInfo;
        }
    }

    public int Cash
    {
        get { return CashBase; }
    }

    /// <summary>
    /// Cash is clamped at 0 by CashBase. The gain is tracked with the new total for the current
    /// user. The coin sound plays for every model.
    /// </summary>
    public void AddCash(int num, TrackGotSource trackSource)
    {
        CashBase += num;
        if (_currUser)
        {
            QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
            Tracker.Instance.TrackGotCash(num, trackSource, Cash);
        }
        SoundManager.Instance.GainCoins();
    }
    /// <summary>
    /// Subtraction floors at 0 through CashBase. Cash 30 reduced by 50 ends at 0, while tracking
    /// still reports 50 spent and a balance of 0.
    /// </summary>
    public void ReduceCash(int num, UseCashSourceType source, string v3 = "-1")
    {
        CashBase -= num;

        if (_currUser)
        {
			// The diamond-shop box keeps a running total of coins spent by the current user.
			DiamondShopBox.CostCoin += num;
            QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
            Tracker.Instance.TrackUseCash(num, source.ToString(), v3, Cash);
        }

        SoundManager.Instance.SpendCoins();
    }

    public int CashBase
    {
        get { return _cash; }
        // Every write, including from DeserializeFromJson and Reset, is clamped to 0 or more and
        // notifies the current user's UI binding.
        private set
        {
            _cash = value;
            _cash = Math.Max(_cash, 0);

            if (_currUser)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserCash.ToString(), _cash, 0f);
            }
        }
    }

    public void AddPurchaseRecord(IAPItem item)
    {
        // Records the purchase with CurrMaxLevel + 1, the next level to play, and informs
        // listeners for every model.
        _purchaseRecords.Add(new PurchaseRecord(item, CurrMaxLevel + 1));
        QuabeRex.EventManager.ExecuteEvent(PurchaseRecord.PurchaseRecordUpdateEvent);
    }
    /// <summary>
    /// Returns the IAP key of the priciest record whose Time lies within the inclusive range. Ties
    /// keep the earliest record in the list. No match returns null.
    /// </summary>
    public string GetExpensivestPurchaseRecord(int startTime, int endTime)
    {
        string result = null;
        int maxPrice = int.MinValue;

        foreach (var item in _purchaseRecords)
        {
            if (item.Time >= startTime && item.Time <= endTime)
            {
                if (maxPrice < item.Price)
                {
                    maxPrice = item.Price;
                    result = item.IapKey;
                }
            }
        }

        return result;
    }

    public double TodayOnlineTime
    {
        get
        {
            return _todayOnlineTime;
        }
        private set
        {
            _todayOnlineTime = value;
        }
    }

    public double LastLoginTime
    {
        get
        {
            return _lastLoginTime;
        }
        private set
        {
            _lastLoginTime = value;
        }
    }

    public bool MusicEnabled
    {
        get
        {
            return _musicEnabled;
        }
        set
        {
            // Skipping unchanged values avoids redundant UI notifications. Only the current user
            // notifies the binding.
            if (_musicEnabled == value)
            {
                return;
            }

            _musicEnabled = value;

            if (_currUser)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserMusic.ToString(), _musicEnabled, 0f);
            }
        }
    }

    public bool SoundEnabled
    {
        get
        {
            return _soundEnabled;
        }
        set
        {
            if (_soundEnabled == value)
            {
                return;
            }

            _soundEnabled = value;

            if (_currUser)
            {
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.UserSound.ToString(), _soundEnabled, 0f);
            }
        }
    }

    public int TutorIndex
    {
        get
        {
            return _tutorIndex;
        }
        set
        {
            _tutorIndex = value;
        }
    }

    public LevelLog OfflinelevelLog
    {
        get { return _offlinelevelLog; }
        set { _offlinelevelLog = value; }
    }

    public PlatformType LoginPlatform
    {
        get
        {
            return _loginPlatform;
        }
        set
        {
            _loginPlatform = value;
        }
    }

    public string fbId
    {
        get
        {
            return _fbId;
        }
        // Changing the current user's Facebook id also invalidates server gift knowledge and
        // fbName, marks data for sync, opens the sync chooser and raises UIDChangeEvent.
        // DeserializeFromJson writes _fbId directly to avoid this.
        set
        {
            _fbId = value;
            if (_currUser)
            {
                got1stConnGiftServer = Got1stConnGiftState.Unknow;
                _fbName = string.Empty;
                QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();

                QuabeRex.Singleton<GameManager>.Instance.ActiveShowSyncChoose();
                QuabeRex.EventManager.ExecuteEvent(UIDChangeEvent);
            }
        }
    }

    public string devId
    {
        get
        {
            return _devId;
        }
        // For the current user two events follow, the general UIDChangeEvent and DEVIDChangeEvent
        // carrying the new id.
        set
        {
            _devId = value;

            if (_currUser)
            {
                QuabeRex.EventManager.ExecuteEvent(UIDChangeEvent);

                QuabeRex.EventManager.ExecuteEvent<string>(DEVIDChangeEvent, _devId);
            }
        }
    }

    public EnergyStatus EnergyStatus
    {
        get
        {
            return energyStatus;
        }
    }

    public double LastDailyRewardTime
    {
        get
        {
            return _lastDailyRewardTime;
        }
        set
        {
            _lastDailyRewardTime = value;
        }
    }

    public double LastAutoShowFacebookConnnectBoxTime
    {
        get
        {
            return _lastAutoShowFacebookConnnectBoxTime;
        }
        set
        {
            _lastAutoShowFacebookConnnectBoxTime = value;
        }
    }

    public double LastAutoShowSendFriendEnergyBoxTime
    {
        get
        {
            return _lastAutoShowSendFriendEnergyBoxTime;
        }
        set
        {
            _lastAutoShowSendFriendEnergyBoxTime = value;
        }
    }

    public bool NewTaskAvailable
    {
        get { return _newTaskAvailable; }
        set { _newTaskAvailable = value; }
    }


    public int WishingTreeTrueTaps
    {
        get
        {
            return _wishingTreeTrueTaps;
        }
        // Raises its event on every assignment, even with an unchanged value, passing whether this
        // is the current user.
        set
        {
            _wishingTreeTrueTaps = value;
            QuabeRex.EventManager.ExecuteEvent<bool>(WISHING_TREE_TRUE_TAPS_CHANGE_EVENT, CurrUser);
        }
    }

    #region Wishing Tree

    public static string USER_MODEL_RESET_EVENT = "USER_MODEL_RESET_EVENT";

    public static string WISHING_TREE_TAPS_COUNT_CHANGE_EVENT = "WISHING_TREE_TAPS_COUNT_CHANGE_EVENT";

    public static string WISHING_TREE_TRUE_TAPS_CHANGE_EVENT = "WISHING_TREE_TRUE_TAPS_CHANGE_EVENT";

    public int WishingTreeTapsCount
    {
        get
        {
            return _wishingTreeTapsCount;
        }
        set
        {
            // The event fires only when the count actually changes, so assigning the same value is
            // silent.
            if (value != _wishingTreeTapsCount)
            {
                _wishingTreeTapsCount = value;

                QuabeRex.EventManager.ExecuteEvent<UserModel>(WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, this);
            }
        }
    }

    #endregion


    #region FACEBOOK

    public string getFriendListLastAccectTime
    {
        get { return _getFriendListLastAccectTime; }
        set
        {
            _getFriendListLastAccectTime = value;
        }
    }

    /// <summary>
    /// Keeps a deadline one gap (172800 s) ahead. On the first call, e.g. at time 1000, it becomes
    /// 173800. Once the time passes the deadline it moves forward and the last-accept time returns
    /// to "-1", so the next UpdateFriendModels does a full refresh.
    /// </summary>
    public void RefreshNextTimeResetGetFriendListTime()
    {
        int unixCurTime = (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        if (_nextTimeResetGetFriendListTime == -1)
        {
            _nextTimeResetGetFriendListTime = unixCurTime + FORCE_RESET_FRIEND_LIST_GAP_TIME;
        }
        else if (unixCurTime > _nextTimeResetGetFriendListTime)
        {
            _nextTimeResetGetFriendListTime = unixCurTime + FORCE_RESET_FRIEND_LIST_GAP_TIME;
            _getFriendListLastAccectTime = "-1";
        }
        else if (_nextTimeResetGetFriendListTime - unixCurTime > FORCE_RESET_FRIEND_LIST_GAP_TIME)
        {
            // The deadline can only be more than one gap away when the current time is earlier
            // than the time it was set from, so it is pulled back to now plus one gap.
            _nextTimeResetGetFriendListTime = unixCurTime + FORCE_RESET_FRIEND_LIST_GAP_TIME;
        }
    }

    public bool IsFriend(string uid)
    {
        if (_friendModels.ContainsKey(uid))
        {
            return true;
        }
        return false;
    }

    public bool IsFBFriendFbId(string fbId)
    {
        if (string.IsNullOrEmpty(fbId))
        {
            return false;
        }
        foreach (var item in _friendModels.Values)
        {
            if (item.FbId == fbId && item.IsFbFriend)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Dictionary.Add throws if the id is already a friend, so callers must check IsFriend first.
    /// </summary>
    public void AddFriendModel(string id)
    {
        _friendModels.Add(id, new FriendModel(this, id));
        SortFriends();
    }
    /// <summary>
    /// Returns true when the uid is a key of _friendModels. The IsFbFriend flag plays no part.
    /// </summary>
    public bool IsFBFriendUid(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }
        foreach (var item in _friendModels.Keys)
        {
            if (item == uid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Drops everything tied to the previous identity, then re-requests mail, frequently updated
    /// data and wishing tree taps from the server. Setting _syncNum to -1 means the next sync does
    /// not carry the old account's version.
    /// </summary>
    public void ChangeUID()
    {
        // CHANGE UID之后确保所有
        MailManager.current.ClearServerMails();
        MailManager.current.RequestMailList(true);
        ClearFriendModels();
        lastVisitCount = -1;
        taskLastAndNewState.Reset();
        ClearWishingTreeData();
        _syncNum = -1;
        GameServerHelper.Instance.GetFrequentlyUpdateData();
        GameServerHelper.Instance.GetWishingTreeTapsCount();
    }

    /// <summary>
    /// Clearing the deadline and the last-accept time forces the next friend fetch to be a full
    /// refresh. SortFriends empties the sorted array and raises the change event.
    /// </summary>
    public void ClearFriendModels()
    {
        _nextTimeResetGetFriendListTime = -1;
        _getFriendListLastAccectTime = "-1";
        _friendModels.Clear();
        SortFriends();
    }

    public FriendModel GetFriendModelBaseOnFbId(string fbId)
    {
        if (string.IsNullOrEmpty(fbId))
        {
            return null;
        }
        foreach (var item in _friendModels.Values)
        {
            if (item.FbId == fbId)
            {
                return item;
            }
        }

        return null;
    }

    public int currentVisitCount
    {
        get
        {
            return _currentVisitCount;
        }
        set
        {
            _currentVisitCount = value;
        }
    }

    public int lastVisitCount
    {
        get
        {
            return _lastVisitCount;
        }
        set
        {
            _lastVisitCount = value;
        }
    }

    public void ResetlastVisitCount()
    {
        _lastVisitCount = _currentVisitCount;
    }

    /// <summary>
    /// The getter may modify state. With no baseline the current count becomes the baseline and 0
    /// is returned. Otherwise it returns the difference, e.g. current 12 and last 9 give 3.
    /// </summary>
    public int NewVisitCount
    {
        get
        {
            if (_lastVisitCount == -1)
            {
                _lastVisitCount = _currentVisitCount;
            }
            return _currentVisitCount - _lastVisitCount;
        }
    }

    public bool HasNewVisitorWishingTree()
    {
        // A baseline of -1 means unknown and never reports new visitors. Otherwise any increase
        // counts, e.g. last 5 with 8 taps gives true.
        return _lastWishingTreeTapsCount != -1 && _lastWishingTreeTapsCount < _wishingTreeTapsCount;
    }
    public int LastWishingTreeTapsCount
    {
        get
        {
            return _lastWishingTreeTapsCount;
        }
    }
    public void ResetWishingTreeLastVisibleCount()
    {
        _lastWishingTreeTapsCount = _wishingTreeTapsCount;
    }

    public void ClearWishingTreeData()
    {
        _lastWishingTreeTapsCount = -1;
    }

    public static string FACEBOOK_TAG_CHANGED = "FACEBOOK_TAG_CHANGED";

    /// <summary>
    /// Does nothing until FacebookHelper has a friend-id list. Then each friend's flag is
    /// recomputed, so only an answer of Yes marks a Facebook friend.
    /// </summary>
    public void UpdateFriendsFbTag()
    {
        if (FacebookHelper.Instance.fbIdList == null)
        {
            return;
        }

        foreach (var item in _friendModels.Values)
        {
            item.IsFbFriend = FacebookHelper.Instance.IsFaceBookFriend(item.FbId) == FacebookHelper.CheckFaceBookType.Yes;
        }

        QuabeRex.EventManager.ExecuteEvent(FACEBOOK_TAG_CHANGED);
    }

    /// <summary>
    /// A last-accept time of "-1" means a full refresh, and the dictionary is cleared before
    /// merging. Otherwise entries are merged and none are removed. A null or empty list on a full
    /// refresh still sorts, which empties the sorted array and raises the change event.
    /// </summary>
    public void UpdateFriendModels(List<QuabeRex.Utils.MTJSONObject> friendsListJson)
    {
        if (_getFriendListLastAccectTime == "-1")
        {
            _friendModels.Clear();
            if (friendsListJson == null || friendsListJson.Count == 0)
            {
                SortFriends();
                return;
            }
        }
        if (friendsListJson == null || friendsListJson.Count == 0)
        {
            return;
        }
        for (int i = 0; i < friendsListJson.Count; i++)
        {
            QuabeRex.Utils.MTJSONObject friend = friendsListJson[i];

            string uid = friend.GetString("uid", string.Empty);
            string fbId = friend.GetString("fbId", string.Empty);
            string name = friend.GetString("name", string.Empty);
            string fbName = friend.GetString("fbName", string.Empty);
            int maxLevel = friend.GetInt("level", 0);
            int avatarId = friend.GetInt("avatarId", 0);

            FriendModel friendModel = null;
            // The Facebook-friend flag is computed only when a uid is first seen. Later merges
            // refresh names, level and avatar but keep the flag, which UpdateFriendsFbTag
            // recomputes.
            if (!_friendModels.TryGetValue(uid, out friendModel))
            {
                friendModel = new FriendModel(this);
                _friendModels.Add(uid, friendModel);

                FacebookHelper.CheckFaceBookType fbType = FacebookHelper.Instance.IsFaceBookFriend(fbId);
                friendModel.IsFbFriend = fbType == FacebookHelper.CheckFaceBookType.Yes;
            }
            friendModel.Id = uid;
            friendModel.MaxLevel = maxLevel;
            friendModel.Name = name;
            friendModel.FbName = fbName;
            friendModel.FbId = fbId;
            friendModel.AvatarId = avatarId;
        }
        SortFriends();
    }

    /// <summary>
    /// Treats the list as the complete set of friends already sent a gift. A null list changes
    /// nothing, while an empty list clears every flag. Uids that are not friends are ignored.
    /// </summary>
    public void UpdateGiftSended(List<QuabeRex.Utils.MTJSONObject> friendsListJsonGiftSended)
    {
        if (friendsListJsonGiftSended == null)
        {
            return;
        }
        foreach (var item in _friendModels.Values)
        {
            item.GiftSended = false;
        }
        for (int i = 0; i < friendsListJsonGiftSended.Count; i++)
        {
            QuabeRex.Utils.MTJSONObject friend = friendsListJsonGiftSended[i];

            string uid = friend.GetString("uid", string.Empty);
            FriendModel friendModel = null;
            if (_friendModels.TryGetValue(uid, out friendModel))
            {
                if (!friendModel.GiftSended)
                {
                    friendModel.GiftSended = true;
                }
            }
        }
    }

    /// <summary>
    /// Same full-replacement rule as UpdateGiftSended, applied to the asked flag.
    /// </summary>
    public void UpdateGiftAsked(List<QuabeRex.Utils.MTJSONObject> friendsListJsonGiftAsked)
    {
        if (friendsListJsonGiftAsked == null)
        {
            return;
        }
        foreach (var item in _friendModels.Values)
        {
            item.GiftAsked = false;
        }
        for (int i = 0; i < friendsListJsonGiftAsked.Count; i++)
        {
            QuabeRex.Utils.MTJSONObject friend = friendsListJsonGiftAsked[i];

            string uid = friend.GetString("uid", string.Empty);
            FriendModel friendModel = null;
            if (_friendModels.TryGetValue(uid, out friendModel))
            {
                if (!friendModel.GiftAsked)
                {
                    friendModel.GiftAsked = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when Facebook is not logged in. Otherwise it groups friends whose MaxLevel lies
    /// in the inclusive range by that level, e.g. range 5 to 7 keeps levels 5, 6 and 7.
    /// </summary>
    public Dictionary<int, List<FriendModel>> GetFriendsMaxLevelInRange(int minLevel, int maxLevel)
    {
        if (!FacebookHelper.Instance.IsLoggedIn)
            return null;
        var ret = new Dictionary<int, List<FriendModel>>();

        foreach (var f in _friendModels)
        {
            var friend = f.Value;
            if (friend.MaxLevel > maxLevel || friend.MaxLevel < minLevel)
                continue;
            if (!ret.ContainsKey(friend.MaxLevel))
            {
                ret.Add(friend.MaxLevel, new List<FriendModel>());
            }
            ret[friend.MaxLevel].Add(friend);
        }
        return ret;
    }

    /// <summary>
    /// Like the range version but with only an inclusive lower bound. Returns null when not logged
    /// in.
    /// </summary>
    public Dictionary<int, List<FriendModel>> GetFriendsMaxLevelAboveLevel(int level)
    {
        if (!FacebookHelper.Instance.IsLoggedIn)
            return null;
        var ret = new Dictionary<int, List<FriendModel>>();

        foreach (var f in _friendModels)
        {
            var friend = f.Value;
            if (friend.MaxLevel < level)
                continue;
            if (!ret.ContainsKey(friend.MaxLevel))
            {
                ret.Add(friend.MaxLevel, new List<FriendModel>());
            }
            ret[friend.MaxLevel].Add(friend);
        }
        return ret;
    }

    public int GetFriendCount()
    {
        return _friendModels.Count;
    }

    public int GetFBFriendCount()
    {
        int count = 0;
        foreach (var item in _friendModels.Values)
        {
            if (item.IsFbFriend)
            {
                count++;
            }
        }
        return count;
    }
    public FriendModel GetFriendModel(string uid)
    {
        FriendModel fm = null;
        if (_friendModels.ContainsKey(uid))
        {
            fm = _friendModels[uid];
        }
        return fm;
    }

    public static string FRIEND_LIST_CHANGE_EVENT = "FRIEND_LIST_CHANGE_EVENT";

    // convert to array and sort by level
    public void SortFriends()
    {
        // Copies the values into a list, sorts it by MaxLevel in descending order, stores it as
        // the new snapshot array and notifies listeners. List.Sort is not stable, so friends with
        // equal levels have no fixed relative order.
        List<FriendModel> sortedList = new List<FriendModel>(_friendModels.Count);
        foreach (var f in _friendModels.Values)
        {
            sortedList.Add(f);
        }

        sortedList.Sort((x, y) => { return -x.MaxLevel.CompareTo(y.MaxLevel); });
        _friendModelsSorted = sortedList.ToArray();

        QuabeRex.EventManager.ExecuteEvent<UserModel>(FRIEND_LIST_CHANGE_EVENT, this);
    }

    public bool HasUpdateScoresByLevel(int level)
    {
        return _updateScorelevels.Contains(level);
    }
    public void AddUpdateScoresLevel(int level)
    {
        if (!_updateScorelevels.Contains(level)) _updateScorelevels.Add(level);
    }
    #region facebook dynmic interface

    /// <summary>
    /// Stores the caller's list itself. RemoveMessageInfo later removes entries from that same
    /// list.
    /// </summary>
    public void UpdateFriendsByType(FriendActionType actionType, List<MessageInfo> infos)
    {
        if (_friendsActionInfo.ContainsKey(actionType))
        {
            _friendsActionInfo.Remove(actionType);
        }
        _friendsActionInfo.Add(actionType, infos);
        QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.FriendsAction.ToString(), null, 0f);
    }
    /// <summary>
    /// Removes only the first entry that compares equal with ==, and only then notifies the
    /// binding.
    /// </summary>
    public void RemoveMessageInfo(MessageInfo info)
    {
        if (_friendsActionInfo.ContainsKey(info.actionType))
        {
            List<MessageInfo> ls = _friendsActionInfo[info.actionType];
            for (int i = 0; i < ls.Count; i++)
            {
                if (ls[i] == info)
                {
                    ls.RemoveAt(i);
                    QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.FriendsAction.ToString(), null, 0f);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Accept always yields null, and so does an empty sorted list, so callers must handle null.
    /// Send keeps friends not yet gifted, Ask those not yet asked, and other types keep all. Each
    /// filter also applies friendType and keeps descending-level order.
    /// </summary>
    public List<FriendModel> GetFriendsByType(FriendActionType actionType, string type = "", FriendType friendType = FriendType.All)
    {
        if (actionType == FriendActionType.Accept)
        {
            return null;
        }
        else if (actionType == FriendActionType.Send)
        {
            if (_friendModelsSorted.Length == 0)
            {
                return null;
            }
            var tmpList = new List<FriendModel>(_friendModelsSorted.Length);
            foreach (var f in _friendModelsSorted)
            {
                if (!f.GiftSended && f.isFriendType(friendType))
                {
                    tmpList.Add(f);
                }
            }
            return tmpList;
        }
        else if (actionType == FriendActionType.Ask)
        {
            if (_friendModelsSorted.Length == 0)
            {
                return null;
            }
            var tmpList = new List<FriendModel>(_friendModelsSorted.Length);
            foreach (var f in _friendModelsSorted)
            {
                if (!f.GiftAsked && f.isFriendType(friendType))
                {
                    tmpList.Add(f);
                }
            }
            return tmpList;
        }
        else
        {
            if (_friendModelsSorted.Length == 0)
            {
                return null;
            }
            var tmpList = new List<FriendModel>(_friendModelsSorted.Length);
            foreach (var f in _friendModelsSorted)
            {
                if (f.isFriendType(friendType))
                {
                    tmpList.Add(f);
                }
            }
            return tmpList;
        }
    }

    /// <summary>
    /// Does nothing unless Facebook is logged in. award chooses a request-based invite over the
    /// plain invite dialog.
    /// </summary>
    public void InviteFriends(bool award, SocialTrackSource inviteSource)
    {
        if (FacebookHelper.Instance.IsLoggedIn)
        {
            if (award)
            {
                FacebookHelper.Instance.InviteByRequest((bool res) =>
                {
                });
            }
            else
            {
                FacebookHelper.Instance.InviteFriends(inviteSource);
            }
        }
    }

    /// <summary>
    /// Only searches the Accept list, matching by message id, and returns null when nothing
    /// matches.
    /// </summary>
    public MessageInfo GetFriendMessage(string id)
    {
        if (_friendsActionInfo.ContainsKey(FriendActionType.Accept))
        {
            List<MessageInfo> ls = _friendsActionInfo[FriendActionType.Accept];
            for (int i = 0; i < ls.Count; i++)
            {
                MessageInfo info = ls[i];
                if (info.id == id)
                {
                    return info;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Blocks an id while fewer than clickActionLimitTime seconds have passed since its last
    /// recorded action. Example: last 100, now 5000, so 4900 &lt; 7200 and the action is refused.
    /// </summary>
    private bool ClickActionAble(string id)
    {
        if (_lastClickActionTime.ContainsKey(id))
        {
            if (UnityEngine.Time.time - _lastClickActionTime[id] < clickActionLimitTime)
                return false;
        }
        return true;
    }

    private void UpdateClickAction(string id)
    {
        if (_lastClickActionTime.ContainsKey(id))
        {
            _lastClickActionTime[id] = UnityEngine.Time.time;
        }
        else
        {
            _lastClickActionTime.Add(id, UnityEngine.Time.time);
        }
    }

    /// <summary>
    /// 接受友方的礼物
    /// 需要检查礼物是否合法.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="source"></param>
    /// <returns></returns>
    public bool AcceptGift(MessageInfo info, string source)
    {
        // The gift's type string is a system id, so it is parsed back into main type and subtype
        // to build the award.
        SysteItemType sysType;
        object subType = null;
        GetTypeBySystemId(info.type, out sysType, out subType);

        // Energy gifts are refused with a localized prompt while energy is full, and false is
        // returned without contacting Facebook.
        if (sysType == SysteItemType.Energy && this.EnergyStatus.IsFull)
        {
            PromptInfo.Current.ShowPrompt(LangConfig.Current.GetLangByKey("accept.failed.condition." + info.type), 1.5f);
            return false;
        }

        // The Facebook request selector joins "Accept" with the gift's system id.
        string selector = FriendActionType.Accept.ToString() + info.type;
        if (FacebookHelper.Instance.IsLoggedIn)
        {
            List<string> receives = new List<string>();
            receives.Add(info.id);

            FacebookHelper.Instance.RequestFriends(receives, selector, (bool res) =>
            {

                // Only a successful Facebook request grants one unit of the gift, tells the server
                // and removes the message.
                if (res)
                {
                    Tracker.Instance.FacebookAcceptGift(FacebookHelper.Instance.CurrFacebookId, source, info.id, info.type);
                    GameServerHelper.Instance.CurrUserAcceptGift(info);
                    GetAward(new SystemAwardItem(sysType, subType, 1), TrackGotSource.FacebookAccept);
                    RemoveMessageInfo(info);

                    GameServerHelper.Instance.CurrUserAcceptGift(info);
                }
                else
                {
                    PromptInfo.Current.ShowPrompt(LangConfig.Current.GetLangByKey("accept.failed.resend"), 1.5f);
                }
            });
        }
        // Returns true whenever the energy check passes, before the Facebook result arrives, and
        // also when not logged in and no request was sent.
        return true;
    }

    public void SendGift(FriendModel friendModel, SysteItemType sysType, object subType, SocialTrackSource source)
    {
        List<FriendModel> friends = new List<FriendModel>();
        friends.Add(friendModel);

        Tracker.Instance.SendGift(sysType, subType, source, SocialAction.Send);

        // The server callback sets the friend's sent flag to the actual result and clears its
        // waiting flag either way.
        GameServerHelper.Instance.CurrUserSendGift(this, friends, (bool succ) =>
        {
            if (succ)
            {
                Tracker.Instance.SendGift(sysType, subType, source, SocialAction.SendSucc);
            }
            foreach (FriendModel friend in friends)
            {
                friend.GiftSended = succ;
                friend.WaitingServer = false;
            }
        });
    }

    public void AskGift(List<string> friends, SysteItemType sysType, object subType, SocialTrackSource source, Action<bool> resultCallBack)
    {
        // The selector joins "Ask" with the requested item's system id.
        string selector = FriendActionType.Ask.ToString() + GetSystemId(sysType, subType);

        Tracker.Instance.AskGift(sysType, subType, source, SocialAction.Send);

        GameServerHelper.Instance.CurrUserAskGift(this, friends, (bool result) =>
        {
            if (result)
            {
                Tracker.Instance.AskGift(sysType, subType, source, SocialAction.SendSucc);
            }
            // Each listed friend that is known is marked as asked whatever the server result was,
            // and then the caller's callback receives that result.
            foreach (var uid in friends)
            {
                FriendModel model;
                if (_friendModels.TryGetValue(uid, out model))
                {
                    model.GiftAsked = true;
                }
            }

            if (resultCallBack != null)
            {
                resultCallBack(result);
            }
        });


        if (FacebookHelper.Instance.IsLoggedIn)
        {
            FacebookHelper.Instance.RequestFriends(friends, selector, (bool res) =>
            {
            }
            );
        }
    }
    public void SendGiftNoPopupFBPage(List<FriendModel> friends, SysteItemType sysType, object subType, SocialTrackSource source, System.Action resultCallBack)
    {

    }
    public void SendGift(List<string> friends, SysteItemType sysType, object subType, SocialTrackSource source, System.Action resultCallBack)
    {
        string selector = FriendActionType.Send.ToString() + GetSystemId(sysType, subType);
        // Shared by both completion callbacks so resultCallBack runs at most once, whichever of
        // the server or Facebook reply comes first.
        bool callbackDone = false;

        Tracker.Instance.SendGift(sysType, subType, source, SocialAction.Send);

        GameServerHelper.Instance.CurrUserSendGift(this, friends, () =>
        {
            Tracker.Instance.SendGift(sysType, subType, source, SocialAction.SendSucc);

            foreach (var uid in friends)
            {
                FriendModel model;
                if (_friendModels.TryGetValue(uid, out model))
                {
                    model.GiftSended = true;
                }
            }
            if (resultCallBack != null && !callbackDone)
            {
                callbackDone = true;
                resultCallBack();
            }
        });

        if (FacebookHelper.Instance.IsLoggedIn)
        {
            FacebookHelper.Instance.RequestFriends(friends, selector, (bool res) =>
            {
                if (resultCallBack != null && !callbackDone)
                {
                    callbackDone = true;
                    resultCallBack();
                }
            }
            );
        }
    }

    #endregion
    #endregion

    /// <summary>
    /// On a real launch a level log saved at the last exit is reported to tracking first. The log
    /// is then cleared either way. Online time resets when the last login was before today, and
    /// energy is recovered.
    /// </summary>
    public void OnUserLogin(bool launch)
    {
        // 在正式进行逻辑前，先把上次关卡的track数据track下,暂时要checkout手动退出游戏的情况。补充离线战斗记录
        if (launch && OfflinelevelLog != null)
        {
            Tracker.Instance.TrackLevelEnd(OfflinelevelLog);
            Tracker.Instance.TrackLevelDetail(OfflinelevelLog);
        }
        OfflinelevelLog = null;

        DateTime now = DateTime.Now;
        DateTime todayStart = QuabeRex.Utils.TimeUtil.GetDayStart(now);

        // Example: last login yesterday at 23:00 local time is before today's 00:00 start, so
        // today's online time starts again from zero.
        if (todayStart.CompareTo(QuabeRex.Utils.TimeUtil.FromUTCTimestamp(LastLoginTime).ToLocalTime()) > 0)
        {
            TodayOnlineTime = 0;
        }

        LastLoginTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        energyStatus.RecoverLife(true);

        if (_currUser)
        {
            Tracker.Instance.TrackLogin(launch ? 1 : 0);
            QuabeRex.Singleton<NotificationManager>.Instance.OnUserLogin();
        }
    }

    /// <summary>
    /// Saves the running level's log for reporting at the next launch. It then adds the seconds
    /// since LastLoginTime to today's online time. With throughDay the day is closed at midnight.
    /// </summary>
    public void OnUserLogout(bool throughDay)
    {
        LevelController levelMgr = LevelController.Current;
        if (levelMgr != null)
        {
            levelMgr.UpdateLevelLogInfo(LevelLogResult.QuitApp);
            OfflinelevelLog = levelMgr.levelLog;
        }

        DateTime now = DateTime.Now;
        if (throughDay)
        {
            // When the session crosses midnight, the measurement end becomes the start of the next
            // day, so only time up to midnight counts for the old day.
            now = QuabeRex.Utils.TimeUtil.GetDayStart(now.AddDays(1));
        }

        // Unix seconds of the chosen end time, computed against TimeUtil.UTC_BASE like
        // LastLoginTime.
        double nowUnixStamp = now.ToUniversalTime().Subtract(QuabeRex.Utils.TimeUtil.UTC_BASE).TotalSeconds;
        double timeOfflineNow = nowUnixStamp - LastLoginTime;
        if (timeOfflineNow <= 0)
        {
            return;
        }

        // Example: LastLoginTime 1000 and end 1600 add 600 seconds. A non-positive span returned
        // earlier without any change.
        TodayOnlineTime += timeOfflineNow;

        if (_currUser)
        {
            Tracker.Instance.TrackBackground(timeOfflineNow, TodayOnlineTime);
        }


        // After closing the day, the counter restarts and LastLoginTime moves to midnight, so the
        // next logout measures from there.
        if (throughDay)
        {
            TodayOnlineTime = 0;
            LastLoginTime = nowUnixStamp;
        }
    }

    /// <summary>
    /// A candidate id is built from language, platform, two time values and a random number on
    /// every call. It is only stored and returned when PlayerPrefs has no saved id, otherwise the
    /// saved one wins.
    /// </summary>
    public static string GetUniqueID()
    {
        string USER_ID_KEY = "PlayUID";

        System.Random random = new System.Random();

        DateTime time = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        double curTime = (DateTime.UtcNow - time).TotalSeconds;

        String genId = Application.systemLanguage + "-" + Application.platform + "-" +
               string.Format("{0:X}", Convert.ToInt32(curTime)) + "-" +
                   string.Format("{0:X}", Convert.ToInt32(Time.time * 1000000)) + "-" +
                       string.Format("{0:X}", random.Next(1000000000));
        if (PlayerPrefs.HasKey(USER_ID_KEY))
        {
            genId = PlayerPrefs.GetString(USER_ID_KEY);

        }
        else
        {
            PlayerPrefs.SetString(USER_ID_KEY, genId);
            PlayerPrefs.Save();
        }
        return genId;
    }

    /// <summary>
    /// Builds "Type-SubType", e.g. GetSystemId(SysteItemType.Prop, PropsType.Spoon) gives
    /// "Prop-Spoon". Boxed ints are converted to the Prop or StartProp enum name. Types other than
    /// Prop, StartProp and Skin use "None" as subtype.
    /// </summary>
    public static string GetSystemId(SysteItemType type, object subType = null)
    {
        string typeName;
        if (type == SysteItemType.Prop)
        {
            if (subType is int)
            {
                typeName = ((PropsType)subType).ToString();
            }
            else
            {
                typeName = subType.ToString();
            }
        }
        else if (type == SysteItemType.StartProp)
        {
            if (subType is int)
            {
                typeName = ((StartPropType)subType).ToString();
            }
            else
            {
                typeName = subType.ToString();
            }
        }
        else if (type == SysteItemType.Skin)
        {
            typeName = subType.ToString();
        }
        else
        {
            typeName = "None";
        }

        string key = string.Format("{0}-{1}", type.ToString(), typeName);

        return key;
    }
    /// <summary>
    /// Splits on '-' and parses the first part as the main type. Enum.Parse throws on unknown
    /// names.
    /// </summary>
    public static void GetTypeBySystemId(string systemId, out SysteItemType type, out object subType)
    {
        string[] strs = systemId.Split('-');
        type = (SysteItemType)Enum.Parse(typeof(SysteItemType), strs[0]);
        subType = GetSystemItemSubtype(type, strs[1]);
    }

    /// <summary>
    /// Returns enum values for StartProp and Prop, the raw string for Skin, and boxed 0 otherwise.
    /// Enum.Parse throws for unknown names.
    /// </summary>
    public static object GetSystemItemSubtype(SysteItemType type, string value)
    {
        if (type == SysteItemType.StartProp)
        {
            return (StartPropType)Enum.Parse(typeof(StartPropType), value);
        }
        else if (type == SysteItemType.Prop)
        {
            return (PropsType)Enum.Parse(typeof(PropsType), value);
        }
        else if (type == SysteItemType.Skin)
        {
            return value;
        }
        return 0;
    }

    /// <summary>
    /// item.num is passed on as unlimited-energy time, and the energy status then refreshes its
    /// unlimited timer.
    /// </summary>
    public void GetUnlimitedEnergy(SystemAwardItem item, TrackGotSource source)
    {
        int num = item.num;
        this.EnergyStatus.AddUnLimitTime(num, source);
        this.EnergyStatus.UpdateUnlimitedEnergyTime(source);
    }

    /// <summary>
    /// Each item is granted with the track source stored on that item.
    /// </summary>
    public void GetAward(IList<SystemAwardItem> items)
    {
        foreach (SystemAwardItem orc in items)
        {
            GetAward(orc, orc.trackSource);
        }
    }

    /// <summary>
    /// Null items are ignored, and so are types the switch does not list. Prop and StartProp go
    /// through the positive-only AddProp and AddStartProp, so a non-positive num is logged and not
    /// granted.
    /// </summary>
    public void GetAward(SystemAwardItem item, TrackGotSource trackSource)
    {
        if (item == null)
        {
            return;
        }

        switch (item.type)
        {
            case SysteItemType.Prop:
                AddProp((PropsType)(int)item.subType, item.num, trackSource);
                break;
            case SysteItemType.StartProp:
                AddStartProp((StartPropType)(int)item.subType, item.num, trackSource);
                break;
            case SysteItemType.Energy:
                this.EnergyStatus.AddEnergy(item.num, trackSource, true);
                break;
            case SysteItemType.UnlimitEnergy:
                GetUnlimitedEnergy(item, trackSource);
                break;
            case SysteItemType.Diamond:
                AddCash(item.num, trackSource);
                break;
            case SysteItemType.Star:
                this.StarInfo.AddStar(item.num, trackSource);
                break;
            case SysteItemType.Skin:
                GetSkin((string)item.subType, trackSource, true);
                break;
        }
    }

    public Sprite GetPicture(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        Sprite sprite = FacebookHelper.Instance.GetPictureById(id);

        return sprite;
    }

    public bool HasObjectName(string key)
    {
        if (_objNames.ContainsKey(key))
        {
            return true;
        }
        return false;
    }
    public string GetObjectName(string key)
    {
        return GetObjectName(key, this);
    }

    /// <summary>
    /// Falls back to the localized default "objName.default." + key when the user is null or has no
    /// custom name.
    /// </summary>
    public static string GetObjectName(string key, UserModel user)
    {
        if (user != null && user._objNames.ContainsKey(key))
        {
            return user._objNames[key];
        }
        return LangConfig.Current.GetDefaultLangByKey("objName.default." + key);
    }
    public void SetObjectName(string key, string name)
    {
        if (_objNames.ContainsKey(key))
        {
            _objNames[key] = name;
        }
        else
        {
            _objNames.Add(key, name);
        }
    }
    /// <summary>
    /// The player's display name is the object name stored under "P0", which GenerateVisit sets for
    /// visit models.
    /// </summary>
    public string PlayerName
    {
        get
        {
            return GetObjectName("P0");
        }
    }

    public string FbName
    {
        get
        {
            return _fbName;
        }
        set
        {
            _fbName = value;
        }
    }

    /// <summary>
    /// Unknown events count as not played.
    /// </summary>
    public bool IsEventPlayed(string eventName)
    {
        if (_events.ContainsKey(eventName))
        {
            return _events[eventName];
        }
        return false;
    }
    public void SetEventIsPlayed(string eventName)
    {
        if (_events.ContainsKey(eventName))
        {
            _events[eventName] = true;
        }
        else
        {
            _events.Add(eventName, true);
        }
    }

    /// <summary>
    /// Pairs the two lists by index, so unactiveTasks must be at least as long as activeTasks. A
    /// pair matches when the first task is empty or finished and the second is empty or unfinished.
    /// An empty activeTasks list counts as active.
    /// </summary>
    public bool IsActive(List<string> activeTasks, List<string> unactiveTasks)
    {
        for (int i = 0; i < activeTasks.Count; i++)
        {
            if (activeTasks[i].Length == 0 || GetTaskInfo(activeTasks[i]).Status == TaskStatus.Finish)
            {
                if (unactiveTasks[i].Length == 0 || GetTaskInfo(unactiveTasks[i]).Status != TaskStatus.Finish)
                {
                    return true;
                }
            }
        }
        return activeTasks.Count == 0;
    }
    /// <summary>
    /// Builds an inert visit model from the given user: a random name, the user's tasks, and copies
    /// of the user's active grouped skins. It then switches some skins to random alternatives and
    /// draws random wishing tree taps and avatar. Switched skins the user still lacks are recorded
    /// as notice skins.
    /// </summary>
    public UserModel GenerateVisit(UserModel user, string lockSkin)
    {
        UserModel visit = new UserModel(false);
        visit.Reset();

        visit.SetObjectName("P0", LangConfig.Current.GetLangByKey("visit.generate.name." + UnityEngine.Random.Range(0, CommonConfig.VisitingGeneratedRandomNameCount)));

        // Tasks不用变化（已经相当不随机了）
        foreach (var item in user._tasks)
        {
            // Tasks are copied through a serialize and deserialize round trip, so the visit's
            // TaskInfo objects are independent of the user's.
            visit.GetTaskInfo(item.Key).DeserializeFromJson(item.Value.SerializeToJson());
        }


        // skins
        SkinConfig skinConfig = SkinConfig.Current;
        Dictionary<string, int> unUnlockSkinCombines = new Dictionary<string, int>();
        Dictionary<string, int> unlockSkinCombines = new Dictionary<string, int>();
        List<int> sourceSkins = new List<int>();
        List<int> sourceUnlockSkins = new List<int>();
        // Skins without a group or not active for the user are skipped, so they neither appear on
        // the visit nor count toward the totals below.
        foreach (var item in user._skins)
        {
            SkinGroupStatus group = user.GetSkinGroupStatus(skinConfig.GetGroupIdBySkinId(item.Key));
            if (group == null)
                continue;
            if (!skinConfig.IsActive(item.Key, user))
                continue;

            visit.GetSkinStatus(item.Key).DeserializeFromJson(item.Value.SerializeToJson(UserDataSerializeType.Local), UserDataDeserializeType.Local);

            SkinStatus own = user.GetSkinStatus(item.Key);
            List<SkinItem> skins = skinConfig.GetItems(item.Key);
            // For visit-unlockable items the user already owns, the current one is excluded; the
            // others form the owned pool. Items the user lacks form the locked pool. One random
            // index from each pool is kept per skin id, and the pools are emptied for the next
            // skin.
            foreach (SkinItem skin in skins)
            {
                if (skin.unlockByVisit)
                {
                    if (own.UnlockSkins.Contains(skin.index) || group.UnlockSkins.Contains(skin.index))
                    {
                        if (own.CurrSkin != skin.index)
                        {
                            sourceUnlockSkins.Add(skin.index);
                        }
                    }
                    else
                    {
                        sourceSkins.Add(skin.index);
                    }
                }
            }
            if (sourceSkins.Count > 0)
            {
                unUnlockSkinCombines.Add(item.Key, sourceSkins[UnityEngine.Random.Range(0, sourceSkins.Count)]);
                sourceSkins.Clear();
            }
            if (sourceUnlockSkins.Count > 0)
            {
                unlockSkinCombines.Add(item.Key, sourceUnlockSkins[UnityEngine.Random.Range(0, sourceUnlockSkins.Count)]);
                sourceUnlockSkins.Clear();
            }
        }

        // UnityEngine.Random.Range with ints excludes the upper bound, so this picks 0 up to the
        // configured maximum inclusive.
        int unlockNum = UnityEngine.Random.Range(0, CommonConfig.VisitingGeneratedRandomLockSkinMaxCount + 1);
        // Target count of reskinned items. With 9 copied skins Range(3, 9) gives 3 to 8, and the
        // +1 makes it 4 to 9.
        int unlockResultNum = UnityEngine.Random.Range(visit._skins.Count / 3, visit._skins.Count) + 1;

        // 特殊外观主动设置上.
        string skinID;
        int skinIndex;
        SkinItem.GetIdAndIndex(lockSkin, out skinID, out skinIndex);
        // A valid, active requested skin is forced onto the visit and flagged. Setting unlockNum
        // to 0 then stops any locked alternatives from being applied.
        if (!string.IsNullOrEmpty(skinID) && skinConfig.IsActive(skinID, user))
        {
            visit.GetSkinStatus(skinID).CurrSkin = skinIndex;
            visit._noticeSkinIds.Add(skinID);
            unlockSkinCombines.Remove(skinID);
            unlockNum = 0;
        }

        // 先产生换肤的目的地.
        for (; unlockNum > 0 && unUnlockSkinCombines.Count > 0; unlockNum--)
        {
            // Picks the entry at a random position by advancing the enumerator index + 1 times.
            // For index 2 the do-while calls MoveNext three times and lands on the third entry.
            int index = UnityEngine.Random.Range(0, unUnlockSkinCombines.Count);
            Dictionary<string, int>.Enumerator it = unUnlockSkinCombines.GetEnumerator();
            do
            {
                it.MoveNext();
            } while (index-- > 0);
            visit.GetSkinStatus(it.Current.Key).CurrSkin = it.Current.Value;
            visit._noticeSkinIds.Add(it.Current.Key);
            // Removing the id from the owned pool too keeps the second loop from overwriting this
            // skin. Each locked pick also uses up one of unlockResultNum.
            unlockSkinCombines.Remove(it.Current.Key);
            unlockResultNum--;
            unUnlockSkinCombines.Remove(it.Current.Key);
        }

        // The remaining target count is filled from owned alternatives, which are applied without
        // being flagged for notice.
        for (; unlockResultNum > 0 && unlockSkinCombines.Count > 0; unlockResultNum--)
        {
            int index = UnityEngine.Random.Range(0, unlockSkinCombines.Count);
            Dictionary<string, int>.Enumerator it = unlockSkinCombines.GetEnumerator();
            do
            {
                it.MoveNext();
            } while (index-- > 0);
            visit.GetSkinStatus(it.Current.Key).CurrSkin = it.Current.Value;
            unlockSkinCombines.Remove(it.Current.Key);
        }

        // The tap count is drawn from this model's own tree position, not from the user passed in.
        visit._wishingTreeTapsCount = RandomGeneratedPlayerWishingTreeTapsCount();
        visit._avatarId = QuabeRex.Actions.MTRandom.GetRandomInt(1, 10);

        return visit;
    }

    private int RandomGeneratedPlayerWishingTreeTapsCount()
    {
        WishingTreeConfigItem curTreeInfo = WishingTreeConfig.Current.GetCurTreeConfigItem(WishingTreeTapsCount);

        int treeMin = 0;
        int treeMax = 0;

        // For tree version 1 the minimum is tapsPerRibbon * 5, e.g. 10 taps per ribbon gives 50.
        // Otherwise it is minTaps plus five ribbons of the item at index treeVersion - 1, and the
        // maximum is always the current tree's maxTaps.
        if (curTreeInfo.treeVersion == 1)
        {
            treeMin = curTreeInfo.tapsPerRibbon * 5;
            treeMax = curTreeInfo.maxTaps;
        }
        else
        {
            WishingTreeConfigItem perTreeInfo = WishingTreeConfig.Current.items[curTreeInfo.treeVersion - 1];
            treeMin = perTreeInfo.minTaps + perTreeInfo.tapsPerRibbon * 5;
            treeMax = curTreeInfo.maxTaps;
        }

        return QuabeRex.Actions.MTRandom.GetRandomInt(treeMin, treeMax);
    }
    /// <summary>
    /// Recomputes notice flags on a visited model. A skin is flagged when it is active for the
    /// user, the user has a status for it, and the visit's current index is locked for the user.
    /// </summary>
    public void UpdateNoticeSkin(UserModel user)
    {
        _noticeSkinIds.Clear();
        SkinConfig skinConfig = SkinConfig.Current;

        foreach (var item in _skins)
        {
            if (!skinConfig.IsActive(item.Key, user))
                continue;

            SkinStatus ownStatus;
            if (user._skins.TryGetValue(item.Key, out ownStatus) && user.IsLockSkin(item.Key, item.Value.CurrSkin))
            {
                _noticeSkinIds.Add(item.Key);
            }
        }

    }
    public bool IsNoticeSkin(string id)
    {
        return _noticeSkinIds.Contains(id);
    }
}
