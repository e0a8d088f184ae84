/*
 * Central configuration singleton for the game. It holds gameplay constants and per-element
 * hit-point tables, and it loads the packed config data. The confVersion getter picks either the
 * newest acceptable downloaded package in the persistent Config folder or the bundled
 * config<group>.dat in StreamingAssets. Load must run first so that folder path is set; DoLoad
 * then downloads the chosen file, decompresses each named entry into _confJSONs and raises
 * LoadComplete. GetConfig later hands out those entries, re-reading the retained raw bytes when a
 * cached one was already taken, and CheckUpdate fetches a newer package for the next time
 * confVersion is computed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using System;
using System.IO;
using System.Text;

public partial class GameConfig : Singleton<GameConfig>
{
	public const string BUILD_TAG = "171110_r1_c_android_nodebug_split_2    (下8:11)";
	public const string APP_VERSION = "1.6.0";
	public const string APP_NAME = "Matchington Mansion";
	public const string APP_ID = "YOUR_APP_ID";
	public const string APP_KEY = "YOUR_APP_KEY";
	public const string APP_VERSION_NAME = "hop";
	public const string UI_VIEW_SHOW_START = "UI_VIEW_SHOW_START";
	public const string UI_VIEW_SHOW_FINISHED = "UI_VIEW_SHOW_FINISHED";

	/// <summary>
	/// Built-in config versions, indexed by groupID; with a single entry, every computed group is
	/// 0. A downloaded version equal to one of these is accepted even when it is older than the
	/// current one.
	/// </summary>
	public static readonly int[] CONF_VERSIONS = new int[]{ 21000};
	public static string[] AB_SMALL_NECESSARY_NAMES = new string[]{"s-env_common.ab","s-env_common_lock.ab","s-env_AtticLock.ab",
		"s-env_BackGardenLock.ab","s-env_BallroomLock.ab","s-env_BedroomLock.ab","s-env_BilliardsRoomLock.ab",
		"s-env_DiningRoomLock.ab","s-env_ExhibitionRoomLock.ab","s-env_GardenLibraryLock.ab","s-env_GardenLock.ab",
		"s-env_KitchenRoomLock.ab","s-env_LoungeLock.ab","s-env_ServantRoomLock.ab","s-env_StudioLock.ab",
		"s-env_StudyLock.ab","s-env_SwimmingpoolLock.ab","s-DoorwayPrefab.ab","s-EntrancePrefab.ab"};

	public const string AB_DEFAULT_POLICY = "d";
	public const string AB_SMALL_POLICY = "s";

	/// <summary>
	/// Unity reports systemMemorySize in megabytes, so devices under 900 MB count as low memory;
	/// GetOptMemory uses a stricter cutoff of 512 or less.
	/// </summary>
	public static bool IsLowMemoryDevice()
	{
		return SystemInfo.systemMemorySize < 900;
	}

	/// <summary>
	/// Returns the small asset-bundle policy on low-memory devices and the default policy
	/// otherwise.
	/// </summary>
	public static string CurrABPolicy()
	{
		return IsLowMemoryDevice() ? AB_SMALL_POLICY : AB_DEFAULT_POLICY;
	}


	/// <summary>
	/// Replaces the &lt;P0&gt;, &lt;C4&gt; and &lt;C9&gt; placeholders with UserModel.GetObjectName
	/// for that key. Outside play mode, or for null or empty text, the input comes back untouched.
	/// A null user falls back to the current GameManager user, and leading whitespace is trimmed
	/// before replacing.
	/// </summary>
	public static string FormateString(string value,UserModel user)
	{
		if (!Application.isPlaying)
		{
			return value;
		}
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		if (user == null)
		{
			user = GameManager.Instance.User;
		}

		value = value.TrimStart();
		string ret = value.Replace("<P0>",UserModel.GetObjectName(PLAY_NAME_KEY,user));
		ret = ret.Replace("<C4>",UserModel.GetObjectName("C4",user));
		ret = ret.Replace("<C9>",UserModel.GetObjectName("C9",user));
		return ret;
	}

	public static int GetMaxHP(AdditionType type)
	{
		switch (type)
		{
		case AdditionType.Cloud:
			return 3;
		case AdditionType.IceLayer:
			return 2;
		default:
			return 1;
		}
	}

	public static int GetMaxHP(ElementType type, int subType = 0)
	{
		switch (type)
		{
		case ElementType.Umbrella:
			return 7;
		case ElementType.Waffle:
		case ElementType.Table:
			return 6;
		case ElementType.MiceBox:
			return 4;
		case ElementType.Treasure:
			return 5;
		case ElementType.Button:
			return 4;
		case ElementType.JamJar:
		case ElementType.PopcornBucket:
		case ElementType.BubbleNozzle:
		case ElementType.FireWork:
			return 3;
		case ElementType.Stone:
		case ElementType.FlyMob:
			return 2;
		case ElementType.AntiqueBox:
			return 5;
		// Only a bomb with subType 8 gets 8 hit points; other bomb subtypes fall through to the
		// default of 1.
		case ElementType.Bomb:
			if (subType == 8)
				return 8;
			break;
		}
		return 1;
	}

	public static int GetMaxHP(ObstacleType type)
	{
		switch (type)
		{
		case ObstacleType.Pretzel:
		case ObstacleType.IceBlock:
			return 2;
		case ObstacleType.Container:
			return 3;
		case ObstacleType.Chain:
			return 99;
		default:
			return 1;
		}
	}

	/// <summary>
	/// Types not listed spawn nothing. The HoneyJar value equals HONEYJAR_HONEY_COUNT but is
	/// written separately rather than taken from it.
	/// </summary>
	public static int GetSpawnNumber(ElementType type)
	{
		switch (type)
		{
		case ElementType.HoneyJar:
			return 9;
		case ElementType.PopcornBucket:
		case ElementType.BubbleNozzle:
			return 3;
		case ElementType.JamJar:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Persisted in PlayerPrefs as 1 or 0; any stored value other than 1 reads as false. It
	/// switches both the asset URL path and the version service endpoint.
	/// </summary>
	public static bool useCheatServer
	{
		get
		{
			return PlayerPrefs.GetInt("GameConfigUseCheatServer", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("GameConfigUseCheatServer", value ? 1 : 0);
		}
	}

	/// <summary>
	/// Rebuilt on each read from a fixed base, a /test/ or /production/ segment chosen by
	/// useCheatServer, and the platform name, ending with a slash.
	/// </summary>
	public static string ServerAssetsUrl
	{
		get
		{
			string url = "http://abstatic.service.example/YOUR_APP_ID";
			url = url + (useCheatServer ? "/test/" : "/production/") + platform + "/";
			return url;
		}
	}

	public static string platform
	{
		get
		{
			return "Android";
		}
	}

	public const string VISITING_UNLOCK_TASK = "T_EntranceMeettheNeighbors";
	public const string WISHING_TREE_UNLOCK_TASK = "T_BedroomCleanWishtree";

	public const string VERSION_SERVICE = "https://version.service.example/version";
	public const string VERSION_SERVICE_CHEAT = "https://version-beta.service.example/version";

	public const float MAP_EDITORHOLD_BASE = 0.2f;
	public const float MAP_EDITORHOLD_THRESHOLD = 0.5f;

	public const int WINDOW_BG_PER_LEVEL = 15;
	public const int WINDOW_BG_COUNT = 8;
	public const int FLYMOB_ROUND_MAX_FILL_NUM = 2;
	public const int HONEYJAR_HONEY_COUNT = 9;
	public const float COMPLEX_BORN_TIME = 0.3f;

	public const float HONEYJAR_EXPLODE_SPEED = 8f;
	public const float STRIPED_EXPLODE_SPEED = 19f;
	public const float STRIPED_EXPLODE_TIME = 0.4f;
	public const float SQUARE_STRIP_EXPLODE_DELAY = 0.2f;
	public const float COLOR_COLOR_EXPLODE_DELAY = 3.1f;
	public const float COLOR_COLOR_EXPLODE_DELAY_MAGIC_MIRROR = 0.6f;
	public const float COLOR_COLOR_EXPLODE_SPEED = 12f;
	public const float COLOR_COLOR_EXPLODE_TIME = 1.2f;
	public const float SQUARE_2ND_EXPLODE_DELAY = 0.3f;
	public const float VISIT_WAIT_SERVER_TIME_LENGTH = 7f;
	public const int SKINGROUP_INIT_COUNT = 3;

	/// <summary>
	/// Folder for downloaded config packages; it stays null until Load sets it.
	/// </summary>
	public static string newConfRootPath {
		get {
			return _newConfRootPath;
		}
	}

	/// <summary>
	/// Filled by ParseLevels: regular levels keyed by id, their sorted ids, and bonus levels kept
	/// separately.
	/// </summary>
	private Dictionary<int, LevelConfig> _levelsMap;
	private List<int> _levelIdList;
	private LevelConfig[] bonusLevel;

	public List<int> levelIdList
	{
		get
		{
			return _levelIdList;
		}
	}

	public bool debugTutor;
	public bool enableTutor = true;


	public const bool ShowDebugConsole = true;
	public MapConfig MapConf;


	private bool _isLoaded;
	private bool _isUpdated;

	public event OnLoadComplete LoadComplete;

	private static string _newConfRootPath;

	private int _groupID = -1;
	private int _confVersion = -1;
	private string _confFilePath;
	private byte[] _confRawData;
	/// <summary>
	/// The keys name the entries that DoLoad extracts and that ValidateConfigPackage requires in a
	/// downloaded package. Values stay null until loaded and are reset to null when GetConfig takes
	/// them.
	/// </summary>
	private Dictionary<string, MTJSONObject> _confJSONs = new Dictionary<string, MTJSONObject>
	{
		{"levels", null},
		{"CommonConf", null},
		{"PropConf", null},
		{"StartPropConf", null},
		{"ElimConf", null},
		{"DiamondPay", null},
		{"IAP", null},
		{"langConf", null},
		{"PropPay", null},
		{"tutoConf", null},
        {"tutoinswitchscenconf", null },
		{"DailyBonus", null},
		{"Closeup", null},
		{"TaskConfig",null},
		{"ObjectConfig",null},
		{"SkinConfig",null},
		{"TalkConfig",null},
		{"MapPointConfig",null},
		{"LevelReward",null}
	};

	public List<LevelBgConfig> _levelBgConfig = new List<LevelBgConfig>();

	private GameConfig()
	{
	}

	/// <summary>
	/// Computed once and cached, with -1 meaning not yet computed. The ReadLocalGroupId value is
	/// used when it is a valid index into CONF_VERSIONS. Otherwise the first 16 hex digits of the
	/// MD5 of the tracking id are parsed as a 64-bit number and reduced modulo the version count,
	/// giving a stable group per tracking id; with no tracking id the group is 0.
	/// </summary>
	public int groupID {
		get {
			if (_groupID != -1) return _groupID;

			int len = CONF_VERSIONS.Length;
			_groupID = GameManager.Instance.ReadLocalGroupId();
			if (_groupID < 0 || _groupID >= len) {
				string trackID = Tracker.Instance.TrackId.id;
				if (string.IsNullOrEmpty(trackID)) {
					_groupID = 0;
				} else {
					UInt64 u = Convert.ToUInt64(MTSecurity.Md5Sum(trackID).Substring(0, 16), 16);
					_groupID = (int)(u % (ulong)len);
				}
			}

			return _groupID;
		}
	}

	/// <summary>
	/// Computed once. Only when ReadLocalGroupId returns -1, it scans newConfRootPath for *.dat
	/// files whose names parse as integers, keeps the highest and deletes every other .dat file,
	/// including temp.dat. For example, 21001.dat, 21003.dat and temp.dat leave only 21003.dat. The
	/// found version replaces the built-in one only if it differs and is either newer or itself
	/// built in; otherwise the found file is deleted and the bundled config&lt;group&gt;.dat is
	/// used.
	/// </summary>
	public int confVersion {
		get {
			if (_confVersion == -1) {
				_confVersion = CONF_VERSIONS[groupID];
				int newConfVersion = -1;
				string confFilePath = null;
				if (GameManager.Instance.ReadLocalGroupId() == -1)
				{
					string[] datFilePaths = null;
					if (Directory.Exists(newConfRootPath))
					{
						datFilePaths = Directory.GetFiles(newConfRootPath, "*.dat");
					}
					if (datFilePaths != null && datFilePaths.Length > 0)
					{
						int confVersion = -1;
						for (int i = 0, imax = datFilePaths.Length; i < imax; i++)
						{
							string fileName = new FileInfo(datFilePaths[i]).Name;
							fileName = fileName.Substring(0, fileName.Length - 4);
							if (int.TryParse(fileName, out confVersion) && confVersion > newConfVersion)
							{
								if (confFilePath != null) File.Delete(confFilePath);
								newConfVersion = confVersion;
								confFilePath = datFilePaths[i];
							}
							else
							{
								File.Delete(datFilePaths[i]);
							}
						}
					}
				}
				// With nothing found, newConfVersion stays -1, which is neither newer nor built
				// in, so the bundled file is chosen.
				if (newConfVersion != _confVersion && (newConfVersion > _confVersion || Array.IndexOf(CONF_VERSIONS, newConfVersion) != -1)) {
					_confVersion = newConfVersion;
					_confFilePath = confFilePath;
				} else {
					if (confFilePath != null)	File.Delete(confFilePath);
					_confFilePath = Path.Combine(Application.streamingAssetsPath, "config" + groupID + ".dat");
				}
			}
			
			return _confVersion;
		}
	}
	
	/// <summary>
	/// Returns a cached entry and, by default, clears it so the parsed JSON is not held twice.
	/// Otherwise it walks the raw package, where each record is a length byte, that many UTF-8 name
	/// bytes, a little-endian 32-bit size and that many LZF-compressed bytes. Non-matching records
	/// are skipped by seeking past their data. This needs DoLoad to have stored _confRawData, and
	/// it returns null when no record has the name.
	/// </summary>
	public MTJSONObject GetConfig(string name, bool remove = true) {
		MTJSONObject confJSON = null;
		if (_confJSONs.ContainsKey(name) && _confJSONs[name] != null) {
			confJSON = _confJSONs[name];
			if (remove) _confJSONs[name] = null;
		}
		else
		{
			MemoryStream stream = new MemoryStream(_confRawData);
			LZF lzf = new LZF();
			byte[] buffer = new byte[256];
			byte[] uintBytes = new byte[4];
			int read, len;
			while ((read = stream.ReadByte()) > 0) {
				stream.Read(buffer, 0, read);
				stream.Read(uintBytes, 0, uintBytes.Length);
				// Sizes are stored little-endian, so the bytes are reversed on big-endian hosts
				// before converting.
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(uintBytes);
				len = BitConverter.ToInt32(uintBytes, 0);
				if (FileUtil.utf8NoBOM.GetString(buffer, 0, read) == name) {
					byte[] data = new byte[len];
					stream.Read(data, 0, len);
					data = lzf.DecompressBytes(data, len);
					confJSON = MTJSON.Deserialize(FileUtil.utf8NoBOM.GetString(data), true);
					break;
				} else {
					stream.Seek (len, SeekOrigin.Current);
				}
			}
			stream.Dispose();
		}

		return confJSON;
	}
	
	/// <summary>
	/// Sets the config folder on every call but starts loading only once. It must run before
	/// confVersion is first read, because that getter scans this folder.
	/// </summary>
	public void Load() {
		_newConfRootPath = Path.Combine(Application.persistentDataPath,"Config");
		if (!_isLoaded) {
			_isLoaded = true;
			StartCoroutine(DoLoad());
		}
	}
	
	/// <summary>
	/// Reading confVersion when no path is set fills _confFilePath. On a download error nothing is
	/// parsed and LoadComplete is not raised.
	/// </summary>
	private IEnumerator DoLoad() {
		if (_confFilePath == null) _confVersion = confVersion;

		string confFileURL = AssetManager.GetFileURL(_confFilePath);

		WWW www = new WWW(confFileURL);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			// The raw bytes are kept so that GetConfig can decode an entry again later.
			_confRawData = www.bytes;
			MemoryStream stream = new MemoryStream(_confRawData);
			LZF lzf = new LZF();
			int confJSONCount = _confJSONs.Count;
			int loadedCount = 0;
			string name;
			int read, len;
			byte[] buffer = new byte[256];
			byte[] uintBytes = new byte[4];
			byte[] data = new byte[4096];
			while ((read = stream.ReadByte()) > 0) {
				stream.Read(buffer, 0, read);
				name = FileUtil.utf8NoBOM.GetString(buffer, 0, read);
				stream.Read(uintBytes, 0, uintBytes.Length);
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(uintBytes);
				len = BitConverter.ToInt32(uintBytes, 0);
				if (_confJSONs.ContainsKey(name))
				{
					// The data buffer only grows and is reused across records.
					if (data.Length < len)
						data = new byte[len];
					stream.Read(data, 0, len);
					// A record that fails to decode is logged and left null, but it still counts
					// toward loadedCount.
					try
					{
						_confJSONs[name] = MTJSON.Deserialize(FileUtil.utf8NoBOM.GetString(lzf.DecompressBytes(data, len)), true);
					}
					catch(Exception)
					{
						MTDebug.LogError("config file: " + name + " has error.");
					}
					++loadedCount;
					// Stops once as many known records have been read as there are keys.
					if (loadedCount == confJSONCount) break;
				}
				else
				{
					stream.Seek (len, SeekOrigin.Current);
				}
			}
			stream.Dispose();
			
			if (LoadComplete != null)
			{
				LoadComplete();
			}
		}
	}
	
	/// <summary>
	/// Runs the server check once; UpdateFromServer clears the flag on failure, so a later call
	/// retries.
	/// </summary>
	public void CheckUpdate() {
		if (!_isUpdated) {
			_isUpdated = true;
			StartCoroutine(UpdateFromServer());
		}
	}
	
	private IEnumerator UpdateFromServer() {
		UserModel user = GameManager.Instance.User;

		const int CLIENT_ANDROID = 2;
		const int CLIENT_IOS = 1;
		const int CLIENT_OTHER = 0;
		int client = CLIENT_OTHER;

		
		client = CLIENT_ANDROID;
		
		
		// The request is signed by sending the MD5 of the JSON text followed by APP_KEY as the
		// sign header.
		string jsonStr = MTJSON.Serialize(new Dictionary<string, object> {
			{"appId", APP_ID},
			{"app", APP_VERSION_NAME},
			{"uid", user.devId},
			{"client", client},
			{"binVersion", APP_VERSION},
			{"confVersion", confVersion},
			{"level", user.CurrMaxLevel},
			{"installTime", user.InstallTime},
		});
		byte[] postDataBytes = FileUtil.utf8NoBOM.GetBytes(jsonStr);
		var headers = new Dictionary<string, string> {
			{"sign", MTSecurity.Md5Sum(jsonStr + APP_KEY)},
			{"Content-Type", "application/json"}
		};
		WWW verLoader = new WWW(useCheatServer ? VERSION_SERVICE_CHEAT : VERSION_SERVICE, postDataBytes, headers);
		yield return verLoader;
		
		string errStr = null;
		if (string.IsNullOrEmpty(verLoader.error)) {
			string verStr = verLoader.text;
			MTJSONObject verJSON = MTJSON.Deserialize(verStr, true);
			
			if (verJSON == null
			    || verJSON["components"] == null
			    || verJSON["version"] == null) {
				errStr = "Invalid version data.\n" + verStr;
			}
			else {
				int newConfVersion = verJSON["version"].i;
				
				// The components field holds a JSON-encoded string, and only the url of its first
				// element is used.
				verJSON = MTJSON.Deserialize(verJSON["components"].s, true);
				verJSON = verJSON[0];
				string newConfURL = verJSON["url"].s;
				
				// Same acceptance rule as confVersion: the version must differ and be either newer
				// or built in.
				if (newConfVersion != confVersion && (newConfVersion > confVersion || Array.IndexOf(CONF_VERSIONS, newConfVersion) != -1)) {
					if (!string.IsNullOrEmpty(newConfURL)) {
						WWW confLoader = new WWW(newConfURL);
						yield return confLoader;
						
						if (string.IsNullOrEmpty(confLoader.error)) {
							byte[] bytes = confLoader.bytes;
							if (ValidateConfigPackage(bytes)) {
								if (!Directory.Exists(newConfRootPath)) {
									Directory.CreateDirectory(newConfRootPath);
								}
								// Writing temp.dat first means a write that stops partway leaves
								// only temp.dat, which the confVersion scan deletes. The new
								// package is used only the next time confVersion is computed,
								// since the current value is cached.
								string tempPath = Path.Combine(newConfRootPath,"temp.dat");
								FileUtil.WriteAllBytes(tempPath, bytes);
								FileUtil.RenameFile(tempPath, newConfVersion + ".dat");
								
								// Removes the package file of the version now in use, if one was
								// downloaded.
								string oldConfPath = Path.Combine(newConfRootPath,confVersion + ".dat");
								if (File.Exists(oldConfPath))
									File.Delete(oldConfPath);
							}
							else {
								errStr = "Invalid config package data.";
							}
						}
						else {
							errStr = confLoader.error;
						}
					}
				}
			}
		}
		else {
			errStr = verLoader.error;
		}
		
		// Only failures allow a retry; an up-to-date or rejected version leaves _isUpdated set.
		if (errStr != null) {
			_isUpdated = false;
		}
	}
	
	/// <summary>
	/// Returns true only when every key of _confJSONs appears as a record name. It stops early once
	/// all keys are seen and otherwise logs the missing names.
	/// </summary>
	private bool ValidateConfigPackage(byte[] bytes) {
		HashSet<string> names = new HashSet<string>(_confJSONs.Keys);
		MemoryStream stream = new MemoryStream(bytes);
		string name;
		int read, len;
		byte[] buffer = new byte[256];
		byte[] uintBytes = new byte[4];
		while ((read = stream.ReadByte()) > 0) {
			stream.Read(buffer, 0, read);
			name = FileUtil.utf8NoBOM.GetString(buffer, 0, read);
			stream.Read(uintBytes, 0, uintBytes.Length);
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(uintBytes);
			len = BitConverter.ToInt32(uintBytes, 0);
			if (names.Contains(name)) {
				names.Remove(name);
				if (names.Count == 0)
					break;
			}
			stream.Seek (len, SeekOrigin.Current);
		}
		stream.Dispose();
		
		if (names.Count > 0) {
			StringBuilder builder = new StringBuilder("GameConfig::ValidateConfigPackage: Invalid config package, lost (");
			foreach (string lostName in names) {
				builder.Append(lostName + ", ");
			}
			// Drops the trailing comma and space.
			builder.Length -= 2;
			builder.Append(").");
			Debug.LogWarning(builder.ToString());
		}
		
		return names.Count == 0;
	}




	/// <summary>
	/// Stripe and ColorBomb map to their own entries; every other type maps to startSquare.
	/// </summary>
	public StartPropConfEnum ConvertToStartType(StartPropType curType){
		if (curType == StartPropType.Stripe)
			return StartPropConfEnum.startStrip;
		else if (curType == StartPropType.ColorBomb)
			return StartPropConfEnum.startColor;
		return StartPropConfEnum.startSquare;
	}

	/// <summary>
	/// Compares the configured unlock level minus one with the player's highest level, so an
	/// unlockLv of 10 unlocks at CurrMaxLevel 9 or more.
	/// </summary>
	public bool IsStartPropUnlock(StartPropType curType, int curLv){
		StartPropConfEnum _type = ConvertToStartType(curType);
		int unlockLv =  (CommonConfig.Instance.GetStartPropValue(_type.ToString(), KeyStartPropConfEnum.unlockLv.ToString())) - 1;
		if(GameManager.Instance.User.CurrMaxLevel >= unlockLv){
			return true;
		}
		return false;
	}


	/// <summary>
	/// Returns the configured unlock level without the minus-one offset that IsStartPropUnlock
	/// applies.
	/// </summary>
	public int startPropUnlockLevel(StartPropType curType){
		StartPropConfEnum _type = ConvertToStartType(curType);
		int unlockLv =  (CommonConfig.Instance.GetStartPropValue(_type.ToString(), KeyStartPropConfEnum.unlockLv.ToString()));
		return unlockLv;
	}

	/// <summary>
	/// Rebuilds the level tables. Ids above 100000 up to 110000 are bonus levels and are checked
	/// first. Other ids are kept only up to CommonConfig.maxOpenedLevel, so with a max of 100,
	/// level 120 is dropped. A duplicate regular id makes Dictionary.Add throw.
	/// </summary>
	public void ParseLevels(MTJSONObject json) {
		Dictionary<string, MTJSONObject> jsonData = json.dict;
		
		_levelsMap = new Dictionary<int, LevelConfig>();
		_levelIdList = new List<int> ();
		List<MTJSONObject> levelJsons = jsonData["levels"].list;
		List<LevelConfig> bonusLvList = new List<LevelConfig> ();
		for (int i = 0, imax = levelJsons.Count; i < imax; ++i) {
			LevelConfig lc = new LevelConfig(levelJsons[i].dict);
			if (lc.id > 1000*100 && lc.id <= 1100*100) {
				bonusLvList.Add (lc);
			} else if (lc.id <= CommonConfig.maxOpenedLevel) {
				_levelsMap.Add (lc.id, lc);
				_levelIdList.Add(lc.id); 
			}
		}
		bonusLevel = bonusLvList.ToArray ();
		_levelIdList.Sort ();
	}
	
	/// <summary>
	/// Looks in the regular map first, then scans bonus levels from the end, so a later duplicate
	/// bonus id wins. Returns null if neither has the level.
	/// </summary>
	public LevelConfig GetLevel(int level) {
		if (_levelsMap != null && _levelsMap.ContainsKey(level)) {
			return _levelsMap[level];
		} else if (bonusLevel != null) {
			for ( int ii = bonusLevel.Length-1; ii >= 0; --ii) {
				if (bonusLevel [ii].id == level) {
					return bonusLevel [ii];
				}
			}
		}
		return null;
	}

	public LevelConfig[] GetBonusLevelList(){
		return bonusLevel;
	}
	
	/// <summary>
	/// Appends to _levelBgConfig without clearing it, so a second call adds duplicates after the
	/// first set.
	/// </summary>
	public void ParseMaps(MTJSONObject json) {
		Dictionary<string, MTJSONObject> jsonData = json.dict;
		
		List<MTJSONObject> levelBgConfigJsons = jsonData["level_bg"].list;
		for (int i = 0, imax = levelBgConfigJsons.Count; i < imax; ++i)
			_levelBgConfig.Add(new LevelBgConfig(levelBgConfigJsons[i].dict));
	}

	/// <summary>
	/// The first zone containing the level wins; levels in no zone use background 1.
	/// </summary>
	public int GetLevelBg(int lv){
		for (int i = 0; i < _levelBgConfig.Count; i++) {
			if (_levelBgConfig [i].InCurrentZone (lv)) {
				return _levelBgConfig[i].id;
			}
		}
		return 1;
	}


	public bool GetOptMemory()
	{
		return UnityEngine.SystemInfo.systemMemorySize <= 512;
	}

	public string GetSpineElementResName()
	{
		return "Level/Elements/SpineElements";
	}


	
	public static float DIR_INTERVAL = 20f;
	public static float TIME_CHANGE = 30f;
	public static float HINT_INTERVAL = 5f;
	

	public static bool MATCH_FOURSQUARE = false;

	public static bool MATCH_DYE_BOMB = false;

}
