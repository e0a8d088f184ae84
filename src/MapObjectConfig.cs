/*
 * A lazily created single instance holds the map object settings read from the "ObjectConfig" game
 * config. Init clears the table, takes the first top-level node and builds one MapObjectItem per
 * child key from its task lists and string fields. It logs an error when the config is missing or
 * empty, has other than one root, or an item's show and hide lists differ in length. After Init,
 * GetItem looks up entries by key. GetObjectPoolObjConfigs turns each entry with an area id into a
 * one-object asset-bundle pool entry for the current user's skin.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 地图物件（建筑物，HopEnv环境物件，日常物件）。
/// </summary>
public class MapObjectConfig
{
	private static MapObjectConfig _instance;
	/// <summary>
	/// Filled only by Init, keyed by the child keys of the config's first root node.
	/// </summary>
	private Dictionary<string, MapObjectItem> _items = new Dictionary<string, MapObjectItem> ();

	private MapObjectConfig ()
	{
	}

	public static MapObjectConfig Current {
		get {
			if (_instance == null) {
				_instance = new MapObjectConfig ();
			}
			return _instance;
		}
	}

	public List<GameObjectPoolManager.PoolObjConfig> GetObjectPoolObjConfigs ()
	{
		// The skin is chosen for the GameManager's user.
		UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
		List<GameObjectPoolManager.PoolObjConfig> configs = new List<GameObjectPoolManager.PoolObjConfig> ();
		foreach (KeyValuePair<string, MapObjectItem> pair in _items) {
			// Items without an area id get no pool entry.
			if (!string.IsNullOrEmpty (pair.Value.areaId)) {
				GameObjectPoolManager.PoolObjConfig config = new GameObjectPoolManager.PoolObjConfig ();
				config.path = pair.Value.SkinPath (pair.Value.Skin (user));
				config.countConfig = 1;
				config.countReal = 1;
				config.resource = PoolObjectResource.AssetsBundle;
				configs.Add (config);
			}
		}
		return configs;
	}

	public Dictionary<string, MapObjectItem>.KeyCollection GetItemKeys ()
	{
		return _items.Keys;
	}

	public MapObjectItem GetItem (string key)
	{
		// An unknown key gives null rather than throwing; a null key makes ContainsKey throw.
		if (_items.ContainsKey (key)) {
			return _items [key];
		}
		return null;
	}

	public void Init ()
	{
		_items.Clear ();

		string name = "ObjectConfig";
		Dictionary<string, MTJSONObject> nodes = null;
		if (nodes == null) {
			nodes = QuabeRex.Singleton<GameConfig>.Instance.GetConfig (name).dict;
		}	
		if (nodes != null) {

			// This only logs; with several roots the first one enumerated is still used.
			if (nodes.Count != 1) {
				MTDebug.LogError ("[MapObjectConfig] Init ObjectConfig should has only one object.");
			}

			{
				Dictionary<string, MTJSONObject>.Enumerator enumerator = nodes.GetEnumerator ();
				enumerator.MoveNext ();

				Dictionary<string, MTJSONObject> configNodes = enumerator.Current.Value.dict;
				if (configNodes.Count > 0) {
					enumerator = configNodes.GetEnumerator ();
					while (enumerator.MoveNext ()) {
						string key = enumerator.Current.Key;
						MTJSONObject node = enumerator.Current.Value;

						MapObjectItem item = new MapObjectItem (key);

						// Task ids are appended in array order.
						for (int i = 0; i < node ["active"].count; i++) {
							item.activeTasks.Add (node ["active"].Get (i).s);
						}
						for (int i = 0; i < node ["show"].count; i++) {
							item.showTasks.Add (node ["show"].Get (i).s);
						}
						for (int i = 0; i < node ["hide"].count; i++) {
							item.hideTasks.Add (node ["hide"].Get (i).s);
						}
						// Missing string fields become empty strings.
						item.areaId = node.GetString ("areaId", string.Empty);
						item.skinId = node.GetString ("skinId", string.Empty);
						item.clickAnim = node.GetString ("clickAnim", string.Empty);
						item.clickPointId = node.GetString ("clickPoint", string.Empty);
						item.clickSound = node.GetString ("clickSound", string.Empty);
						item.skinAnim = node.GetString ("skinAnim", string.Empty);

						// Show and hide tasks are read in pairs; a mismatch is only logged and the
						// item is still added.
						if (item.showTasks.Count != item.hideTasks.Count) {
							MTDebug.LogError ("[MapObjectConfig] Init item.showTasks.Count != item.hideTasks.Count. item = " + item.ToString ());
						}
						_items.Add (key, item);
					}
				} else {
					MTDebug.LogError ("[MapObjectConfig] Init ObjectConfig has no items.");
				}
			}
		} else {
			MTDebug.LogError ("[MapObjectConfig] Init ObjectConfig is null");
		}
	}

	public void DebugInfo ()
	{
		Dictionary<string, MapObjectItem>.Enumerator enumerator = _items.GetEnumerator ();
		while (enumerator.MoveNext()) {
		}
	}
}
