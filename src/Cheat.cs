/*
 * Draws a debug overlay. While the overlay is shown, it rebuilds an info text every frame with the
 * frame rate, reserved memory, blocking cutscene, sync state, time scale, visit star costs,
 * language, resolutions and current level. It also offers buttons that open the cheat box or jump
 * to the level editor. The component registers itself in the UI manager's cache on Awake and is
 * reached through Current. Its visibility depends on both ShowView and the game manager's cheat
 * flag, and each scene load turns ShowView back on.
 */
using UnityEngine;
using UnityEngine.Profiling;
using QuabeRex;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cheat : MonoBehaviour, UICacheInfo
{
    public bool ShowView
    {
        get
        {
            return showView;
        }
        set
        {
            showView = value;

            // Assigning the field alone would not change the object's active state, so
            // UpdateActive re-applies it together with the cheat flag.
            UpdateActive();
        }
    }
   
    public void UpdateActive()
    {
        // The overlay is active only when both flags are true, so turning off cheat mode hides it
        // even while ShowView stays true.
        gameObject.SetActive(showView && Singleton<GameManager>.Instance.IsCheat);
    }

    #region Vs
    public GameObject      content;

    public GameObject      infoView;
    public Text            info;

    [SerializeField]
    bool                   showView = true;

    /// <summary>
    /// Seconds between frame rate samples; Update recomputes _fFps at most about this often.
    /// </summary>
    public float           UpdateInterval = 0.5f;

    float                  _fLastInterval;

    int                    _iFrames;

    float                  _fFps;

    #endregion

    #region Funs

    public void ChangeInfoActive()
    {
        infoView.SetActive(!infoView.activeSelf);
    }

    #endregion

    #region UICacheInfo

    public UIHolderType HolderType()
    {
        return UIHolderType.HUD;
    }

    public bool GlobalCache()
    {
        return true;
    }

    public GameObject CacheGameObject()
    {
        return gameObject;
    }

    #endregion
    public static Cheat Current
    {
        get
        {
            // Returns null while no UI manager exists; otherwise returns whatever the cache holds
            // for Cheat.
            if (Singleton<UIManager>.Instance != null) {
                return Singleton<UIManager>.Instance.GetCacheGameObject<Cheat>() as Cheat;
            } 
            return null;
        }
    }

    #region UNITY_LIFECYCLE
    void Awake()
    {
        // If the cache refuses this instance, Awake stops here, leaving the active state as it was
        // and never starting the frame counter or the scene hook.
        if (!Singleton<UIManager>.Instance.AddCacheGameObject<Cheat>(this)) {
            return;
        }
        gameObject.SetActive(false);
        _fLastInterval = Time.realtimeSinceStartup;
        _iFrames = 0;
        // Each scene load forces ShowView on, which re-runs UpdateActive so the cheat flag still
        // decides visibility.
        SceneManager.sceneLoaded += (Scene, _) => ShowView = true;
    }

    void Update()
    {
        if (!showView)
            return;

        // Frames are counted every Update. Once more than UpdateInterval seconds have passed, the
        // count is divided by the real elapsed time and the window restarts; for example, 30
        // frames over 0.5 seconds gives 60.00.
        _iFrames ++;

        if (Time.realtimeSinceStartup > (_fLastInterval + UpdateInterval)) {
            _fFps = _iFrames / (Time.realtimeSinceStartup - _fLastInterval);
            _iFrames = 0;
            _fLastInterval = Time.realtimeSinceStartup;
        }

        string version = "171110_r1_c_android_nodebug_split_2    (下8:11)";

        version += "\nFPS: " + _fFps.ToString ("0.00");

        // Integer division by 1024 * 1024 shows reserved memory in whole megabytes and drops the
        // remainder.
        version += "\nMEM：" + UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong() / (1024 * 1024);
        CinemaDirector.Cutscene blockingCs = null;
        if(CutsceneManager.Current != null){
            blockingCs = CutsceneManager.Current.Get(CutsceneStartType.Block);
        }
        if(blockingCs != null){
            version += "\nBCS: " + blockingCs.name;
        }

        version += "\nIsSyncing: " + GameServerHelper.Instance.IsSyncing;
        version += "\nTimeScale: " + Time.timeScale;

        // Cost Star for visit backyard or prestige island
        if(HopEnvController.Current != null && HopEnvController.Current.Status == HopEnvStatus.Visit)
        {
            // Shows the visit type plus the stars spent by the local user and by the visited map's
            // user.
            version += string.Format("\nVisitType:{0},CostStar:User={1},Friend={2}", HopEnvController.Current.VisitFriendType, Singleton<GameManager>.Instance.User.StarInfo.StarSpent, MapManager.Current.User.StarInfo.StarSpent);
        }

        version += "\nFake tree tap count:" + CheatPanel.wishingTapsCount;

        version += "\nLanguage:" + LangConfig.Current.CurrLangCode;
        version += "\nDefault Resolution w:"+ Singleton<GameManager>.Instance.DefultResultionW + "; h:" + Singleton<GameManager>.Instance.DefultResultionH;
        version += "\nCurr Resolution w:" + Screen.currentResolution.width + "; h:" + Screen.currentResolution.height;
        if(LevelController.Current != null) 
        {
            version += "\n curLevel:" + LevelController.Current.level.id;
        }


        info.text = version;
    }
    #endregion

    #region UI_CALLBACK
    public void OnButtonCheatClick()
    {
        PopupPanelManager.Current.ShowCheatBox();
    }

    public void OnButtonLevelEditorClick()
    {
        // In a level scene the editor opens on the current level; anywhere else it is given 0.
        if (Singleton<GameManager>.Instance.isLevelScene())
        {
            Singleton<GameManager>.Instance.GotoLevelEditorScene(Singleton<GameManager>.Instance.currLevel);
        }
        else
        {
            Singleton<GameManager>.Instance.GotoLevelEditorScene(0);
        }
    }
    #endregion

}
