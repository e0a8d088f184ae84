using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads one missing asset of AssetBundleManager from the bundle server to its local file;
/// AssetBundleManager polls it with Update every frame. A failed download keeps its asset, error
/// and state (AssetBundleManager.ERROR_NETWORK or ERROR_DISK) until Start retries it or Reset
/// frees the downloader.
/// </summary>
public class AssetDownloader
{
	AssetInfo _asset;
	string _url;
	string _path;
	WWW _www;
	int _bytesDownloaded;
	bool _complete;
	string _error;
	int _state;

	public AssetInfo asset {
		get { return _asset; }
	}

	public int bytesDownloaded {
		get { return _bytesDownloaded; }
	}

	public bool complete {
		get { return _complete; }
	}

	public bool downloading {
		get { return _www != null; }
	}

	public string error {
		get { return _error; }
	}

	public bool idle {
		get { return _asset == null; }
	}

	public int state {
		get { return _state; }
	}

	public void StartNew(AssetInfo asset, string url, string path) {
		Reset();
		_asset = asset;
		_url = url;
		_path = path;
		Start();
	}

	public void Start() {
		if (_www != null) {
			_www.Dispose();
		}
		_bytesDownloaded = 0;
		_complete = false;
		_error = null;
		_state = 0;
		_www = new WWW(_url);
	}

	public void Update() {
		if (_www == null) {
			return;
		}
		_bytesDownloaded = _www.bytesDownloaded;
		if (!_www.isDone) {
			return;
		}
		WWW www = _www;
		_www = null;
		if (!string.IsNullOrEmpty(www.error)) {
			_error = www.error;
			_state = AssetBundleManager.ERROR_NETWORK;
		} else {
			string tempPath = _path + ".tmp";
			try {
				File.WriteAllBytes(tempPath, www.bytes);
				File.Move(tempPath, _path, true);
				_asset.exists = true;
				_complete = true;
			} catch (Exception e) {
				_error = e.Message;
				_state = AssetBundleManager.ERROR_DISK;
			}
		}
		www.Dispose();
	}

	public void Reset() {
		if (_www != null) {
			_www.Dispose();
			_www = null;
		}
		_asset = null;
		_url = null;
		_path = null;
		_bytesDownloaded = 0;
		_complete = false;
		_error = null;
		_state = 0;
	}
}
