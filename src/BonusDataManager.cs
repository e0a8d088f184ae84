/*
 * Runs the bonus stage that opens once the player's highest level reaches the configured maximum.
 * Bonus levels come from a shuffled pool of ids, and each passed level adds one bird picked at
 * random by weight. When the configured maximum later grows, the collected birds are cashed in for
 * a diamond award and a random unowned skin. Init loads the skin rewards and bird weights from
 * config. CheckBonusState drives the stages using maxLevel and places the birds on the map. Reset
 * must run before GetBonusLevel, Clear or DeserializeFromJson, because only Reset creates the
 * level status they use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class BonusDataManager
{
    /// <summary>
    /// Created lazily on first access; the constructor is private, so this is the only way to get
    /// an instance.
    /// </summary>
    private static BonusDataManager _instance;
    public static BonusDataManager Instance{
        get{
            if(_instance == null){
                _instance = new BonusDataManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Progress on the bonus level currently picked; Level -1 means none is picked. It is created
    /// only in Reset, so it stays null until Reset runs.
    /// </summary>
    private LevelStatus _bonusLevelStatus;
    public LevelStatus BonusLevelStatus{
        get{ return _bonusLevelStatus; }
    }

    /// <summary>
    /// Birds earned in the current run, in the order earned and with repeats. They are saved as
    /// counts per type, so the order does not survive save and load.
    /// </summary>
    private List<BirdType> BonusBirds;
    /// <summary>
    /// Pool of bonus level ids not yet passed, in shuffled order. The last element is the current
    /// pick, and an empty pool is refilled by the next GetBonusLevel.
    /// </summary>
    private List<int> bonusLevelIds;
    /// <summary>
    /// The value of CommonConfig.maxOpenedLevel recorded when the run began, or -1 before the
    /// start. A larger maximum later ends the run.
    /// </summary>
    private int maxLevel;
    /// <summary>
    /// Index in BonusBirds of the just-earned bird whose arrival cutscene has not played yet; -1
    /// when there is none.
    /// </summary>
    private int WaitingBirdIndex;
    private int BonusGoldNum;
    /// <summary>
    /// Relative pick weight per bird type, read from the weights table; if a type appears twice,
    /// only its first row counts.
    /// </summary>
    private Dictionary<BirdType,int> BirdWeight;
    private List<string> BonusSkin;
    public List<SystemAwardItem> AwardList;

    /// <summary>
    /// Only ever raised, through setBonusState: 1 is set when the bonus starts in CheckBonusState,
    /// and 2 is set by CutsceneEnterBonus.
    /// </summary>
    public int GameBonusBoxState{
        get;
        private set;
    }
    /// <summary>
    /// -1 in maxLevel and WaitingBirdIndex means the run has not started and no bird is waiting.
    /// </summary>
    private BonusDataManager(){
        BonusBirds = new List<BirdType>();
        bonusLevelIds = new List<int>();
        BirdWeight = new Dictionary<BirdType, int>();
        BonusSkin = new List<string>();
        AwardList = new List<SystemAwardItem>();
        maxLevel = -1;
        WaitingBirdIndex = -1;
    }

	/// <summary>
	/// Reads the first top-level entry of two config tables: the LevelEndBonus rows give skin
	/// reward keys, and the BirdsWeights rows give bird weights.
	/// </summary>
	public void Init()
	{
        BonusGoldNum = CommonConfig.levelEndBonusGold;
        string bonusSkinKey = LevelEndBonusEnumsFileEnum.LevelEndBonus.ToString();
        Dictionary<string, MTJSONObject> res = Singleton<GameConfig>.Instance.GetConfig(bonusSkinKey, true).dict;
        if (res != null)
        {
            // Only the first entry of the table is used, and each of its rows adds one Reward
            // string.
            var enumerator = res.GetEnumerator();
            enumerator.MoveNext();
            var entry = enumerator.Current;
            var entryDict = entry.Value.dict;
            foreach (var key in entryDict.Keys)
            {
                BonusSkin.Add(entryDict[key]["Reward"].s);
            }
        }
        string bonusWeightKey = LevelEndBonusEnumsFileEnum.BirdsWeights.ToString();

        Dictionary<string, MTJSONObject> res2 = Singleton<GameConfig>.Instance.GetConfig(bonusWeightKey, true).dict;
        if (res2 != null)
        {
            var enumerator = res2.GetEnumerator();
            enumerator.MoveNext();
            var entry = enumerator.Current;
            var entryDict = entry.Value.dict;
            foreach (var key in entryDict.Keys)
            {
                try
                {
                    // Names are matched ignoring case. An unknown name throws ArgumentException,
                    // which is logged below, so only that row is skipped.
                    BirdType birdenum = (BirdType)Enum.Parse(typeof(BirdType), entryDict[key]["BirdsName"].s, true);
                    int weight = entryDict[key]["Weights"].i;
                    if (!BirdWeight.ContainsKey(birdenum))
                    {
                        BirdWeight.Add(birdenum, weight);
                    }
                }
                catch (ArgumentException)
                {
                    MTDebug.LogError("Bonus 鸟 权重表 [" + LevelEndBonusEnumsFileEnum.BirdsWeights.ToString() + "] [" + entryDict[key]["BirdsName"].s + "] 问题");
                }
            }
        }
    }

    // 是否开启 bonus
    public bool isBonus
    {
        get {
            // Besides checking, this calls GetBonusLevel, which may refill the pool and reset the
            // level status when the pick changes.
            return MapManager.Current.User.CurrMaxLevel >= CommonConfig.maxOpenedLevel && GetBonusLevel() != -1;
        }
    }

    /// <summary>
    /// Has three branches keyed on maxLevel. For example, with maxOpenedLevel 200 and maxLevel -1,
    /// a player at 200 starts the run and maxLevel becomes 200. If the config later raises the
    /// maximum to 220, the payout branch runs. Otherwise the earned birds are placed on the map.
    /// </summary>
    public void CheckBonusState()
    {
        if(GetBonusLevel() == -1)  // 无 bonus
        {
            return;
        }
        if(maxLevel == -1)  // 初始化 maxLevel
        {
            if(MapManager.Current.User.CurrMaxLevel >= CommonConfig.maxOpenedLevel)
            {
                setBonusState(1);
                // The popup is queued only while the state is exactly 1. Once the player has
                // entered the bonus (state 2), setBonusState(1) cannot lower it, so no popup
                // appears.
                if(GameBonusBoxState == 1)
                {

                    AutoShowRequest request = new AutoShowRequest(PopupPanelType.GameBonusBox, null, null, PopupPanelWayType.Normal);
                    PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(request, true);
                }
                // Recording the current maximum marks the start; the run ends when the configured
                // maximum later exceeds this value.
                maxLevel = CommonConfig.maxOpenedLevel;
                Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
            }  
        }
        else if(CommonConfig.maxOpenedLevel > maxLevel)  // Bonus 终点
        {
            AwardList.Clear();
            string skinname = null;
            string goldnum = null;
            // Awards are given only if at least one bird was earned. With no birds, only the
            // tracking event fires, with null gold and skin.
            if(BonusBirds.Count > 0){
                for(int i = BonusBirds.Count - 1;i >= 0;i--){
                    this.CreateABonusBird(BonusBirds[i]);
                }
                SystemAwardItem skinItem = RandomSkin();
                SystemAwardItem goldItem = new SystemAwardItem(SysteItemType.Diamond, "1", BonusGoldNum);
                goldItem.trackSource = TrackGotSource.LevelEndBonus;
                AwardList.Add(goldItem);
                if(skinItem != null)
                {
                    AwardList.Add(skinItem);
                    skinname = skinItem.subType.ToString();
                }
                Singleton<GameManager>.Instance.User.GetAward(AwardList);

                // The tracked gold amount is null when the amount is zero or less.
                goldnum = BonusGoldNum > 0 ? BonusGoldNum.ToString() : null;
                CutsceneExitBonus();
            }
            Tracker.Instance.Track("gotFinishGameAward", goldnum, skinname);
            // Clear resets maxLevel to -1, so the next call goes back to the start branch, but
            // GameBonusBoxState is kept.
            this.Clear();
            Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
        }
        else  // Bonus 进行
        {
            // The bird at WaitingBirdIndex is named "NewBird" and gets its arrival cutscene. The
            // index is then cleared, so the cutscene plays only once.
            for(int i = BonusBirds.Count - 1; i >= 0;i--)
            {
                BirdType birdType = BonusBirds[i];
                if(i == WaitingBirdIndex)  // 新关卡过关，出新鸟
                {
                    WaitingBirdIndex = -1;
                    // 创建鸟
                    this.CreateABonusBird(birdType, true);
                    CutsceneNewBird(birdType);
                }
                else
                {
                    // 创建鸟
                    this.CreateABonusBird(birdType);
                }
            }
        }
    }

    /// <summary>
    /// Flagging the new bird as waiting makes the next CheckBonusState play its arrival cutscene.
    /// </summary>
    private void BonusABird(BirdType birdType)
    {
        BonusBirds.Add(birdType);
        WaitingBirdIndex = BonusBirds.Count - 1;
        Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
    }

    // 获取一个随机关卡
    public int GetBonusLevel(){
        // Returns -1 only when the config has no bonus levels; otherwise it returns the last id in
        // the pool, for example 9 from the pool [7,3,9].
        LevelConfig[] bonusLevels = Singleton<GameConfig>.Instance.GetBonusLevelList();
        
        if(bonusLevels == null || bonusLevels.Length == 0){
            return -1;
        }

        // An empty pool is refilled from the config in shuffled order.
        if(bonusLevelIds.Count == 0)
        {
            for(int i = bonusLevels.Length - 1;i >= 0;i--)
            {
                bonusLevelIds.Add(bonusLevels[i].id);
            }
            DataUtil.ShuffleList<int>(bonusLevelIds, 0, int.MaxValue);
        }
        int levelIndex = bonusLevelIds.Count - 1;
        int bonusLevelId = bonusLevelIds[levelIndex];
        for(int i = bonusLevels.Length - 1; i >= 0; i--)
        {
            if(bonusLevels[i].id == bonusLevelId)
            {
                // The status is reset only when the pick changes, so repeated calls keep the
                // progress on the current level.
                if(_bonusLevelStatus.Level != bonusLevelId)
                {
                    _bonusLevelStatus.Reset(bonusLevelId);
                }  
                return bonusLevelId;
            }
        }
        // An id that is no longer in the config is dropped and the pick is retried. This ends,
        // because an emptied pool is refilled from the non-empty config list.
        bonusLevelIds.RemoveAt(levelIndex);
        return GetBonusLevel();
    }

    /// <summary>
    /// Gives a bird only if the level is still in the pool; other levels are ignored.
    /// </summary>
    public void PassBonusLevel(int level)
    {
        for(int i = bonusLevelIds.Count-1;i >= 0;i--)
        {
            if(bonusLevelIds[i] == level)
            {
                bonusLevelIds.RemoveAt(i);

                BirdType birdType = RandomType();
                Tracker.Instance.Track("gotBirds", "Bonus", birdType.ToString());
                BonusABird(birdType);
                break;
            }
        }
    }

    private void setBonusState(int newState)
    {
        // Lower or equal values are ignored, so the state never goes back.
        if(newState > this.GameBonusBoxState)
        {
            GameBonusBoxState = newState;
        }
    }

    // 随机一个 随机皮肤
    private SystemAwardItem RandomSkin()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        List<string> canBonus = new List<string>();
        for (int i = BonusSkin.Count - 1; i >= 0; i--)
        {
            string[] skinKey = BonusSkin[i].Split('_');
            string skinIndex;
            int level = 0;
            // Splits the reward key into a skin id and a level, which the ownership check needs.
            SkinItem.GetItemKeyByKey(BonusSkin[i],out skinIndex,out level);
            SkinStatus status = user.GetSkinStatus(skinIndex);
            if(!status.IsOwnSkin(level))
            {
                canBonus.Add(BonusSkin[i]);
            }
        }
        if(canBonus.Count == 0)
        {
            return null;
        }
        // The upper bound of the int overload of Random.Range is exclusive, so any index from 0 to
        // Count-1 can be picked.
        int ran = UnityEngine.Random.Range(0, canBonus.Count);
        string rewardskin = canBonus[ran];
        return new SystemAwardItem(SysteItemType.Skin, rewardskin,1) { trackSource = TrackGotSource.LevelEndBonus };
    }

    // 随机一个鸟
    private BirdType RandomType()
    {
        int total = 0;
        foreach(BirdType key in BirdWeight.Keys)
        {
            total += BirdWeight[key];
        }
        int ran = UnityEngine.Random.Range(0, total);
        int tmp = 0;
        BirdType res = BirdType.YellowSparrow;
        foreach(BirdType key in BirdWeight.Keys)
        {
            tmp += BirdWeight[key];
            if( tmp > ran)
            {
                res = key;
                break;
            }
        }
        return res;
    }

    #region 数据序列化

    /// <summary>
    /// Birds and the pool are cleared first. Null data leaves them empty but keeps maxLevel, the
    /// box state and the level status. WaitingBirdIndex is not touched.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject BonudsData,UserDataDeserializeType type)
	{
        BonusBirds.Clear();
        bonusLevelIds.Clear();
		if(BonudsData != null)
		{
            MTJSONObject statusData = BonudsData.Get("bonusLevelStatus");
			if(statusData != null)
			{
                _bonusLevelStatus.DeserializeFromJson(statusData, type);
			}
			else
			{
                _bonusLevelStatus.Reset(-1);
			}
			maxLevel = BonudsData.GetInt("maxLevel",-1);
			GameBonusBoxState = BonudsData.GetInt("gameBonusBoxState",0);
			MTJSONObject jsonBirdDatas = BonudsData.Get("birdsData");
			Dictionary<string,MTJSONObject> bdict = jsonBirdDatas.dict;
			foreach(string bDbirdType in bdict.Keys)
			{
				int num = bdict[bDbirdType].i;
                for(int i = 0;i < num;i++)
				{
                    // Keys are the integer value of the enum written as text, as written by
                    // SerializeToJson. A count of n becomes n entries.
                    BonusBirds.Add((BirdType)int.Parse(bDbirdType));
				}
			}
            if (type == UserDataDeserializeType.Save)
            {
                // The pool is restored only for the Save type, as it is written only for that
                // type.
                List<MTJSONObject> bonusLevelList = BonudsData.Get("bonusLevelData").list;
                for (int i = 0; i < bonusLevelList.Count; i++)
                {
                    bonusLevelIds.Add(bonusLevelList[i].i);
                }
            }
		}
	}

	/// <summary>
	/// Collapses the bird list into a count per type, keyed by the integer enum value. Two
	/// YellowSparrows become one key with the value 2.
	/// </summary>
	public MTJSONObject SerializeToJson(UserDataSerializeType type)
	{
		MTJSONObject saveData = MTJSONObject.CreateDict();
		Dictionary<BirdType, int> countBirds = new Dictionary<BirdType, int>();
        for (int i = 0; i < BonusBirds.Count;i++)
		{
			BirdType type2 = BonusBirds[i];
			if (countBirds.ContainsKey(BonusBirds[i]))
			{
				countBirds[type2]++;
			}
			else
			{
				countBirds.Add(type2, 1);
			}
		}
		MTJSONObject jsonBirds = MTJSONObject.CreateDict();
		foreach(BirdType type3 in countBirds.Keys)
		{
            jsonBirds.Add(((int)type3).ToString(), countBirds[type3]);
		}
        if (type == UserDataSerializeType.Save)
        {
            MTJSONObject bonusLevelData = MTJSONObject.CreateList();
            for (int i = 0; i < bonusLevelIds.Count; i++)
            {
                bonusLevelData.Add(bonusLevelIds[i]);
            }
            saveData.Add("bonusLevelData", bonusLevelData);
        }
        saveData.Add("gameBonusBoxState",GameBonusBoxState);
        saveData.Add("birdsData",jsonBirds);
        saveData.Add("maxLevel", maxLevel);
        saveData.Add("bonusLevelStatus", _bonusLevelStatus.SerializeToJson(type));
		return saveData;
	}

    // 清理数据
    public void Reset(UserModel user)
    {
        BonusBirds.Clear();
        bonusLevelIds.Clear();
        WaitingBirdIndex = -1;
        maxLevel = -1;
        GameBonusBoxState = 0;
        if (_bonusLevelStatus == null)
        {
            _bonusLevelStatus = new LevelStatus(user, -1);
        }
        else
        {
            _bonusLevelStatus.Reset(-1);
        }
    }

    /// <summary>
    /// Ends a run. Unlike Reset, it keeps GameBonusBoxState and needs the level status to exist
    /// already.
    /// </summary>
    private void Clear()
    {
        BonusBirds.Clear();
        bonusLevelIds.Clear();
        WaitingBirdIndex = -1;
        maxLevel = -1;
        _bonusLevelStatus.Reset(-1);
    }
    #endregion

    #region Cutscene 动画

    public void CutsceneEnterBonus()  // 进入 bonus 动画
    {
        // Raising the state to 2 stops the start branch of CheckBonusState from queuing the box
        // popup.
        setBonusState(2);
        CutsceneManager.Current.Play("Activity_Bird", CutsceneStartType.Event, true);
    }

    // 退出 bonus 动画
    private void CutsceneExitBonus()
    {
        CutsceneManager.Current.Play("Activity_Bird_End", CutsceneStartType.Event, true);
    }

    // 获取新小鸟动画
    private void CutsceneNewBird(BirdType type, bool isNew = false)
    {
        // The cutscene name is "Activity_Bird_" followed by the enum name of the bird type.
        CutsceneManager.Current.Play(string.Format("Activity_Bird_{0}", type.ToString()), CutsceneStartType.Event, true);
    }

    #endregion

    // 生成一个 Bonus 鸟
    private void CreateABonusBird(BirdType type,bool isNew = false)
    {
        // When the bonus map area is missing, the error is only logged and no bird is placed.
        MapAnimalArea mapArea = MapManager.Current.bonusLevelMapAnimalArea;
        if (mapArea != null)
        {
            MapBird bird = mapArea.AddMapBird(type, MapAnimalGenerateSource.BonusLevel);
            if (isNew)
            {
                // The name "NewBird" marks the just-earned bird among the others.
                bird.gameObject.name = "NewBird";
            }
        }
        else
        {
            MTDebug.LogError("MapAnimalArea is null !");
        }
    }

    #region Cheat
    public void Cheat_ASSIGN_BIRD_TYPE(string birdType)
    {
        // Acts only in cheat mode. It replaces every weight with this one type, so RandomType
        // always returns it; an unknown name throws, as this parse has no catch.
        if (Singleton<GameManager>.Instance.IsCheat)
        {
            BirdType birdenum = (BirdType)Enum.Parse(typeof(BirdType), birdType, true);
            BirdWeight.Clear();
            BirdWeight.Add(birdenum, 100);
        }
    }

    #endregion
}
