/*
 * Previews the level's targets at level start and is cached as a UI box. On show it fills the
 * Require slots with the non-empty targets, queues a jelly pop for each visible slot, and starts
 * the slide down. When the slide down ends, a countdown starts. In its last 0.8 s a tap on the
 * panel or overlay ends it early. The slide up then starts the level and hides the preview.
 */
using QuabeRex;
using UnityEngine;

public class LevelRequirePreview : PopupPanel, UICacheInfo
{
    public Require[] Requires;
    /// <summary>
    /// Length of the tap-to-skip window at the end of the countdown.
    /// </summary>
    const float DEFAULT_WAIT_DELAY = 0.8f;
    bool isBgTouched;
    /// <summary>
    /// A value of -1 means idle; a positive value means the countdown is running.
    /// </summary>
    float _waitDelay;
    CurveTemplate slideDown;
    CurveTemplate slideUp;

    float extraY;
    float baseWaitDelay;

    void InitCurve()
    {
        // Example: an orthographic size of 5 gives a slide distance of 750.
        extraY = Camera.main.orthographicSize * 100f + 250f;
        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        // The slide down starts after a 1.4 s delay and lasts 0.85 s; the slide up lasts 0.5 s.
        slideDown.info.delay = 1.4f;
        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.5f;
        slideDown.info.distanceY = extraY;
        slideUp.info.distanceY = extraY;
        slideDown.target = mainContent;
        slideUp.target = mainContent;
        slideDown.endCallBack = () =>
        {
            // The countdown is the pop timing plus the skip window. Example: a baseWaitDelay of
            // 0.6 gives 1.4 s, and taps start to count at 0.8 s left.
            _waitDelay = baseWaitDelay + DEFAULT_WAIT_DELAY;
        };
        slideUp.endCallBack = () =>
        {
            // Once the slide up ends, the level is started and the preview is hidden.
            LevelController.Current.LevelDoStart();
            PopupPanelManager.Current.HideLevelRequirePreviewBox(this);
        };
    }

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
        return false;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    protected override void Awake()
    {
        if (!UIManager.Instance.AddCacheGameObject<LevelRequirePreview>(this))
        {
            return;
        }
        base.Awake();
        InitCurve();
        EventTriggerListener.Get(gameObject).onClick = OnPanelClick;
        // Idle until the slide down finishes.
        _waitDelay = -1;
    }

    void OnPanelClick(GameObject obj)
    {
        isBgTouched = true;
    }

    public override void BoxOverlayClick()
    {
        isBgTouched = true;
    }

    /// <summary>
    /// No standard popup effect; the curves below move the panel instead.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound()
    {
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        SetRequire(LevelController.Current.level.targets);
        InitRequireCurves();
        slideDown.isExecute = true;
    }

    void Update()
    {
        // A tap made before the window opens stays recorded and takes effect as soon as under 0.8
        // s remain. Resetting to -1 makes the move-out run once.
        if (_waitDelay > 0)
        {
            _waitDelay -= Time.deltaTime;
            if (_waitDelay < DEFAULT_WAIT_DELAY)
            {
                if (_waitDelay <= 0 || isBgTouched)
                {
                    RunMoveOutAction();
                    _waitDelay = -1;
                }
            }
        }
    }

    private void InitRequireCurves()
    {
        // Counting visible slots works because SetRequire activates only the first slots in order.
        int activeNum = 0;
        for (int i = 0; i < Requires.Length; i++)
        {
            if (Requires[i].gameObject.activeSelf)
            {
                activeNum++;
            }
        }
        baseWaitDelay = 0;
        for (int i = 0; i < activeNum; i++)
        {
            CurveTemplate curve = AssetUtility.CreateCurveTemplate("popupJellyCurve_in");
            curve.target = Requires[i].transform.GetChild(0);
            curve.info.duration = 0.5f;
            curve.info.delay = slideDown.Length + i * 0.05f;
            curve.isExecute = true;
            // After the loop, baseWaitDelay holds the value for the last visible slot; it stays 0
            // when no slot is visible.
            baseWaitDelay = curve.Duration + i * 0.05f;
        }
    }
    private void RunMoveOutAction()
    {
        SoundManager.Instance.PopupWindowUp();
		LevelController.Current.OnLevelPreviewMoveOut();
        ForceToMakeOverLayFade();
        slideUp.isExecute = true;
    }

    void ForceToMakeOverLayFade()
    {
        // Makes the overlay transparent right away so it does not linger while the panel slides
        // up.
        _uiBoxOverlayInfo.alphaValue = 0;
        UIBoxOverlay.StaticUpdateView();
    }

    public void SetRequire(System.Collections.Generic.List<TargetModel> reqs)
    {
        // Targets of type None are skipped. Example: [A, None, B] fills slots 0 and 1 and hides
        // the rest.
        System.Collections.Generic.List<TargetModel> effectedReqs = new System.Collections.Generic.List<TargetModel>();
        for (int i = 0; i < reqs.Count; i++)
        {
            TargetModel item = reqs[i];
            if (item.type != ItemType.None)
            {
                effectedReqs.Add(item);
            }
        }
        int num = effectedReqs.Count;
        for (int i = 0; i < Requires.Length; i++)
        {
            Requires[i].gameObject.SetActive(false);
        }

        if (effectedReqs.Count < 1)
        {
            return;
        }

        for (int i = 0; i < effectedReqs.Count; i++)
        {
            Requires[i].gameObject.SetActive(true);
            Requires[i].InitView(RequireType.LevelRequirePreview, effectedReqs[i]);
        }
    }
}
