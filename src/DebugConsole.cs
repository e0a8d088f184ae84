/*
 * Debug overlay that is active only when debug display is enabled in config and the build is a
 * debug build. Every half second it rewrites one text with averaged frame rate, managed versus
 * used heap memory, the tracking ID, user info, iapStatus and the entries of currPopBox. The two
 * public static fields can be written without a reference to the instance.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

/// <summary>
/// 显示fps等 调试用
/// </summary>
public class DebugConsole : MonoBehaviour
{
    public static string iapStatus = string.Empty;
    public static List<string> currPopBox = new List<string>();

    [SerializeField]
    private Text fpsText;

    private float _updateInterval = 0.5f;
    private float _accum; // FPS accumulated over the interval
    private int _frames; // Frames drawn over the interval
    private float _timeLeft; // Left time for current interval

    private void Start()
    {
        gameObject.SetActive(ModelConfig.ShowDebug && Debug.isDebugBuild);
        _timeLeft = _updateInterval;
    }

    private void Update()
    {
        _timeLeft -= Time.deltaTime;
        // Sums each frame's instantaneous fps scaled by timeScale. For example, 30 frames of 1/60
        // s at timeScale 1 add 1800, which averages to 60 fps and 16.7 ms below.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;

        // Interval ended - update GUI text and start new interval
        if (_timeLeft <= 0.0f)
        {
            float fps = _accum / (float) _frames;
            float fpsInMs = 1000F/ fps;;

            Show(fps, fpsInMs);

            _timeLeft = _updateInterval;
            _accum = 0.0f;
            _frames = 0;

        }
    }

    private void Show(float fps, float frameTime)
    {
        string str = string.Format("{0:0.0} ms ({1:0.} fps)", frameTime, fps);
        str += "\n";
        var gcSize = System.GC.GetTotalMemory(false);
        var sysSize = Profiler.usedHeapSize;
        // Managed GC memory as a percentage of the profiler's used heap size, followed by both
        // values in megabytes.
        float percent = (float) gcSize/(float) sysSize*100;
        str += percent.ToString("F2") + "% (" + (gcSize/1024.0f/1024.0f).ToString("F2") + "/" +
            (sysSize/1024.0f/1024.0f).ToString("F2") + ")";
        str += "\n";
        str += Tracker.Instance.TrackId.id;
        GameManager gameManager = GameManager.Instance;
        if (gameManager != null && gameManager.User != null)
        {
            str += "\ncurrMaxLevel = " + gameManager.User.CurrMaxLevel;
            str += "\ndevId = " + gameManager.User.devId + ", fbId= " + gameManager.User.fbId;
        }
        if (iapStatus.Length> 0)
        {
            str += "\n";
            str += "IAP Result = " + iapStatus;
        }
        if (currPopBox.Count > 0)
        {
            str += "\n";
            for (int i = 0; i < currPopBox.Count; i++)
            {
                str += currPopBox[i] + "; ";
            }
        }
        fpsText.text = str;
    }
}
