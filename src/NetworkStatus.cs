/*
 * Polls a time endpoint to judge connectivity and keep a server clock. A request starts on Awake,
 * when the app resumes from pause, and checkInterval seconds after each reply. A change in
 * connectivity or in reachability type is broadcast through EventManager under the two event names
 * declared at the top.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;

public class NetworkStatus : QuabeRex.Singleton<NetworkStatus> {
    public static string ConnectivityChange = "NetworkStatusConnectivityChange";
	public static string ConnectTypeChange = "NetworkStatusConnectTypeChange";

    public string gameServerTimeUrl = "https://time-api.example/time";
    public float checkInterval = 5f;

	private long _serverTime = -1;
	private float _serverTimeUpdateTime = 0f;
	/// <summary>
	/// Countdown to the next poll. A value of -1 marks a request in flight, so UpdateInfo ignores
	/// further calls; 0 means idle with no poll scheduled.
	/// </summary>
	private float _checkTimeCount = 0f;

	private NetworkStatusConnectType _currNetConnType = NetworkStatusConnectType.Unknow;

	/// <summary>
	/// 服务器时间戳，单位为秒
	/// </summary>
	/// <value>The server time.</value>
	public long ServerTime {
		get {
			if (_serverTime == -1) return -1;
            // The stored timestamp advances by whole seconds of real time since it was fetched.
            // For example, a value of 1000 fetched at 10.0 s and read at 13.7 s returns 1003.
            return _serverTime + (int)(Time.realtimeSinceStartup - _serverTimeUpdateTime);
		}
	}

    public bool IsConnectivity {
        get {
            // Connected means the last request returned a parseable positive timestamp.
            return _serverTime > 0;
        }
    }

    public bool IsConnectivityWithFailedNotice() {
        if (IsConnectivity) {
            return true;
        } else {
            PopupPanelManager.Current.ShowNetworkDisconnectivityBox();
            return false;
        }
    }

    public void UpdateInfo() {
        if (_checkTimeCount < 0) return;

        StartCoroutine(UpdateServerTime());
    }

    public NetworkStatusConnectType ConnectType {
        get {
            return _currNetConnType;
        }
    }

	private void Awake() {
		UpdateInfo();
	}

	private void Update() {
		if (_checkTimeCount > 0) {
			_checkTimeCount -= Time.deltaTime;

			if (_checkTimeCount <= 0) {
				_checkTimeCount = 0;

				UpdateInfo();
			}
		}
	}

	void OnApplicationPause(bool pause) {
		if (!pause) {
			UpdateInfo();
		}
	}

	private void UpdateConnectType() {
		NetworkStatusConnectType newNetType = NetworkStatusConnectType.Unknow;

		// Local area network maps to Wifi and carrier data to CarrierData; anything else,
		// including unreachable, stays Unknow.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			newNetType = NetworkStatusConnectType.Wifi;
		} else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			newNetType = NetworkStatusConnectType.CarrierData;
		}

		if (newNetType != _currNetConnType) {
			_currNetConnType = newNetType;

            EventManager.ExecuteEvent(ConnectTypeChange);
		}
	}

    private IEnumerator UpdateServerTime() {
		_checkTimeCount = -1;
        UnityWebRequest www = UnityWebRequest.Get(gameServerTimeUrl);
        yield return www.Send();

        bool before = IsConnectivity;

        // A failed request or a non-numeric body resets the time to -1, which IsConnectivity reads
        // as disconnected.
        if (!www.isError && long.TryParse(www.downloadHandler.text, out _serverTime)) {
            _serverTimeUpdateTime = Time.realtimeSinceStartup;
        }
        else {
            _serverTime = -1;
        }

		_checkTimeCount = checkInterval;

        // before was read prior to overwriting _serverTime, so the event fires only when
        // connectivity actually changed.
        if (before != IsConnectivity) {
            EventManager.ExecuteEvent(ConnectivityChange);
        }

        UpdateConnectType();
    }
}
