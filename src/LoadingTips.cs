/*
 * Runs a persistent loading screen that plays a Spine intro animation, shows middle pictures and
 * an optional progress bar, then plays them out again. Show activates the screen, picks the
 * background skin and starts the intro. When the intro ends, ShowFinish shows the progress bar and
 * the marked middle pictures and calls the caller's callback. Hide plays the pictures' hide
 * animation, then starts the screen's out animation once the first picture finishes. HideFinish
 * then deactivates the screen, destroys the animation and calls the callback. Show and Hide share
 * one pending callback slot, so each call replaces whatever the other left unfired.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using QuabeRex;
using QuabeRex.Utils;

public class LoadingTips : MonoBehaviour
{
    private static LoadingTips _instance;
    [SerializeField]
    private Canvas _uiCanvas;
    [SerializeField]
    private ProgressBar _progressBar;
    private LoadingScreenAnim _anim;
    private Action _animFinish;
    private bool _showProgress;
    private bool _isLoading;
    /// <summary>
    /// Spine animation names played on the middle pictures when they appear and when they leave.
    /// </summary>
    public string PicShowAnimName = "in";
    public string PicHideAnimName = "out";
    /// <summary>
    /// Number of "big_" picture skins; indices are picked from 0 to MaxBigPic - 1 and named from 1.
    /// </summary>
    public int MaxBigPic = 1;
    /// <summary>
    /// Index of the last big picture shown, so the next Show avoids repeating it; -1 means none
    /// yet.
    /// </summary>
    private int _lastPicIndex = -1;
    public int MaxSmallPic = 1;
    /// <summary>
    /// Marks which of the three middle picture slots the current Show uses; ShowFinish and Hide
    /// only touch marked slots.
    /// </summary>
    private bool[] showMidPic = new bool[3];

    public static LoadingTips Instance
    {
        get
        {
            return _instance;
        }
    }

    [HideInInspector]
    public SkeletonGraphic[] MidPic
    {
        get
        {
            return Anim.MidPic;
        }
    }

    public bool isLoading
    {
        get
        {
            return _isLoading;
        }
    }

    public LoadingScreenAnim Anim
    {
        get
        {
            // Built lazily from the "LoadingAnim" prefab and destroyed in HideFinish, so each Show
            // after a hide gets a fresh instance.
            if (_anim == null)
            {
                _anim = AssetUtility.InstantiatePrefab("LoadingAnim", false, false).GetComponent<LoadingScreenAnim>();
                _anim.transform.SetParent(transform);
                _anim.transform.localPosition = Vector3.zero;
                _anim.transform.localScale = Vector3.one;
                _anim.transform.localRotation = Quaternion.identity;
                // As the first sibling it draws behind the other children of this canvas, such as
                // the progress bar.
                _anim.transform.SetAsFirstSibling();
                // The end of the intro leads to ShowFinish and the end of the out animation to
                // HideFinish.
                _anim.SetCallback((TrackEntry o) => { ShowFinish(); }, (TrackEntry o) => { HideFinish(); });
            }
            return _anim;
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        // Starts inactive; Show activates it.
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Camera.main changes with each scene, so the canvas is pointed at the new camera after every
    /// load.
    /// </summary>
    void OnLevelWasLoaded()
    {
        UpdateCamera();
    }

    private void UpdateCamera()
    {
        _uiCanvas.worldCamera = Camera.main;
        // In camera render mode, planeDistance places the canvas 0.5 units in front of the camera.
        _uiCanvas.planeDistance = 0.5f;
    }

    int GetRandomSkinIndex(int oldIndex)
    {
        int count = Anim.GetSkinCount();
        // The int overload of Random.Range excludes its maximum, so skins 1 to count - 1 can be
        // picked and skin 0 never is. A repeat of oldIndex moves one step and wraps to 1: with
        // count 4 and oldIndex 3, a roll of 3 becomes 4 and then 1.
        int skinIndex = UnityEngine.Random.Range(1, count);
        if (skinIndex == oldIndex)
        {
            skinIndex++;
            if (skinIndex >= count)
            {
                skinIndex = 1;
            }
        }
        return skinIndex;
    }

    void SetLoadingScreenSkin()
    {
        var user = GameManager.Instance.User;
        int skinIndex = -1;
        if (user != null)
        {
            var lastSceneType = GameManager.Instance.LastSceneType;
            var curSceneType = GameManager.Instance.CurrSceneType;
            var curLevelStatus = GameManager.Instance.CurrLevelStatus;
            // A skin is chosen only when entering a level or returning from one to the map; any
            // other load passes -1 to SetSkin.
            if (curSceneType == SceneType.LevelScene || ( ( lastSceneType == SceneType.LevelScene ) && ( curSceneType == SceneType.MapScene ) ))
            {
                skinIndex = user.loadingTipsStatus.SkinIndex;
                int skinChangedTimes = user.loadingTipsStatus.SkinChangedTimes;
                // PlayTime is compared in seconds, so each further skin change is due after
                // another 72000.
                int changeDuration = 20 * 60 * 60; //20 hours
                // The first play of a level always takes a new skin and restarts the change count
                // at 1.
                if (curSceneType == SceneType.LevelScene && curLevelStatus.PlayCount == 0)
                {
                    skinIndex = GetRandomSkinIndex(skinIndex);
                    user.loadingTipsStatus.SkinIndex = skinIndex;
                    user.loadingTipsStatus.SkinChangedTimes = 1;
                }
                else if (curSceneType == SceneType.LevelScene && curLevelStatus.PlayTime > skinChangedTimes * changeDuration)
                {
                    skinIndex = GetRandomSkinIndex(skinIndex);
                    user.loadingTipsStatus.SkinIndex = skinIndex;
                    int whileCount = 100;
                    // Raises the count until count * 72000 is at least PlayTime: with count 1 and
                    // PlayTime 180000, it goes to 2 and then 3 (216000). The loop stops after 100
                    // rounds, and when the limit runs out, PlayTime is reset and the count set to
                    // 1.
                    while (whileCount-- > 0 && skinChangedTimes * changeDuration < curLevelStatus.PlayTime)
                    {
                        skinChangedTimes++;
                    }
                    if (whileCount <= 0)
                    {
                        curLevelStatus.PlayTime = 0;
                        skinChangedTimes = 1;
                    }
                    user.loadingTipsStatus.SkinChangedTimes = skinChangedTimes;
                }
                else if (skinIndex < 0)
                {
                    skinIndex = GetRandomSkinIndex(skinIndex);
                    user.loadingTipsStatus.SkinIndex = skinIndex;
                    user.loadingTipsStatus.SkinChangedTimes = 1;
                }
            }
        }
        Anim.SetSkin(skinIndex);
    }

    public void Show(bool showProgress, Action animFinish)
    {
        // Set before any other step, so isLoading reads true as soon as loading starts.
        _isLoading = true;
        UpdateCamera();
        _showProgress = showProgress;
        _animFinish = animFinish;
        UIManager.Instance.ShowUILoadingOverlay();
        gameObject.SetActive(true);
        _progressBar.gameObject.SetActive(false);
        SetLoadingScreenSkin();
        Anim.Play(true);
        SoundManager.Instance.WallPaperTransition();
        // The middle pictures are set up only when the prefab has exactly as many picture slots as
        // showMidPic.
        if (showMidPic.Length == MidPic.Length)
        {
            // With picCount 0, only slot 0 is marked and the big-picture branch runs; a value of n
            // marks slots 0 to n and uses n + 1 small pictures.
            int picCount = 0;
            for (int i = 0; i < showMidPic.Length; i++)
            {
                if (i <= picCount)
                {
                    showMidPic[i] = true;
                }
                else
                {
                    showMidPic[i] = false;
                }
                // All slots start hidden; ShowFinish activates the marked ones once the intro
                // ends.
                MidPic[i].gameObject.SetActive(false);
            }

            string skinName = string.Empty;
            if (picCount == 0)
            {
                int picIndex = UnityEngine.Random.Range(0, MaxBigPic);
                // Stepping past a repeat wraps to 0: with MaxBigPic 3 and a last index of 2, a
                // roll of 2 gives 0 and the skin "big_1".
                if (picIndex == _lastPicIndex)
                {
                    picIndex++;
                    if (picIndex >= MaxBigPic)
                    {
                        picIndex = 0;
                    }
                }
                _lastPicIndex = picIndex;
                skinName = "big_" + (picIndex + 1);
                SkeletonGraphic curMidPic = MidPic[0].GetComponent<SkeletonGraphic>();
                if (curMidPic != null)
                {
                    curMidPic.Skeleton.SetSkin(skinName);
                    curMidPic.Skeleton.SetToSetupPose();
                }
                MidPic[0].rectTransform.localPosition = new Vector3(0, 0);
            }
            else
            {
                int[] m = new int[MaxSmallPic];
                // MathUtil.RandomGetMFromN fills picIndices from the 1-based candidates in m, one
                // entry for each picture to show.
                int[] picIndices = new int[picCount + 1];
                for (int i = 0; i < m.Length; i++)
                {
                    m[i] = i + 1; //1-based
                }
                MathUtil.RandomGetMFromN(m, ref picIndices);
                skinName = "small_" + picIndices[0];
                SkeletonGraphic curMidPic = MidPic[0].GetComponent<SkeletonGraphic>();
                if (curMidPic != null)
                {
                    curMidPic.Skeleton.SetSkin(skinName);
                    curMidPic.Skeleton.SetToSetupPose();
                }
                skinName = "small_" + picIndices[1];
                curMidPic = MidPic[1].GetComponent<SkeletonGraphic>();
                if (curMidPic != null)
                {
                    curMidPic.Skeleton.SetSkin(skinName);
                    curMidPic.Skeleton.SetToSetupPose();
                }
                if (picCount > 1)
                {
                    skinName = "small_" + picIndices[2];
                    curMidPic = MidPic[2].GetComponent<SkeletonGraphic>();
                    if (curMidPic != null)
                    {
                        curMidPic.Skeleton.SetSkin(skinName);
                        curMidPic.Skeleton.SetToSetupPose();
                    }
                }
                
                // Two pictures sit left and right; three are spread across the screen at staggered
                // heights.
                if (picCount == 1)
                {
                    MidPic[0].rectTransform.localPosition = new Vector3(-360, 0);
                    MidPic[1].rectTransform.localPosition = new Vector3(360, 0);
                }
                else if (picCount == 2)
                {
                    MidPic[0].rectTransform.localPosition = new Vector3(-400, 50);
                    MidPic[1].rectTransform.localPosition = new Vector3(0, -100);
                    MidPic[2].rectTransform.localPosition = new Vector3(400, 80);
                }
            }
        }

    }

    public void Hide(Action animFinish)
    {
        // Cleared even when the screen is already inactive; in that case animFinish is neither
        // stored nor called.
        _isLoading = false;
        if (!gameObject.activeSelf)
        {
            return;
        }
        UpdateCamera();
        _animFinish = animFinish;
        _progressBar.gameObject.SetActive(false);
        // Only the first picture's completion is watched; when its hide animation ends,
        // PicHideAnimCallback starts the screen's out animation.
        MidPic[0].AnimationState.Complete += this.PicHideAnimCallback;
        for (int i = 0; i < showMidPic.Length; i++)
        {
            if (showMidPic[i])
            {
                MidPic[i].AnimationState.SetAnimation(0, PicHideAnimName, false);
            }
        }
    }

    private void InvokeAnimFinish()
    {
        // The slot is cleared before the call, so a callback that calls Show or Hide can store its
        // new callback without it being wiped.
        Action closure = _animFinish;
        _animFinish = null;
        if (closure != null)
        {
            closure();
        }
    }

    private void ShowFinish()
    {
        if (_showProgress)
        {
            _progressBar.gameObject.SetActive(true);
            // The bar restarts at zero without a tween, and later SetProgress calls tween from
            // there.
            _progressBar.SetValueImmedia(0);
        }

        for (int i = 0; i < showMidPic.Length; i++)
        {
            if (showMidPic[i])
            {
                // Each picture is posed at the start of the show animation before it is activated,
                // so it first appears in that pose and not in its setup pose.
                MidPic[i].Skeleton.PoseWithAnimation(PicShowAnimName, 0, false);
                MidPic[i].gameObject.SetActive(true);
                MidPic[i].AnimationState.SetAnimation(0, PicShowAnimName, false);
            }
        }
        InvokeAnimFinish();
    }

    /// <summary>
    /// The animation instance is destroyed after each hide, before the finish callback; the Anim
    /// getter builds it again from the prefab on the next Show, also one that the callback starts.
    /// </summary>
    private void HideFinish()
    {
        gameObject.SetActive(false);
        UIManager.Instance.HideUILoadingOverlay();
        Destroy(_anim.gameObject);
        _anim = null;
        // Frees assets that the destroyed animation left unreferenced.
        Resources.UnloadUnusedAssets();
        InvokeAnimFinish();
    }

    public void SetProgress(float value)
    {
        _progressBar.SetValueTween(value);
    }

    public void SetProgressFinished(Action progressFinished)
    {
        _progressBar.finishedCallback = progressFinished;
    }

    void PicHideAnimCallback( TrackEntry e )
    {
        // Unsubscribed first, so later completions on this picture do not start the out animation
        // again.
        MidPic[0].AnimationState.Complete -= this.PicHideAnimCallback;
        Anim.Play(false);
    }

}
