using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityDebug = UnityEngine.Debug;

public class AssetBundleManager : Singleton<AssetBundleManager>
{
	public const string BUNDLE_RESOURCES_FOLDER = "/AbResources/";
	public const string VERSIONS_JSON_FILE_NAME = "versions.json.txt";
	public const string ASSETS_JSON_FILE_NAME = "assets.json.txt";
	public const string PACK_ASSETS_JSON_FILE_NAME = "pack_assets.json.txt";
	public const string DEPENDENCIES_JSON_FILE_NAME = "dependencies.json.txt";

	public const string EVENT_DOWNLOAD_MISSING_ASSETS_START = "AssetBundleManager.DownloadMissingAssetsStart";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_STOPPED = "AssetBundleManager.DownloadMissingAssetsStopped";
	public const string EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE = "AssetBundleManager.DownloadMissingAssetComplete";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_FAILED = "AssetBundleManager.DownloadMissingAssetsFailed";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_PROGRESS = "AssetBundleManager.DownloadMissingAssetsProgress";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_COMPLETE = "AssetBundleManager.DownloadMissingAssetsComplete";

	public const int ERROR_NETWORK = 1;
	public const int ERROR_DISK = 2;

	AssetBundleManager()
	{
	}

	string platform {
		get {
			string ret = "null";
#if UNITY_ANDROID
			ret = "Android";
#elif UNITY_IPHONE
			ret = "iOS";
#else
			ret = "PC";
#endif
			return ret;
		}
	}

	string _serverAssetsUrl;
	public string serverAssetsUrl {
		get { return _serverAssetsUrl; }
		set {
			if (!string.IsNullOrEmpty(value)) {
				if (!value.EndsWith("/")) {
					value += "/";
				}
				if (_serverAssetsUrl != value) {
					_serverAssetsUrl = value;
				}
			}
		}
	}

	string _localAssetsPath;
	public string localAssetsPath {
		get { return _localAssetsPath; }
		set {
			if (!string.IsNullOrEmpty(value)) {
				if (_localAssetsPath != value) {
					_localAssetsPath = value;
				}
			}
		}
	}

	int _maxAssetDownloaders = 2;
	public int maxAssetDownloaders {
		get { return _maxAssetDownloaders; }
		set {
			value = Mathf.Max(1, value);
			if (_maxAssetDownloaders != value) {
				_maxAssetDownloaders = value;
			}
		}
	}

	public bool isDownloadingMissingAssets {
		get { return _isDownloadingMissingAssets; }
	}

	bool _onlyUserSpecified = true;
	public bool onlyUserSpecified {
		get { return _onlyUserSpecified; }
		set {
			if (value != _onlyUserSpecified) {
				_onlyUserSpecified = value;
				if (_onlyUserSpecified) {
					StopDownloadMissingAssets(true);
				}
			}
		}
	}

	void Awake()
	{
		_serverAssetsUrl = "http://localhost:8000/" + platform + "/";
		_localAssetsPath = Path.Combine(Application.persistentDataPath, "Assets");
	}

	void Update()
	{
		if (_isDownloadingMissingAssets) {
			DownloadingMissingAssets();
		}
	}

	public void Init(string policyName, string serverAssetsUrl = null, string localAssetsPath = null, Action<int> onInited = null) {
		this.serverAssetsUrl = serverAssetsUrl;
		this.localAssetsPath = localAssetsPath;
		_onInited = onInited ?? OnInitedDef;

		StartCoroutine(CheckInstall(delegate(bool installed) {
			StartCoroutine(DoInit(policyName));
		}));
	}

	private string _updatesPath;
	List<string> _deleteAssets;
	List<UpdateInfo> _updates;
	List<UpdateInfo> _dlUpdates;
	int _totalDlSize = 0;

	Action<int, int> _onUpdatesChecked;  //参数1：retCode（0：OK，-1：获取版本失败，-2：获取资源列表失败），参数2：下载大小
	Action<float> _onUpdatesDownloading;  //参数1：下载进度
	Action<int, int, int> _onUpdatesDownloaded;  //参数1：retCode（0：OK，>0：下载失败），参数2：下载总个数，参数3：下载总大小
	Action<int, int, int> _onUpdatesInstalled;  //参数1：retCode（0：OK，-1：update files not downloaded），参数2：删除文件个数，参数3：拷贝文件个数

	public bool HasMissingAssets(bool isBundle, params string[] assetNames) {
		if (assetNames.Length > 0) {
			for (int i = 0, l = assetNames.Length; i < l; ++i) {
				string bundleName = isBundle ? assetNames[i] : (GetAssetBundleName(assetNames[i]) ?? GetSceneBundleName(assetNames[i]));
				if (bundleName != null) {
					if (!_assets[bundleName].exists) { //自己
						return true;
					}
					MTJSONObject deps = _dependencies["bundles"][bundleName];
					if (deps != null) { //依赖资源
						for (int j = 0, k = deps.count; j < k; ++j) {
							if (!_assets[deps[j].s].exists) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		return _missingAssets.Count > 0;
	}

	public int GetMissingAssetsBytesTotal(bool isBundle, params string[] assetNames) {
		if (assetNames.Length > 0) {
			int total = 0;
			AssetInfo[] assets = GetMissingAssets(isBundle, assetNames);
			for (int i = 0, l = assets.Length; i < l; ++i) {
				total += assets[i].size;
			}
			return total;
		} else {
			return GetMissingAssetsBytesTotal(_onlyUserSpecified);
		}
	}

	public void SetMissingAssetsHighestPriority(bool isBundle, params string[] assetNames) {
		AssetInfo[] assets = GetMissingAssets(isBundle, assetNames);
		if (assets.Length > 0) {
			for (int i = 0, l = assets.Length; i < l; ++i) {
				_priorMissingAssets.Remove(assets[i]);
			}
			_priorMissingAssets.InsertRange(0, assets);
		}
	}

	public bool DownloadMissingAssets(bool isBundle, params string[] assetNames) {
		AssetInfo[] assets = GetMissingAssets(isBundle, assetNames);
		if (assets.Length > 0) {
			for (int i = 0, l = assets.Length; i < l; ++i) {
				if (!_userMissingAssets.Contains(assets[i])) {
					_userMissingAssets.Add(assets[i]);
				}
			}
			StartDownloadMissingAssets(_onlyUserSpecified);
			return true;
		}
		return false;
	}

	public void StartDownloadMissingAssets(bool onlyUserSpecified) {
		this.onlyUserSpecified = onlyUserSpecified;
		if (_isDownloadingMissingAssets) {
			return;
		}
		if (_userMissingAssets.Count > 0 || (!_onlyUserSpecified && _missingAssets.Count > 0)) {
			_isDownloadingMissingAssets = true;
			_lastDlProgressInt = -1;
			EventManager.ExecuteEvent<bool>(EVENT_DOWNLOAD_MISSING_ASSETS_START, _onlyUserSpecified);
		}
	}

	public void StopDownloadMissingAssets(bool excludeUserSpecified) {
		if (!_isDownloadingMissingAssets) {
			return;
		}
		_isDownloadingMissingAssets = excludeUserSpecified;
		int count = 0;
		for (int i = 0, l = _assetDownloaders.Count; i < l; ++i) {
			AssetDownloader downloader = _assetDownloaders[i];
			if (downloader.asset != null) {
				if (!excludeUserSpecified || !_userMissingAssets.Contains(downloader.asset)) {
					downloader.Reset();
					++count;
				}
			}
		}
		if (count > 0) {
			EventManager.ExecuteEvent<bool>(EVENT_DOWNLOAD_MISSING_ASSETS_STOPPED, excludeUserSpecified);
		}
	}

	public int GetMissingAssetsBytesTotal(bool onlyUserSpecified) {
		int total = 0;
		List<AssetInfo> missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		for (int i = 0, l = missingAssets.Count; i < l; ++i) {
			total += missingAssets[i].size;
		}
		return total;
	}

	public int GetMissingAssetsBytesDownloaded(bool onlyUserSpecified) {
		int ret = 0;
		List<AssetInfo> missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		for (int i = 0, l = missingAssets.Count; i < l; ++i) {
			if (missingAssets[i].exists) {
				ret += missingAssets[i].size;
			}
		}
		for (int i = 0, l = _assetDownloaders.Count; i < l; ++i) {
			AssetDownloader downloader = _assetDownloaders[i];
			if (downloader.downloading) {
				if (!onlyUserSpecified || missingAssets.Contains(downloader.asset)) {
					ret += downloader.bytesDownloaded;
				}
			}
		}
		return ret;
	}

	public int GetMissingAssetsBytesDownloaded() {
		return GetMissingAssetsBytesDownloaded(_onlyUserSpecified);
	}

	public void CheckUpdates(Action<int, int> onUpdatesChecked) {
		_onUpdatesChecked = onUpdatesChecked ?? OnUpdatesCheckedDef;
		StartCoroutine(CheckVersions());
	}

	public void DownloadUpdates(Action<float> onUpdatesDownloading, Action<int, int, int> onUpdatesDownloaded) {
		_onUpdatesDownloading = onUpdatesDownloading ?? OnUpdatesDownloadingDef;
		_onUpdatesDownloaded = onUpdatesDownloaded ?? OnUpdatesDownloadedDef;

		if (_dlUpdates != null && _dlUpdates.Count > 0) {
			StartCoroutine(DownloadingUpdates());
		} else {
			InvokeOnUpdatesDownloaded(0, 0, 0);
		}
	}

	public void InstallUpdates(Action<int, int, int> onUpdatesInstalled) {
		_onUpdatesInstalled = onUpdatesInstalled ?? OnUpdatesInstalledDef;

		if (_dlUpdates != null && _dlUpdates.Count > 0) {
			InvokeOnUpdatesInstalled(-1, 0, 0);
			return;
		}

		_dlUpdates = null;
		_totalDlSize = 0;

		int deleteCount = 0, updateCount = 0;
		if (_deleteAssets != null) {
			for (int i = 0, l = _deleteAssets.Count; i < l; ++i) {
				string delFile = GetCurrentAssetFile(_deleteAssets[i]);
				if (File.Exists(delFile)) {
					File.Delete(delFile);
					++deleteCount;
				}
			}
			_deleteAssets = null;
		}

		if (_updates != null) {
			for (int i = 0, l = _updates.Count; i < l; ++i) {
				UpdateInfo updateInfo = _updates[i];
				string updFile = GetUpdateFile(updateInfo.dlName);
				string cpyFile = GetCurrentAssetFile(updateInfo.name);
				File.Copy(updFile, cpyFile, true);
				++updateCount;
			}
			File.Copy(GetUpdateFile(ASSETS_JSON_FILE_NAME), GetCurrentAssetFile(ASSETS_JSON_FILE_NAME), true);
			Directory.Delete(GetUpdateFile(null), true);
			_updatesPath = null;
			_updates = null;
		}

		InvokeOnUpdatesInstalled(0, deleteCount, updateCount);
	}

	private string GetUpdateFile(string assetName) {
		if (_updatesPath == null) {
			_updatesPath = Path.Combine(localAssetsPath, "Updates");
			if (!Directory.Exists(_updatesPath)) {
				Directory.CreateDirectory(_updatesPath);
			}
		}
		return string.IsNullOrEmpty(assetName) ? _updatesPath : CombineInFolder(_updatesPath, assetName);
	}

	private static string CombineInFolder(string folder, string assetName) {
		string fullFolder = Path.GetFullPath(folder);
		string fullPath = Path.GetFullPath(Path.Combine(fullFolder, assetName));
		string prefix = fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? fullFolder : fullFolder + Path.DirectorySeparatorChar;
		if (!fullPath.StartsWith(prefix, StringComparison.Ordinal)) {
			throw new ArgumentException("Asset name resolves outside its folder: " + assetName);
		}
		return Path.Combine(folder, assetName);
	}

	void OnUpdatesCheckedDef(int retCode, int totalDlSize) { }

	void InvokeOnUpdatesChecked(int retCode, int totalDlSize) {
		if (_onUpdatesChecked != null) {
			Action<int, int> onUpdatesChecked = _onUpdatesChecked;
			_onUpdatesChecked = null;
			onUpdatesChecked(retCode, totalDlSize);
		}
	}

	void OnUpdatesDownloadingDef(float progress) { }

	void OnUpdatesDownloadedDef(int retCode, int totalCount, int totalSize) { }

	void InvokeOnUpdatesDownloaded(int retCode, int totalCount, int totalSize) {
		if (_onUpdatesDownloading != null) {
			_onUpdatesDownloading = null;
		}
		if (_onUpdatesDownloaded != null) {
			Action<int, int, int> onUpdatesDownloaded = _onUpdatesDownloaded;
			_onUpdatesDownloaded = null;
			onUpdatesDownloaded(retCode, totalCount, totalSize);
		}
	}

	void OnUpdatesInstalledDef(int retCode, int deleteCount, int updateCount) { }

	void InvokeOnUpdatesInstalled(int retCode, int deleteCount, int updateCount) {
		if (_onUpdatesInstalled != null) {
			Action<int, int, int> onUpdatesInstalled = _onUpdatesInstalled;
			_onUpdatesInstalled = null;
			onUpdatesInstalled(retCode, deleteCount, updateCount);
		}
	}

	Dictionary<string, AssetInfo> _assets;
	HashSet<string> _packAssets;
	MTJSONObject _dependencies;
	Dictionary<string, string> _scenePaths;
	Dictionary<string, string> _abResPaths;

	List<AssetInfo> _missingAssets;  //缺失的资源列表
	List<AssetInfo> _userMissingAssets;  //用户指定的缺失资源列表
	List<AssetInfo> _priorMissingAssets;  //先下载会影响加载的缺失资源列表
	List<AssetDownloader> _assetDownloaders;  //缺失资源下载器列表
	HashSet<AssetInfo> _downloadingAssets;  //正在下载的缺失资源列表
	bool _isDownloadingMissingAssets = false;  //是否正在下载缺失资源
	int _bytesDownloadedWhenError = -1;
	int _lastDlProgressInt = -1;

	Action<int> _onInited;

	IEnumerator CheckInstall(Action<bool> onInstallChecked) {
		MTJSONObject currAssetsJson = null;
		yield return LoadLocalJsonFile(GetLocalAssetFile(ASSETS_JSON_FILE_NAME), delegate(MTJSONObject json) {
			currAssetsJson = json;
		});
		MTJSONObject newAssetsJson = null;
		yield return LoadLocalJsonFile(GetUpdateFile(ASSETS_JSON_FILE_NAME), delegate(MTJSONObject json) {
			newAssetsJson = json;
		});

		bool installed = CheckAssets(currAssetsJson, newAssetsJson);

		if (onInstallChecked != null) {
			onInstallChecked(installed);
		}
	}

	IEnumerator CheckVersions() {
		MTJSONObject serverVersJson = null;
		yield return LoadServerJsonFile(serverAssetsUrl + VERSIONS_JSON_FILE_NAME, delegate(MTJSONObject json) {
			serverVersJson = json;
		});
		if (serverVersJson != null) {
			MTJSONObject currAssetsJson = null;
			yield return LoadLocalJsonFile(GetLocalAssetFile(ASSETS_JSON_FILE_NAME), delegate(MTJSONObject json) {
				currAssetsJson = json;
			});
			int currAssetVer = 0;
			if (currAssetsJson != null) {
				currAssetVer = currAssetsJson["version"].i;
			}

			string currAppVer = "1.6.0";
			int newAssetVer = 0;
			List<MTJSONObject> newVers = serverVersJson.list;
			for (int i = 0, l = newVers.Count; i < l; ++i) { //只允许从低到高升级
				newAssetVer = newVers[i]["version"].i;
				string minAppVer = newVers[i]["minAppVersion"].s;
				if (newAssetVer <= currAssetVer || CompAppVer(currAppVer, minAppVer) != -1) {
					break;
				}
			}
			if (newAssetVer > currAssetVer) {
				MTJSONObject newAssetsJson = null;
				yield return LoadLocalJsonFile(GetUpdateFile(ASSETS_JSON_FILE_NAME), delegate(MTJSONObject json) {
					if (json != null && json["version"].i == newAssetVer) {
						newAssetsJson = json;
					}
				});
				if (newAssetsJson == null) {
					yield return LoadServerJsonFile(serverAssetsUrl + newAssetVer + ASSETS_JSON_FILE_NAME, delegate(MTJSONObject json) {
						if (json != null) {
							FileUtil.WriteAllText(GetUpdateFile(ASSETS_JSON_FILE_NAME), MTJSON.Serialize(json));
							newAssetsJson = json;
						}
					}, false);
				}
				if (newAssetsJson != null) {
					CheckAssets(currAssetsJson, newAssetsJson);
					InvokeOnUpdatesChecked(0, _totalDlSize);
				} else {
					InvokeOnUpdatesChecked(-2, 0);
				}
			} else {
				InvokeOnUpdatesChecked(0, 0);
			}
		} else {
			InvokeOnUpdatesChecked(-1, 0);
		}
	}

	bool CheckAssets(MTJSONObject currAssetsJson, MTJSONObject newAssetsJson) {
		if (newAssetsJson == null ||
			(currAssetsJson != null && currAssetsJson["version"].i >= newAssetsJson["version"].i)) {
			return false;
		}
		Dictionary<string, int> currAssets = null;
		if (currAssetsJson != null) {
			currAssetsJson = currAssetsJson["assets"];
			currAssets = new Dictionary<string, int>(currAssetsJson.count);
			for (int i = 0, l = currAssetsJson.count; i < l; ++i) {
				currAssets.Add(currAssetsJson[i]["name"].s, i);
			}
		} else {
			currAssets = new Dictionary<string, int>(0);
		}

		newAssetsJson = newAssetsJson["assets"];
		_updates = new List<UpdateInfo>();
		_dlUpdates = new List<UpdateInfo>();
		_totalDlSize = 0;
		for (int i = 0, l = newAssetsJson.count; i < l; ++i) {
			string assetName = newAssetsJson[i]["name"].s;
			string newHash = newAssetsJson[i]["hash"].s;
			int size = newAssetsJson[i]["size"].i;
			int j;
			if (currAssets.TryGetValue(assetName, out j)) {
				currAssets.Remove(assetName);
				string currHash = currAssetsJson[j]["hash"].s;
				if (currHash == newHash) {
					continue;
				}
			}
			string dlName = null;
			int pos = assetName.LastIndexOf('.') + 1;
			if (pos > 0) {
				dlName = assetName.Substring(0, pos) + newHash + assetName.Substring(pos - 1);
			} else {
				dlName = assetName + "." + newHash;
			}
			int dlSize = 0;
			FileInfo file = new FileInfo(GetUpdateFile(dlName));
			if (file.Exists && file.Length == size) {
				dlSize = size;
			}
			UpdateInfo updateInfo = new UpdateInfo(assetName, dlName, size, dlSize);
			_updates.Add(updateInfo);
			if (!updateInfo.dlComplete) {
				_dlUpdates.Add(updateInfo);
				_totalDlSize += size;
			}
		}
		_deleteAssets = new List<string>(currAssets.Count);
		foreach (string assetName in currAssets.Keys) {
			_deleteAssets.Add(assetName);
		}

		if (_updates.Count > 0 || _deleteAssets.Count > 0) {
			if (_dlUpdates.Count == 0) {
				InstallUpdates(null);
				return true;
			}
		}
		return false;
	}

	IEnumerator DownloadingUpdates() {
		int[] updates = new int[maxAssetDownloaders];
		WWW[] loaders = new WWW[maxAssetDownloaders];
		int nextUpdateIdx = 0;
		int errorCount = 0;
		int totalCount = 0;
		int totalSize = 0;
		while (true) {
			int loadingSize = 0;
			for (int i = 0, l = loaders.Length; i < l; ++i) {
				WWW loader = loaders[i];
				if (loader != null) {
					UpdateInfo updateInfo = _dlUpdates[updates[i]];
					if (!loader.isDone) {
						updateInfo.dlSize = loader.bytesDownloaded;
						loadingSize += updateInfo.dlSize;
					} else if (string.IsNullOrEmpty(loader.error)) {
						loaders[i] = null;
						_dlUpdates[updates[i]] = null;
						
						updateInfo.dlSize = loader.bytesDownloaded;
						File.WriteAllBytes(GetUpdateFile(updateInfo.dlName), loader.bytes);
						totalSize += updateInfo.dlSize;
						++totalCount;
					} else {
						loaders[i] = null;
						++errorCount;
					}
				}
			}

			_onUpdatesDownloading((float)(totalSize + loadingSize) / _totalDlSize);

			if (errorCount >= maxAssetDownloaders) {
				for (int i = 0, l = loaders.Length; i < l; ++i) {
					WWW loader = loaders[i];
					if (loader != null) {
						loader.Dispose();
					}
				}
				InvokeOnUpdatesDownloaded(ERROR_NETWORK, totalCount, totalSize);
				yield break;
			} else {
				if (totalCount < _dlUpdates.Count) {
					for (int i = 0, l = loaders.Length; i < l; ++i) {
						if (loaders[i] == null) {
							int tries = 0;
							while (nextUpdateIdx < _dlUpdates.Count && tries++ < _dlUpdates.Count) {
								UpdateInfo updateInfo = _dlUpdates[nextUpdateIdx];
								if (updateInfo != null && IsUpdateLoading(updates, loaders, nextUpdateIdx)) {
									updateInfo = null;
								}
								if (updateInfo != null) {
									updates[i] = nextUpdateIdx;
									loaders[i] = new WWW(serverAssetsUrl + updateInfo.dlName);
								}
								++nextUpdateIdx;
								if (nextUpdateIdx == _dlUpdates.Count && errorCount > 0) { //如果还有下载失败的，则重新下载
									nextUpdateIdx = 0;
								}
								if (updateInfo != null) {
									break;
								}
							}
						}
					}
				} else {
					_dlUpdates = null;
					_totalDlSize = 0;
					InvokeOnUpdatesDownloaded(0, totalCount, totalSize);
					yield break;
				}
			}
			yield return null;
		}
	}

	private static bool IsUpdateLoading(int[] updates, WWW[] loaders, int idx) {
		for (int j = 0, n = loaders.Length; j < n; ++j) {
			if (loaders[j] != null && updates[j] == idx) {
				return true;
			}
		}
		return false;
	}

	IEnumerator LoadServerJsonFile(string url, Action<MTJSONObject> onLoaded, bool disableCache = true) {
		if (disableCache) {
			url += "?t=" + TimeUtil.GetUTCTimestamp();
		}
		WWW www = new WWW(url);
		yield return www;
		MTJSONObject json = null;
		if (string.IsNullOrEmpty(www.error)) {
			json = MTJSON.Deserialize(www.text, true);
		}
		www.Dispose();
		onLoaded(json);
	}

	IEnumerator LoadLocalJsonFile(string file, Action<MTJSONObject> onLoaded) {
		string url = AssetManager.GetFileURL(file);
		WWW www = new WWW(url);
		yield return www;
		MTJSONObject json = null;
		if (string.IsNullOrEmpty(www.error)) {
			json = MTJSON.Deserialize(www.text, true);
		}
		www.Dispose();
		onLoaded(json);
	}

	IEnumerator LoadLocalFile(string file, Action<byte[]> onLoaded) {
		string url = AssetManager.GetFileURL(file);
		WWW www = new WWW(url);
		yield return www;
		byte[] bytes = null;
		if (string.IsNullOrEmpty(www.error)) {
			bytes = www.bytes;
		}
		www.Dispose();
		onLoaded(bytes);
	}

	//如果verA < verB，返回-1；相等返回0；大于返回1
	int CompAppVer(string verA, string verB) {
		string[] aN = verA.Split('.');
		string[] bN = verB.Split('.');
		for (int i = 0, l = Math.Max(aN.Length, bN.Length); i < l; ++i) {
			int a = i < aN.Length ? Int32.Parse(aN[i]) : 0;
			int b = i < bN.Length ? Int32.Parse(bN[i]) : 0;
			if (a != b) {
				return a > b ? 1 : -1;
			}
		}
		return 0;
	}

	public void LoadScene(string sceneName, string tag = null) {
		string scenePath = GetBundleScenePath(sceneName);
		string bundleName = GetSceneBundleName(scenePath, true);
		if (bundleName != null) {
			if (string.IsNullOrEmpty(tag)) {
				tag = scenePath;
			}
			LoadedAssetBundle loadedBundle = LoadAssetBundle(bundleName, tag);
			if (loadedBundle != null) {
				SceneManager.LoadScene(scenePath);
			}
		}
	}

	string GetBundleScenePath(string sceneName) {
		string scenePath = null;
		if (_scenePaths.TryGetValue(sceneName, out scenePath)) {
			return scenePath;
		}
		return sceneName;
	}

	string GetSceneBundleName(string sceneName, bool isPath = false) {
		string scenePath = isPath ? sceneName : GetBundleScenePath(sceneName);
		return _dependencies["scenes"].GetString(scenePath);
	}

	string GetBundleAssetFullPath(string assetPath) {
		string assetFullPath = null;
		if (_abResPaths.TryGetValue(assetPath, out assetFullPath)) {
			return assetFullPath;
		}
		return assetPath;
	}

	string GetAssetBundleName(string assetPath, bool isFullPath = false) {
		string assetFullPath = isFullPath ? assetPath : GetBundleAssetFullPath(assetPath);
		return _dependencies["assets"].GetString(assetFullPath);
	}

	public bool IsBundleAsset(string assetName) {
		return (GetAssetBundleName(assetName) ?? GetSceneBundleName(assetName)) != null;
	}

	AssetInfo[] GetMissingAssets(bool isBundle, params string[] assetNames) {
		HashSet<AssetInfo> assetNameSet = new HashSet<AssetInfo>();
		for (int i = 0, l = assetNames.Length; i < l; ++i) {
			string bundleName = isBundle ? assetNames[i] : (GetAssetBundleName(assetNames[i]) ?? GetSceneBundleName(assetNames[i]));
			if (bundleName != null) {
				MTJSONObject deps = _dependencies["bundles"][bundleName];
				if (deps != null) { //依赖资源
					for (int j = 0, k = deps.count; j < k; ++j) {
						AssetInfo asset = _assets[deps[j].s];
						if (!asset.exists) {
							assetNameSet.Add(asset);
						}
					}
				}
				AssetInfo asset2 = _assets[bundleName];
				if (!asset2.exists) { //自己
					assetNameSet.Add(asset2);
				}
			}
		}
		AssetInfo[] missingAssets = new AssetInfo[assetNameSet.Count];
		assetNameSet.CopyTo(missingAssets);
		return missingAssets;
	}

	void DownloadingMissingAssets() {
		if (_userMissingAssets.Count == 0 && (_onlyUserSpecified || _missingAssets.Count == 0)) {
			StopDownloadMissingAssets(false);
			return;
		}

		_downloadingAssets.Clear();
		int readyCount = 0;
		int errorCount = 0;
		for (int i = 0, l = _assetDownloaders.Count; i < l; ++i) {
			AssetDownloader assetDownloader = _assetDownloaders[i];
			assetDownloader.Update();
			if (!string.IsNullOrEmpty(assetDownloader.error)) {
				if (assetDownloader.state == ERROR_DISK) {
					StopDownloadMissingAssets(false);
					EventManager.ExecuteEvent<int>(EVENT_DOWNLOAD_MISSING_ASSETS_FAILED, ERROR_DISK);
					return;
				} else {
					++errorCount;
				}
			} else if (assetDownloader.complete) {
				_priorMissingAssets.Remove(assetDownloader.asset);
				string assetName = assetDownloader.asset.name;
				assetDownloader.Reset();
				EventManager.ExecuteEvent<string>(EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, assetName);
			}
			if (assetDownloader.idle) {
				++readyCount;
			} else {
				_downloadingAssets.Add(assetDownloader.asset);
			}
		}

		int bytesDownloaded = GetMissingAssetsBytesDownloaded(_onlyUserSpecified);
		if (errorCount > 0) {
			if (_bytesDownloadedWhenError == -1) {
				_bytesDownloadedWhenError = bytesDownloaded;
			} else if (_bytesDownloadedWhenError != bytesDownloaded) {
				_bytesDownloadedWhenError = -1;
				for (int i = 0, l = _assetDownloaders.Count; i < l; ++i) {
					AssetDownloader assetDownloader = _assetDownloaders[i];
					if (!string.IsNullOrEmpty(assetDownloader.error)) {
						assetDownloader.Start();
					}
				}
			} else if (readyCount + errorCount == _assetDownloaders.Count) {
				StopDownloadMissingAssets(false);
				EventManager.ExecuteEvent<int>(EVENT_DOWNLOAD_MISSING_ASSETS_FAILED, ERROR_NETWORK);
				return;
			}
		}

		int totalBytes = GetMissingAssetsBytesTotal(_onlyUserSpecified);
		float progress = (float)bytesDownloaded / totalBytes;
		int progressInt = (int) (progress * 1000000);
		if (_lastDlProgressInt != progressInt) {
			_lastDlProgressInt = progressInt;
			EventManager.ExecuteEvent<float, int>(EVENT_DOWNLOAD_MISSING_ASSETS_PROGRESS, progress, totalBytes);
		}

		if (bytesDownloaded == totalBytes && readyCount == _assetDownloaders.Count) {
			_userMissingAssets.Clear();
			if (!_onlyUserSpecified) {
				_missingAssets.Clear();
			}
			StopDownloadMissingAssets(false);
			EventManager.ExecuteEvent<bool>(EVENT_DOWNLOAD_MISSING_ASSETS_COMPLETE, _onlyUserSpecified);
			return;
		}

		if (_assetDownloaders.Count > _maxAssetDownloaders) {
			for (int i = _assetDownloaders.Count - 1; i >= 0; --i) {
				AssetDownloader assetDownloader = _assetDownloaders[i];
				if (assetDownloader.idle) {
					_assetDownloaders.RemoveAt(i);
					if (_assetDownloaders.Count == _maxAssetDownloaders) {
						break;
					}
				}
			}
		} else if (_assetDownloaders.Count < _maxAssetDownloaders) {
			for (int i = 0, l = _maxAssetDownloaders - _assetDownloaders.Count; i < l; ++i) {
				_assetDownloaders.Add(new AssetDownloader());
			}
		}

		for (int i = 0, l = _assetDownloaders.Count; i < l; ++i) {
			AssetDownloader assetDownloader = _assetDownloaders[i];
			if (assetDownloader.idle) {
				AssetInfo assetInfo = null;
				for (int j = 0, k = _priorMissingAssets.Count; j < k; ++j) {
					AssetInfo prior = _priorMissingAssets[j];
					if (!prior.exists && !_downloadingAssets.Contains(prior) && (!_onlyUserSpecified || _userMissingAssets.Contains(prior))) {
						assetInfo = prior;
						break;
					}
				}
				if (assetInfo == null) {
					for (int j = 0, k = _userMissingAssets.Count; j < k; ++j) {
						AssetInfo userp = _userMissingAssets[j];
						if (!userp.exists && !_downloadingAssets.Contains(userp)) {
							assetInfo = userp;
							break;
						}
					}
				}
				if (assetInfo == null && !_onlyUserSpecified) {
					for (int j = 0, k = _missingAssets.Count; j < k; ++j) {
						AssetInfo other = _missingAssets[j];
						if (!other.exists && !_downloadingAssets.Contains(other)) {
							assetInfo = other;
							break;
						}
					}
				}
				if (assetInfo == null) {
					break;
				}
				string assetName = assetInfo.name;
				string assetHash = assetInfo.hash;
				string assetUrl = null;
				int pos = assetName.LastIndexOf('.') + 1;
				if (pos > 0) {
					assetUrl = assetName.Substring(0, pos) + assetHash + assetName.Substring(pos - 1);
				} else {
					assetUrl = assetName + "." + assetHash;
				}
				assetUrl = serverAssetsUrl + assetUrl;
				string assetPath = GetCurrentAssetFile(assetName);
				assetDownloader.StartNew(assetInfo, assetUrl, assetPath);
				_downloadingAssets.Add(assetInfo);
			}
		}
	}

	bool LocalAssetExists(string assetName, string hash = null) {
		if (_packAssets.Contains(assetName)) {
			return true;
		}
		string assetPath = GetCurrentAssetFile(assetName);
		if (File.Exists(assetPath)) {
			if (string.IsNullOrEmpty(hash) || hash == MTSecurity.Md5File(assetPath)) {
				return true;
			}
		}
		return false;
	}

	string GetLocalAssetFile(string assetName) {
		string assetPath = GetCurrentAssetFile(assetName);
		if (!File.Exists(assetPath)) {
			assetPath = GetPackAssetFile(assetName);
		}
		return assetPath;
	}

	private string _currentAssetsPath;
	string GetCurrentAssetFile(string assetName) {
		if (_currentAssetsPath == null) {
			_currentAssetsPath = Path.Combine(localAssetsPath, "Current");
			if (!Directory.Exists(_currentAssetsPath)) {
				Directory.CreateDirectory(_currentAssetsPath);
			}
		}
		return string.IsNullOrEmpty(assetName) ? _currentAssetsPath : CombineInFolder(_currentAssetsPath, assetName);
	}

	string GetPackAssetFile(string assetName) {
		return Path.Combine(Application.streamingAssetsPath, "AssetBundles/" + assetName);
	}

	IEnumerator ExtractPackAssets() {
		var packAssetEnum = _packAssets.GetEnumerator();
		while (packAssetEnum.MoveNext()) {
			string assetName = packAssetEnum.Current;
			string currAssetFile = GetCurrentAssetFile(assetName);
			if (!File.Exists(currAssetFile)) {
				yield return LoadLocalFile(GetPackAssetFile(assetName), delegate(byte[] bytes) {
					string tempAssetFile = currAssetFile + ".tmp";
					try {
						File.WriteAllBytes(tempAssetFile, bytes);
						File.Move(tempAssetFile, currAssetFile);
					} catch (Exception) {
					}
				});
			}
		}
	}

	Dictionary<string, LoadedAssetBundle> _loadedBundles = new Dictionary<string, LoadedAssetBundle>();
	Dictionary<string, List<Action<bool>>> _loadingScenes = new Dictionary<string, List<Action<bool>>>();
	Dictionary<string, List<Action<UnityEngine.Object>>> _loadingAssets = new Dictionary<string, List<Action<UnityEngine.Object>>>();

	LoadedAssetBundle LoadAssetBundle(string bundleName, string tag) {
		MTJSONObject deps = _dependencies["bundles"][bundleName];
		if (deps != null) {
			for (int i = 0, l = deps.count; i < l; ++i) {
				string depName = deps[i].s;
				LoadedAssetBundle dep = null;
				if (!_loadedBundles.TryGetValue(depName, out dep)) {
					AssetBundle depBundle = AssetBundle.LoadFromFile(GetLocalAssetFile(depName));
					if (depBundle == null) {
						return null;
					}
					dep = new LoadedAssetBundle(depName, depBundle, null);
					_loadedBundles.Add(depName, dep);
				}
				dep.AddTag(tag);
			}
		}
		LoadedAssetBundle loadedBundle = null;
		if (!_loadedBundles.TryGetValue(bundleName, out loadedBundle)) {
			AssetBundle bundle = AssetBundle.LoadFromFile(GetLocalAssetFile(bundleName));
			if (bundle == null) {
				return null;
			}
			loadedBundle = new LoadedAssetBundle(bundleName, bundle, null);
			_loadedBundles.Add(bundleName, loadedBundle);
		}
		loadedBundle.AddTag(tag);
		return loadedBundle;
	}

	IEnumerator LoadAssetBundleAsync(string bundleName, string tag) {
		MTJSONObject deps = _dependencies["bundles"][bundleName];
		if (deps != null) {
			for (int i = 0, l = deps.count; i < l; ++i) {
				string depName = deps[i].s;
				LoadedAssetBundle dep = null;
				if (!_loadedBundles.TryGetValue(depName, out dep)) {
					AssetBundleCreateRequest depBundleReq = AssetBundle.LoadFromFileAsync(GetLocalAssetFile(depName));
					yield return depBundleReq;
					if (!_loadedBundles.TryGetValue(depName, out dep)) {
						AssetBundle depBundle = depBundleReq.assetBundle;
						if (depBundle == null) {
							yield break;
						}
						dep = new LoadedAssetBundle(depName, depBundle, null);
						_loadedBundles.Add(depName, dep);
					}
				}
				dep.AddTag(tag);
			}
		}
		LoadedAssetBundle loadedBundle = null;
		if (!_loadedBundles.TryGetValue(bundleName, out loadedBundle)) {
			AssetBundleCreateRequest bundleReq = AssetBundle.LoadFromFileAsync(GetLocalAssetFile(bundleName));
			yield return bundleReq;
			if (!_loadedBundles.TryGetValue(bundleName, out loadedBundle)) {
				AssetBundle bundle = bundleReq.assetBundle;
				if (bundle == null) {
					yield break;
				}
				loadedBundle = new LoadedAssetBundle(bundleName, bundle, null);
				_loadedBundles.Add(bundleName, loadedBundle);
			}
		}
		loadedBundle.AddTag(tag);
	}

	public void LoadSceneAsync(string sceneName, Action<bool> onLoadDone = null, string tag = null) {
		string scenePath = GetBundleScenePath(sceneName);
		List<Action<bool>> onLoadDoneList = null;
		if (!_loadingScenes.TryGetValue(scenePath, out onLoadDoneList)) {
			onLoadDoneList = new List<Action<bool>>();
			_loadingScenes.Add(scenePath, onLoadDoneList);
		}
		if (onLoadDoneList.Count == 0) {
			StartCoroutine(DoLoadSceneAsync(scenePath, tag));
		}
		if (!onLoadDoneList.Contains(onLoadDone)) {
			onLoadDoneList.Add(onLoadDone);
		}
	}

	IEnumerator DoLoadSceneAsync(string scenePath, string tag = null) {
		string bundleName = GetSceneBundleName(scenePath, true);
		if (bundleName != null) {
			if (string.IsNullOrEmpty(tag)) {
				tag = scenePath;
			}
			yield return LoadAssetBundleAsync(bundleName, tag);
			LoadedAssetBundle loadedBundle = null;
			if (_loadedBundles.TryGetValue(bundleName, out loadedBundle)) {
				yield return SceneManager.LoadSceneAsync(scenePath);
				OnLoadSceneAsyncDone(scenePath, true);
				yield break;
			}
		}
		yield return null;
		OnLoadSceneAsyncDone(scenePath, false);
	}

	void OnLoadSceneAsyncDone(string scenePath, bool succ) {
		List<Action<bool>> onLoadDoneList = null;
		if (_loadingScenes.TryGetValue(scenePath, out onLoadDoneList)) {
			for (int i = 0, l = onLoadDoneList.Count; i < l; ++i) {
				if (onLoadDoneList[i] != null) {
					onLoadDoneList[i](succ);
				}
			}
			if (succ) {
				onLoadDoneList.Clear();
			} else {
				_loadingScenes.Remove(scenePath);
			}
		}
	}

	public T LoadAsset<T>(string assetPath, string tag = null) where T : UnityEngine.Object {
		string assetFullPath = GetBundleAssetFullPath(assetPath);
		string bundleName = GetAssetBundleName(assetFullPath, true);
		if (bundleName != null) {
			if (string.IsNullOrEmpty(tag)) {
				tag = assetFullPath;
			}
			LoadedAssetBundle loadedBundle = LoadAssetBundle(bundleName, tag);
			if (loadedBundle != null) {
				if (typeof(Component).IsAssignableFrom(typeof(T))) {
					return loadedBundle.bundle.LoadAsset<GameObject>(assetFullPath).GetComponent<T>();
				} else if (typeof(Texture2D).IsAssignableFrom(typeof(T))) {
					return loadedBundle.bundle.LoadAsset<Sprite>(assetFullPath).texture as T;
				} else {
					return loadedBundle.bundle.LoadAsset<T>(assetFullPath);
				}
			}
		}
		return null;
	}

	public void LoadAssetAsync<T>(string assetPath, Action<UnityEngine.Object> onLoadDone = null, string tag = null) where T : UnityEngine.Object {
		string assetFullPath = GetBundleAssetFullPath(assetPath);
		List<Action<UnityEngine.Object>> onLoadDoneList = null;
		if (!_loadingAssets.TryGetValue(assetFullPath, out onLoadDoneList)) {
			onLoadDoneList = new List<Action<UnityEngine.Object>>();
			_loadingAssets.Add(assetFullPath, onLoadDoneList);
		}
		if (onLoadDoneList.Count == 0) {
			StartCoroutine(DoLoadAssetAsync<T>(assetFullPath, tag));
		}
		if (!onLoadDoneList.Contains(onLoadDone)) {
			onLoadDoneList.Add(onLoadDone);
		}
	}

	IEnumerator DoLoadAssetAsync<T>(string assetFullPath, string tag = null) where T : UnityEngine.Object {
		string bundleName = GetAssetBundleName(assetFullPath, true);
		if (bundleName != null) {
			if (string.IsNullOrEmpty(tag)) {
				tag = assetFullPath;
			}
			yield return LoadAssetBundleAsync(bundleName, tag);
			LoadedAssetBundle loadedBundle = null;
			if (_loadedBundles.TryGetValue(bundleName, out loadedBundle)) {
				if (typeof(Component).IsAssignableFrom(typeof(T))) {
					AssetBundleRequest assetReq = loadedBundle.bundle.LoadAssetAsync<GameObject>(assetFullPath);
					yield return assetReq;
					OnLoadAssetAsyncDone(assetFullPath, (assetReq.asset as GameObject).GetComponent<T>());
				} else if (typeof(Texture2D).IsAssignableFrom(typeof(T))) {
					AssetBundleRequest assetReq = loadedBundle.bundle.LoadAssetAsync<Sprite>(assetFullPath);
					yield return assetReq;
					OnLoadAssetAsyncDone(assetFullPath, (assetReq.asset as Sprite).texture);
				} else {
					AssetBundleRequest assetReq = loadedBundle.bundle.LoadAssetAsync<T>(assetFullPath);
					yield return assetReq;
					OnLoadAssetAsyncDone(assetFullPath, assetReq.asset);
				}
				yield break;
			}
		}
		yield return null;
		OnLoadAssetAsyncDone(assetFullPath, null);
	}

	void OnLoadAssetAsyncDone(string assetFullPath, UnityEngine.Object asset) {
		List<Action<UnityEngine.Object>> onLoadDoneList = null;
		if (_loadingAssets.TryGetValue(assetFullPath, out onLoadDoneList)) {
			for (int i = 0, l = onLoadDoneList.Count; i < l; ++i) {
				if (onLoadDoneList[i] != null) {
					onLoadDoneList[i](asset);
				}
			}
			if (asset != null) {
				onLoadDoneList.Clear();
			} else {
				_loadingAssets.Remove(assetFullPath);
			}
		}
	}

	IEnumerator DoInit(string policyName) {
		string policyJsonFile = GetPackAssetFile(PACK_ASSETS_JSON_FILE_NAME);
		yield return LoadLocalJsonFile(policyJsonFile, delegate(MTJSONObject json) {
			if (json != null) {
				_packAssets = new HashSet<string>();
				using (var e = json.list.GetEnumerator()) {
					while (e.MoveNext()) {
						_packAssets.Add(e.Current.s);
					}
				}
			}
		});
		if (_packAssets == null) {
			InvokeOnInited(1);
			yield break;
		}

		string assetsJsonFile = GetLocalAssetFile(policyName + "-" + ASSETS_JSON_FILE_NAME);
		yield return LoadLocalJsonFile(assetsJsonFile, delegate(MTJSONObject json) {
			if (json != null) {
				List<MTJSONObject> assetList = json["assets"].list;
				_assets = new Dictionary<string, AssetInfo>(assetList.Count);
				_missingAssets = new List<AssetInfo>();
				_userMissingAssets = new List<AssetInfo>();
				_priorMissingAssets = new List<AssetInfo>();
				_assetDownloaders = new List<AssetDownloader>();
				_downloadingAssets = new HashSet<AssetInfo>();
				using (var e = assetList.GetEnumerator()) {
					while (e.MoveNext()) {
						MTJSONObject asset = e.Current;
						string name = asset["name"].s;
						int size = asset["size"].i;
						string hash = asset["hash"].s;
						bool exists = LocalAssetExists(name, hash);
						AssetInfo assetInfo = new AssetInfo(name, size, hash, exists);
						_assets.Add(name, assetInfo);
						if (!exists) {
							_missingAssets.Add(assetInfo);
						}
					}
				}
				string[] paths = Directory.GetFiles(GetCurrentAssetFile(null));
				for (int i = 0, l = paths.Length; i < l; ++i) {
					string assetName = Path.GetFileName(paths[i]);
					AssetInfo assetInfo = null;
					if (_packAssets.Contains(assetName) || !_assets.TryGetValue(assetName, out assetInfo) || !assetInfo.exists) {
						File.Delete(paths[i]);
					}
				}
			}
		});
		if (_assets == null) {
			InvokeOnInited(2);
			yield break;
		}

		string dependenciesJsonFile = GetLocalAssetFile(policyName + "-" + DEPENDENCIES_JSON_FILE_NAME);
		yield return LoadLocalJsonFile(dependenciesJsonFile, delegate(MTJSONObject json) {
			if (json != null) {
				_dependencies = json;
				_scenePaths = new Dictionary<string, string>(_dependencies["scenes"].count);
				using (var e = _dependencies["scenes"].dict.GetEnumerator()) {
					while (e.MoveNext()) {
						string scenePath = e.Current.Key;
						string leftPath = scenePath.Substring(scenePath.LastIndexOf('/') + 1);
						_scenePaths[leftPath] = scenePath;
					}
				}
				_abResPaths = new Dictionary<string, string>(_dependencies["assets"].count);
				using (var e = _dependencies["assets"].dict.GetEnumerator()) {
					while (e.MoveNext()) {
						string assetFullPath = e.Current.Key;
						int pos1 = assetFullPath.LastIndexOf(BUNDLE_RESOURCES_FOLDER);
						if (pos1 != -1) {
							pos1 += BUNDLE_RESOURCES_FOLDER.Length;
							int pos2 = assetFullPath.IndexOf('.', assetFullPath.LastIndexOf('/') + 1);
							if (pos2 == -1) {
								pos2 = assetFullPath.Length;
							}
							string assetPath = assetFullPath.Substring(pos1, pos2 - pos1);
							_abResPaths[assetPath] = assetFullPath;
						}
					}
				}
			}
		});
		if (_dependencies == null) {
			InvokeOnInited(3);
			yield break;
		}

		InvokeOnInited(0);
	}

	void InvokeOnInited(int retCode) {
		if (_onInited != null) {
			Action<int> onInited = _onInited;
			_onInited = null;
			onInited(retCode);
		}
	}

	void OnInitedDef(int retCode) { }

	IEnumerator UnloadUnusedAssets() {
		yield return Resources.UnloadUnusedAssets();
	}

	public void UnloadBundlesByTag(string tag, bool unloadAllLoadedObjects, bool isCustomTag = false) {
		if (!isCustomTag) {
			string assetFullPath = GetBundleAssetFullPath(tag);
			if (assetFullPath == tag) {
				assetFullPath = GetBundleScenePath(tag);
			}
			tag = assetFullPath;
		}
		List<string> toRemove = new List<string>(_loadedBundles.Count);
		using (Dictionary<string, LoadedAssetBundle>.Enumerator e = _loadedBundles.GetEnumerator()) {
			while (e.MoveNext()) {
				var pair = e.Current;
				string bundleName = pair.Key;
				LoadedAssetBundle loadedBundle = pair.Value;
				loadedBundle.RemoveTag(tag);
				if (loadedBundle.unloadable) {
					loadedBundle.bundle.Unload(unloadAllLoadedObjects);
					toRemove.Add(bundleName);
				}
			}
		}
		for (int i = 0, l = toRemove.Count; i < l; ++i) {
			_loadedBundles.Remove(toRemove[i]);
		}
	}

	public void UnloadAssetsByTag(string tag, bool isCustomTag = false) {
		UnloadBundlesByTag(tag, true, isCustomTag);
	}
}
