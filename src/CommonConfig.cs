/*
 * Reads several JSON tables from GameConfig and stores their values in static fields and private
 * dictionaries that the rest of the game reads. Init loads the CommonConf table first and hands
 * each entry's "value" child to InitCommonValue. It then loads ElimConf into the match-shape
 * flags, StartPropConf into the starting-prop counts, PropConf into per-prop dictionaries, and
 * LevelReward into the reward lists. Lookups such as GetBombReward, GetBuildTimeCost,
 * GetPropInitNum and IsPropUnlock only read what Init stored, so they return defaults, zero or
 * throw until Init has run.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using System.Linq;
/// <summary>
/// 加载一些基本配置
/// </summary>
public class CommonConfig
{

    /// <summary>
    /// Filled by InitLevelRewardConf in the order the config lists them. GetBombReward reads
    /// BombRewardList by fixed positions 0 to 3, so that list needs at least four entries.
    /// </summary>
    public static List<int> PassLevelRewardList = new List<int>();
    public static List<int> BombRewardList = new List<int>();
    public static List<int> BombGenOrderList = new List<int>();

    /// <summary>
    /// Set by InitStartPropPay from the initNum of startStrip, startSquare and startColor. They
    /// stay 0 if StartPropConf is missing.
    /// </summary>
    public static int InitStartStripNum = 0;
    public static int InitStartSquareNum = 0;
    public static int InitStartColorNum = 0;

    //use for new match-5
    public static bool h3 = true;
    /// <summary>
    /// h3 above and each shape flag below keep their initializer unless ElimConf has a key with the
    /// same name. InitElimValue then sets the flag to true only when the value is exactly 1.
    /// </summary>
    public static bool h4 = true;
    public static bool h5 = true;
    public static bool h6 = false;
    public static bool v3 = true;
    public static bool v4 = true;
    public static bool v5 = true;
    public static bool v6 = false;
    public static bool L33 = true;
    public static bool L34 = true;
    public static bool T33 = true;
    public static bool C33 = true;
    public static bool S22 = false;
    public static bool D51 = false;


    /// <summary>
    /// These defaults and the counters below stay as written unless the CommonConf table carries a
    /// key with the matching CommonConfEnum name.
    /// </summary>
    public static int energyMax = 5;    // 最大体力
    public static int recoverInterval = 1800;    // 体力恢复
    public static int initCash = 0;         // 初始金币数量
    public static int baseElim3 = 0;
    public static int baseElim4 = 0;
    public static int baseElim5 = 0;
    public static int baseElim6 = 0;
    public static int baseElim7 = 0;
    public static int Jelly = 0;    // 果冻
    public static int IceElim = 0;  // 碎冰
    public static int CookieElim = 0;   // 奶油
    public static int Bubble = 0;   // 泡泡
    public static int FireWork = 0;  // 焰火
    public static int Honey = 0;    // 蜂蜜
    public static int HoneyJar = 0; // 蜂蜜瓶
    public static int Cake = 0; // 蛋糕
    public static int Pretzel = 0; // 椒盐脆饼
    public static int Note = 0; // 音符


    public static int Toy = 0; // 玩具
    public static int Bonus = 0; // 奖章

    public static int Waffle = 0;
    public static int Gift = 0;
    public static int FlyMob = 0;

    public static int initStar = 0;  // 初始星
    /// <summary>
    /// Filled by InitCommonValue from the AddFiveDiamond key.
    /// </summary>
    public static int AddFiveDiamond = 0; // 额外加5个棋子需要的钻石数
    public static int CottonCandy = 0; // 棉花糖
    public static bool IsColorBombTirggerByBomb = false; // 彩球是否独立触发

    public static int ConfVersion = 0;      // 配置版本号
    /// <summary>
    /// Stays null until a NotiLv key is loaded, and is then rebuilt to exactly the length of that
    /// JSON list.
    /// </summary>
    public static int[] NotiArray;      // 提示数组
    public static float AddColorInterval = 0;
    public static int diamondPriceOfFullEnergy = 0; // 一个 完整体力点击所需钻石
    public static bool OpenTutor = true;             // 是否开启新手指引
    public static int facebookConnectBoxDiamondAward = 90; // FaceBook关联送钻石数
    public static int facebookConnectBoxAutoInterval = 7200; // 自动显示弹出框的间隔。2小时
    /// <summary>
    /// -1 means no auto-show levels were loaded. Otherwise it holds the smallest level in
    /// facebookConnectBoxAutoLevels.
    /// </summary>
    public static int facebookConnectBoxAutoShowLevelLimit = -1;
    /// <summary>
    /// Null until the facebookConnectBoxAutoLevel key is loaded, so readers must handle null.
    /// </summary>
    public static HashSet<int> facebookConnectBoxAutoLevels;

    public static List<int> mapAutoBoxesOrder;

    /// <summary>
    /// Stored in the config's units scaled by 0.001, e.g. a config value of 1500 is kept as 1.5.
    /// </summary>
    public static float cameraWaitTime;

    public static int dailyBonuesEnableLevel;
    public static int dailyBonusTimeFirstDayMinutes;
    public static int dailybonusTimeIntervalMinutes;

    /// <summary>
    /// Parallel lists read together by GetBuildTimeCost. An entry of buildTimeLength is a
    /// threshold, and the buildTimeCost entry at the same index is its price. Both stay null until
    /// their keys are loaded.
    /// </summary>
    public static List<int> buildTimeLength;
    public static List<int> buildTimeCost;

    public static int maxOpenedLevel = 60;

    /// <summary>
    /// Filled from the GooglePlay key's string value. It stays null if that key is absent.
    /// </summary>
    public static string GameVersion = null;

    public static int VisitingGeneratedRandomNameCount = 10;
    public static int VisitingGeneratedRandomLockSkinMaxCount = 2;

    public static int FirstPromotionComeOutLevel;
    public static int FirstPromotionComeOutDay;
    public static int FirstPromotionComeOutCoins;

    public static int OtherPromotionComeOutLevel;
    public static int OtherPromotionComeOutDay;
    public static int OtherPromotionComeOutCoins;

    public static int levelEndBonusGold = 0;

    /// <summary>
    /// Created lazily by Instance. The private constructor means Instance is the only way to obtain
    /// an object.
    /// </summary>
    private static CommonConfig _instance;
    /// <summary>
    /// The inner object of CommonConf's first top-level entry. Each of its members is itself an
    /// object with a "value" child.
    /// </summary>
    private Dictionary<string, MTJSONObject> _data;
    private Dictionary<string, MTJSONObject> _propJson;
    /// <summary>
    /// Kept after InitStartPropPay so GetStartPropValue can answer later queries. It is null if
    /// StartPropConf never loaded.
    /// </summary>
    private Dictionary<string, MTJSONObject> _startPropJson;
    /// <summary>
    /// Keyed only by Spoon, Cross and ColorBomb, from PropConf's "spoon", "cross" and "color"
    /// entries. Other prop types are never present.
    /// </summary>
    private Dictionary<PropsType, Dictionary<string, MTJSONObject>> _propDict = new Dictionary<PropsType, Dictionary<string, MTJSONObject>>();

    private CommonConfig()
    {

    }

    /// <summary>
    /// Builds the single instance on first access and returns the same object afterward. Static
    /// fields are shared regardless of which instance is used.
    /// </summary>
    public static CommonConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CommonConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Fills all configuration; callers must run it before any getter is trusted.
    /// </summary>
    public void Init()
    {
        string filename = ConfEnumsFileEnum.CommonConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(filename, true).dict;
        if (dict != null)
        {
            // A count other than one is only logged. Loading continues with whichever entry the
            // dictionary enumerates first.
            if (dict.Count != 1)
            {
                MTDebug.LogError("CommonConfig::Init: Config should has only one object.");
            }

            foreach (var item in dict)
            {
                string itemKey = item.Key;
                Dictionary<string, MTJSONObject> itemValue = item.Value.dict;
                _data = itemValue;
                break;
            }

            foreach (var item in _data)
            {
                string keyStr = item.Key;
                Dictionary<string, MTJSONObject> valueDict = item.Value.dict;
                // Every entry is expected to have a "value" child; a missing one makes the
                // dictionary indexer throw KeyNotFoundException.
                InitCommonValue(keyStr, valueDict["value"]);
            }
        }
        else
        {
            MTDebug.LogError("CommonConfig::Init: Config is null.");
        }

        // These four loaders sit outside the if/else, so they still run when CommonConf is null.
        // Each reads its own file.
        InitElimConf();
        InitStartPropPay();
        InitPropConf();
        InitLevelRewardConf();
    }

    /// <summary>
    /// Rebuilds _propDict from the first top-level object of PropConf. Unrecognized prop names are
    /// skipped.
    /// </summary>
    private void InitPropConf()
    {
        // Cleared first because Dictionary.Add throws on a duplicate key, which would happen if
        // Init ran a second time.
        _propDict.Clear();
        string filename = ConfEnumsFileEnum.PropConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(filename, true).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("CommonConfig::InitPropConf: Config should has only one object.");
            }

            foreach (var item in dict)
            {
                string itemKey = item.Key;
                Dictionary<string, MTJSONObject> itemValue = item.Value.dict;
                _propJson = itemValue;
                break;
            }
            foreach (var item in _propJson)
            {
                string keyStr = item.Key;
                Dictionary<string, MTJSONObject> valueDict = item.Value.dict;
                switch (keyStr)
                {
                    case "spoon":
                        _propDict.Add(PropsType.Spoon, valueDict);
                        break;
                    case "cross":
                        _propDict.Add(PropsType.Cross, valueDict);
                        break;
                    case "color":
                        _propDict.Add(PropsType.ColorBomb, valueDict);
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            MTDebug.LogError("CommonConfig::InitPropConf: Config is null.");
        }
    }

    /// <summary>
    /// Appends every value under PassLevelReward, BombReward and BombGenOrder to the matching
    /// static list. Only the first top-level entry is read, and its dictionary count is not
    /// checked.
    /// </summary>
    private void InitLevelRewardConf()
    {
        // Clearing keeps a second Init from appending duplicates onto the lists from the first
        // run.
        PassLevelRewardList.Clear();
        BombRewardList.Clear();
        BombGenOrderList.Clear();
        string filename = ConfEnumsFileEnum.LevelReward.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(filename, true).dict;
        if (dict != null)
        {
            foreach (var item in dict)
            {
                Dictionary<string, MTJSONObject> itemValue = item.Value.dict;
                foreach (var tmp in itemValue)
                {
                    string keyStr = tmp.Key;
                    Dictionary<string, MTJSONObject> valueDict = tmp.Value.dict;
                    // Each child value is appended in enumeration order; the child keys themselves
                    // are ignored.
                    foreach (var reward in valueDict)
                    {
                        switch (keyStr)
                        {
                            case "PassLevelReward":
                                PassLevelRewardList.Add(reward.Value.i);
                                break;
                            case "BombReward":
                                BombRewardList.Add(reward.Value.i);
                                break;
                            case "BombGenOrder":
                                BombGenOrderList.Add(reward.Value.i);
                                break;
                            default:
                                break;
                        }
                    }
                }
                break;
            }
        }
        else
        {
            MTDebug.LogError("CommonConfig::InitLevelRewardConf: Config is null.");
        }
    }

    /// <summary>
    /// Maps a bomb type to a fixed slot in BombRewardList: Color uses 0, Cross 1, Horizontal and
    /// Vertical both 2, and Square 3. For a list [50, 30, 20, 40], a vertical bomb returns 20. Any
    /// other type returns 0.
    /// </summary>
    public static int GetBombReward(int bombType)
    {
        switch ((BombType)bombType)
        {
            case BombType.Color:
                return BombRewardList[0];
            case BombType.Cross:
                return BombRewardList[1];
            case BombType.Horizontal:
                return BombRewardList[2];
            case BombType.Vertical:
                return BombRewardList[2];
            case BombType.Square:
                return BombRewardList[3];
            default:
                return 0;

        }
    }

    /// <summary>
    /// Returns the initNum configured for the prop. It returns 0 when the type is absent from
    /// _propDict or has no initNum key.
    /// </summary>
    public int GetPropInitNum(PropsType curType)
    {
        int initNum = 0;
        if (_propDict.ContainsKey(curType))
        {
            Dictionary<string, MTJSONObject> propData = _propDict[curType];
            string keystr = KeyPropConfEnum.initNum.ToString();
            if (propData.ContainsKey(keystr))
            {
                initNum = propData[keystr].i;
            }
        }
        return initNum;
    }

    /// <summary>
    /// Returns true for every level; lv is not consulted.
    /// </summary>
    public bool IsAnyPropUnlock(int lv)
    {
        return true;
    }

    /// <summary>
    /// Compares lv against unlockLv minus one. With unlockLv 5 the threshold is 4, so lv 4 returns
    /// true and lv 3 returns false. When unlockLv is missing, the threshold is 99 without the
    /// subtraction. Prop types not in _propDict are never unlocked.
    /// </summary>
    public bool IsPropUnlock(PropsType curType, int lv)
    {
        if (_propDict.ContainsKey(curType))
        {
            Dictionary<string, MTJSONObject> propData = _propDict[curType];
            string keystr = KeyPropConfEnum.unlockLv.ToString();
            int unlocklv = 99;
            if (propData.ContainsKey(keystr))
            {
                unlocklv = propData[keystr].i - 1;
            }
            return lv >= unlocklv;
        }
        return false;
    }

    /// <summary>
    /// Stores the first StartPropConf object in _startPropJson and then reads three starting counts
    /// from it. The counts keep their previous values when the file is null.
    /// </summary>
    private void InitStartPropPay()
    {
        string filename = ConfEnumsFileEnum.StartPropConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(filename, true).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("CommonConfig::InitStartPropPay: Config should has only one object.");
            }

            foreach (var item in dict)
            {
                string itemKey = item.Key;
                Dictionary<string, MTJSONObject> itemValue = item.Value.dict;
                _startPropJson = itemValue;
                break;
            }
            InitStartStripNum = GetStartPropValue(StartPropConfEnum.startStrip.ToString(), KeyStartPropConfEnum.initNum.ToString());
            InitStartSquareNum = GetStartPropValue(StartPropConfEnum.startSquare.ToString(), KeyStartPropConfEnum.initNum.ToString());
            InitStartColorNum = GetStartPropValue(StartPropConfEnum.startColor.ToString(), KeyStartPropConfEnum.initNum.ToString());
        }
        else
        {
            MTDebug.LogError("CommonConfig::InitStartPropPay: Config is null.");
        }
    }

    /// <summary>
    /// Returns 0 only when _startPropJson was never loaded or the entry's dict is null. An absent
    /// keyStr or subKeyStr makes the Dictionary indexer throw instead.
    /// </summary>
    public int GetStartPropValue(string keyStr, string subKeyStr)
    {
        if (_startPropJson == null)
        {
            return 0;
        }
        Dictionary<string, MTJSONObject> data = _startPropJson[keyStr].dict;
        int result = 0;
        if (data != null)
        {
            result = data[subKeyStr].i;
        }
        return result;
    }

    /// <summary>
    /// Feeds each ElimConf entry's integer "value" to InitElimValue. An empty top-level dictionary
    /// leaves elimJson null, so the following loop depends on at least one entry being present.
    /// </summary>
    private void InitElimConf()
    {
        string filename = ConfEnumsFileEnum.ElimConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(filename, true).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("CommonConfig::InitElimConf: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject> elimJson = null;
            foreach (var item in dict)
            {
                string itemKey = item.Key;
                Dictionary<string, MTJSONObject> itemValue = item.Value.dict;
                elimJson = itemValue;
                break;
            }
            foreach (var item in elimJson)
            {
                string keyStr = item.Key;
                Dictionary<string, MTJSONObject> valueDict = item.Value.dict;
                InitElimValue(keyStr, valueDict["value"].i);
            }
        }
        else
        {
            MTDebug.LogError("CommonConfig::InitElimConf: Config is null.");
        }
    }

    /// <summary>
    /// Maps an ElimConf key to its shape flag by comparing it with ElimConfEnum names. Only a value
    /// of 1 enables a shape; 0, 2 or any other number disables it. Unknown keys change nothing.
    /// </summary>
    private void InitElimValue(string keyStr, int value)
    {
        if (keyStr == ElimConfEnum.h3.ToString())
        {
            h3 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.h4.ToString())
        {
            h4 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.h5.ToString())
        {
            h5 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.h6.ToString())
        {
            h6 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.v3.ToString())
        {
            v3 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.v4.ToString())
        {
            v4 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.v5.ToString())
        {
            v5 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.v6.ToString())
        {
            v6 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.L33.ToString())
        {
            L33 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.L34.ToString())
        {
            L34 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.T33.ToString())
        {
            T33 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.C33.ToString())
        {
            C33 = (value == 1);
        }
        else if (keyStr == ElimConfEnum.S22.ToString())
        {
            S22 = (value == 1);
            // The four-square and D51 settings are also copied into GameConfig's static match
            // flags, so both places hold the same value.
            GameConfig.MATCH_FOURSQUARE = (value == 1);
        }
        else if (keyStr == ElimConfEnum.D51.ToString())
        {
            D51 = (value == 1);
            GameConfig.MATCH_DYE_BOMB = (value == 1);
        }
    }

    /// <summary>
    /// Routes one CommonConf entry to its field by matching the key against CommonConfEnum names.
    /// Integer keys use jsObj.i, GenExtraColorInterval uses jsObj.f, and GooglePlay uses jsObj.s.
    /// Keys that match nothing are ignored, leaving defaults in place.
    /// </summary>
    private void InitCommonValue(string keystr, MTJSONObject jsObj)
    {
        if (keystr == CommonConfEnum.hintInterval.ToString())
        {
            // The hint interval, DirInterval and timeChange go into GameConfig statics rather than
            // fields of this class.
            GameConfig.HINT_INTERVAL = jsObj.i;
        }
        else if (keystr == CommonConfEnum.diamondPriceOfFullEnergy.ToString())
        {
            diamondPriceOfFullEnergy = jsObj.i;
        }
        else if (keystr == CommonConfEnum.DirInterval.ToString())
        {
            GameConfig.DIR_INTERVAL = jsObj.i;
        }
        else if (keystr == CommonConfEnum.timeChange.ToString())
        {
            GameConfig.TIME_CHANGE = jsObj.i;
        }
        else if (keystr == CommonConfEnum.baseElim3.ToString())
        {
            baseElim3 = jsObj.i;
        }
        else if (keystr == CommonConfEnum.baseElim4.ToString())
        {
            baseElim4 = jsObj.i;
        }
        else if (keystr == CommonConfEnum.baseElim5.ToString())
        {
            baseElim5 = jsObj.i;
        }
        else if (keystr == CommonConfEnum.baseElim6.ToString())
        {
            baseElim6 = jsObj.i;
        }
        else if (keystr == CommonConfEnum.baseElim7.ToString())
        {
            baseElim7 = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Jelly.ToString())
        {
            Jelly = jsObj.i;
        }
        else if (keystr == CommonConfEnum.IceElim.ToString())
        {
            IceElim = jsObj.i;
        }
        else if (keystr == CommonConfEnum.CookieElim.ToString())
        {
            CookieElim = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Bubble.ToString())
        {
            Bubble = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Honey.ToString())
        {
            Honey = jsObj.i;
        }
        else if (keystr == CommonConfEnum.HoneyJar.ToString())
        {
            HoneyJar = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Cake.ToString())
        {
            Cake = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Pretzel.ToString())
        {
            Pretzel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Note.ToString())
        {
            Note = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Toy.ToString())
        {
            Toy = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Bonus.ToString())
        {
            Bonus = jsObj.i;
        }
        else if (keystr == CommonConfEnum.initCash.ToString())
        {
            // Both initCash and initGold write initCash. If both keys exist, whichever _data
            // enumerates later wins.
            initCash = jsObj.i;
        }
        else if (keystr == CommonConfEnum.initGold.ToString())
        {
            initCash = jsObj.i;
        }
        else if (keystr == CommonConfEnum.AddFiveDiamond.ToString())
        {
            AddFiveDiamond = jsObj.i;
        }
        else if (keystr == CommonConfEnum.CottonCandy.ToString())
        {
            CottonCandy = jsObj.i;
        }
        else if (keystr == CommonConfEnum.IsColorBombTirggerByBomb.ToString())
        {
            // Any non-zero value, including negatives, turns the flag on.
            if (jsObj.i == 0)
            {
                IsColorBombTirggerByBomb = false;
            }
            else
            {
                IsColorBombTirggerByBomb = true;
            }
        }
        else if (keystr == CommonConfEnum.Waffle.ToString())
        {
            Waffle = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FireWork.ToString())
        {
            FireWork = jsObj.i;
        }
        else if (keystr == CommonConfEnum.Gift.ToString())
        {
            Gift = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FlyMob.ToString())
        {
            FlyMob = jsObj.i;
        }
        else if (keystr == CommonConfEnum.ConfVersion.ToString())
        {
            ConfVersion = jsObj.i;
        }
        else if (keystr == CommonConfEnum.NotiLv.ToString())
        {
            List<MTJSONObject> list = jsObj.list;
            NotiArray = new int[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                NotiArray[i] = list[i].i;
            }
        }
        else if (keystr == CommonConfEnum.GenExtraColorInterval.ToString())
        {
            AddColorInterval = jsObj.f;
        }
        else if (keystr == CommonConfEnum.OpenTutor.ToString())
        {
            // The float is truncated before the test, so 0.7 counts as 0 and disables the
            // tutorial. No value can turn it back on once it is false, and a missing key leaves
            // the default true.
            if ((int)jsObj.f == 0)
            {
                OpenTutor = false;
            }
        }
        else if (keystr == CommonConfEnum.energyMax.ToString())
        {
            energyMax = jsObj.i;
        }
        else if (keystr == CommonConfEnum.recoverInterval.ToString())
        {
            recoverInterval = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxDiamondAward.ToString()) {
            facebookConnectBoxDiamondAward = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxAutoInterval.ToString()) {
            facebookConnectBoxAutoInterval = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxAutoLevel.ToString()) {
            // Each listed level goes into the set, and the smallest one becomes the limit. For
            // example, [8, 3, 12] gives a limit of 3, and an empty list leaves -1.
            var levels = jsObj.list;
            facebookConnectBoxAutoLevels = new HashSet<int>();
  
            facebookConnectBoxAutoShowLevelLimit = -1;
            for (int i = 0; i < levels.Count; i++) {
                var l = levels[i].i;
                facebookConnectBoxAutoLevels.Add(l);
                if (facebookConnectBoxAutoShowLevelLimit == -1) {
                    facebookConnectBoxAutoShowLevelLimit = l;
                }
                else {
                    facebookConnectBoxAutoShowLevelLimit = Mathf.Min(facebookConnectBoxAutoShowLevelLimit, l);
                }
            }
        }
        else if (keystr == CommonConfEnum.mapAutoBoxesOrder.ToString())
        {
            var array = jsObj.list;
            mapAutoBoxesOrder = new List<int>();
            for (int i = 0; i < array.Count; i++)
            {
                mapAutoBoxesOrder.Add(array[i].i);
            }
        }
        else if (keystr == CommonConfEnum.cameraWaitTime.ToString())
        {
            // Multiplies by 0.001f, so 2000 becomes 2.0 and 250 becomes 0.25.
            cameraWaitTime = jsObj.i * 0.001f;
        }
        else if (keystr == CommonConfEnum.dailyBonuesEnableLevel.ToString())
        {
            dailyBonuesEnableLevel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.dailyBonusTimeFirstDayMinutes.ToString())
        {
            dailyBonusTimeFirstDayMinutes = jsObj.i;
        }
        else if (keystr == CommonConfEnum.dailybonusTimeIntervalMinutes.ToString())
        {
            dailybonusTimeIntervalMinutes = jsObj.i;
        }
        else if (keystr == CommonConfEnum.buildTimeCost.ToString())
        {
            // buildTimeCost and buildTimeLength are rebuilt separately. GetBuildTimeCost assumes
            // buildTimeCost is at least as long as buildTimeLength.
            var list = jsObj.list;
            buildTimeCost = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                buildTimeCost.Add(list[i].i);
            }
        }
        else if (keystr == CommonConfEnum.buildTimeLength.ToString())
        {
            var list = jsObj.list;
            buildTimeLength = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                buildTimeLength.Add(list[i].i);
            }
        }
        else if (keystr == CommonConfEnum.maxOpenedLevel.ToString())
        {
            maxOpenedLevel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.GooglePlay.ToString())
        {
            GameVersion = jsObj.s;
        }
        else if (keystr == CommonConfEnum.levelEndBonusGold.ToString())
        {
            levelEndBonusGold = jsObj.i;
        }
        else if (keystr == CommonConfEnum.VisitingGeneratedRandomNameCount.ToString())
        {
            VisitingGeneratedRandomNameCount = jsObj.i;
        }
        else if (keystr == CommonConfEnum.VisitingGeneratedRandomLockSkinMaxCount.ToString()) {
            VisitingGeneratedRandomLockSkinMaxCount = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutLevel.ToString())
        {
            FirstPromotionComeOutLevel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutDay.ToString())
        {
            FirstPromotionComeOutDay = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutCoins.ToString())
        {
            FirstPromotionComeOutCoins = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutLevel.ToString())
        {
            OtherPromotionComeOutLevel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutDay.ToString())
        {
            OtherPromotionComeOutDay = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutCoins.ToString())
        {
            OtherPromotionComeOutCoins = jsObj.i;
        }
    }


    /// <summary>
    /// Finds the first threshold in buildTimeLength that leftTime is below and returns the cost at
    /// that index. With lengths [60, 300, 900] and costs [1, 5, 10], leftTime 200 fails 60, passes
    /// 300 and returns 5. A leftTime of 1000 passes no threshold and falls through to the last
    /// cost, 10. A non-positive leftTime costs 0.
    /// </summary>
    public static int GetBuildTimeCost(long leftTime)
    {
        if (leftTime <= 0)
        {
            return 0;
        }
        for (int i = 0; i < buildTimeLength.Count; i++)
        {
            if (leftTime < buildTimeLength[i])
            {
                return buildTimeCost[i];
            }
        }
        // Reached when leftTime is at or above every threshold, so the largest tier's cost is
        // charged. An empty buildTimeLength would make this index -1.
        return buildTimeCost[buildTimeLength.Count - 1];
    }

}
