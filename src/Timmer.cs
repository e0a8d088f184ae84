/*
 * Keeps a process-wide local clock, localTimeStamp, in UTC seconds, which the cooldown buttons
 * read. One instance survives scene loads, and any later copy destroys itself. The clock is seeded
 * from the device's UTC time, advanced by unscaled frame time, and reseeded on the first frame
 * after each pause or resume.
 */
using QuabeRex;
using UnityEngine;

/// <summary>
/// 缓存服务器的时间定时器
/// </summary>
public class Timmer : MonoBehaviour
{
    public static Timmer instance;
    public static double localTimeStamp = -1;

    /// <summary>
    /// Foreground play time in scaled seconds, so it does not advance while Time.timeScale is 0.
    /// </summary>
    public static float gameForegroundTime;
    private const float GET_SERVER_TIME_INTERNAL = 30;
    private float realtimeSeconds = -1;
    private float realTimeBeginPoint = -1;
    private float _getServerTimeDelay;
    private bool _firstFrameAfterPause = false;
    
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        gameForegroundTime = 0;
        DontDestroyOnLoad(gameObject);

        localTimeStamp = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
    }

    void Update()
    {
        if (_firstFrameAfterPause)
        {
            _firstFrameAfterPause = false;
            localTimeStamp = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        }
        else
        {
            // Using the unscaled delta keeps the clock moving at real speed whatever the time
            // scale is.
            localTimeStamp += Time.unscaledDeltaTime;
        }
        
        gameForegroundTime += Time.deltaTime;
        _getServerTimeDelay -= Time.deltaTime;
        if (realtimeSeconds > 0 && Time.deltaTime > 0)
        {
            realtimeSeconds += Time.deltaTime;
        }
        if (_getServerTimeDelay <= 0)
        {
            _getServerTimeDelay = GET_SERVER_TIME_INTERNAL;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Unity calls this on both pause and resume. Either way, the next Update reads the UTC
        // clock again instead of adding frame time.
        _firstFrameAfterPause = true;
        _getServerTimeDelay = 0;
    }

    void GetServerTime()
    {
        GameServerHelper.Instance.GetRealTime((www) => {
            int timeStamp;
            if (string.IsNullOrEmpty(www.error) && int.TryParse(www.text, out timeStamp))
            {
                realtimeSeconds = timeStamp;
                _getServerTimeDelay = float.MaxValue;

                realTimeBeginPoint = Time.realtimeSinceStartup;
            }
            else
            {
                _getServerTimeDelay = GET_SERVER_TIME_INTERNAL;
                realTimeBeginPoint = -1;
                realtimeSeconds = -1;
            }
        });
    }
}
