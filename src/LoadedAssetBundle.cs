using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An asset bundle AssetBundleManager has loaded, with the tags (asset paths, scene paths or custom
/// tags) of what still uses it. Once its last tag is removed it can be unloaded.
/// </summary>
public class LoadedAssetBundle
{
	public readonly AssetBundle bundle;
	HashSet<string> _tags = new HashSet<string>();

	public LoadedAssetBundle(string name, AssetBundle bundle, string tag) {
		this.bundle = bundle;
		if (tag != null) {
			_tags.Add(tag);
		}
	}

	public bool unloadable {
		get { return _tags.Count == 0; }
	}

	public void AddTag(string tag) {
		_tags.Add(tag);
	}

	public void RemoveTag(string tag) {
		_tags.Remove(tag);
	}
}
