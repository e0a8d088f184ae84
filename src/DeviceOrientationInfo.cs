using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Watches the screen shape and tells listeners (with the new isLandscape) when it turns
/// between portrait and landscape. Made on first use on its own GameObject kept across scenes.
/// </summary>
public class DeviceOrientationInfo : MonoBehaviour
{
    [Serializable]
    public class OrientationChangedEvent : UnityEvent<bool>
    {
    }

    private static DeviceOrientationInfo _instance;

    public readonly OrientationChangedEvent orientationChanged = new OrientationChangedEvent();

    private bool _isLandscape;

    public static DeviceOrientationInfo instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("DeviceOrientationInfo");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DeviceOrientationInfo>();
            }
            return _instance;
        }
    }

    public bool isLandscape
    {
        get { return _isLandscape; }
    }

    private void Awake()
    {
        _isLandscape = Screen.width > Screen.height;
    }

    private void Update()
    {
        bool landscape = Screen.width > Screen.height;
        if (landscape != _isLandscape)
        {
            _isLandscape = landscape;
            orientationChanged.Invoke(landscape);
        }
    }
}
