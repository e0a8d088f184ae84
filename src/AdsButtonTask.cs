/*
 * Video-ad button offering extra tasks, with its own slide and fade animations. A successful ad
 * spends one task-ad view, grants the configured coin reward, queues that amount on the gold
 * display and opens the reward box. After an ad is shown or finishes, if the button has become
 * inactive, the content's parent is hidden and the map task UI is refreshed. Slide-in, slide-out
 * and move calls share two reusable curve templates that move the content horizontally with a
 * per-item stagger.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Track;

public class AdsButtonTask : AdsButton
{
    [SerializeField]
    private Transform _content;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private MapUITask _mapUITask;

    /// <summary>
    /// Static switch that makes CheckVisible report true regardless of the base rules.
    /// </summary>
    public static bool forceShow = false;
    private CurveTemplate _curveIn, _curveOut;
    private Vector3 _cachedWorldPosition;

    protected override void Awake()
    {
        base.Awake();
        InitAnimInOut();
    }

    public void CacheWorldPosition()
    {
        _cachedWorldPosition = _content.position;
    }

    public void RestoreCachedWorldPosition()
    {
        _content.position = _cachedWorldPosition;
    }

    private void InitAnimInOut()
    {
        _curveIn = AssetUtility.CreateCurveTemplate("window2_in");
        _curveIn.target = _content;
        // autoDestroy is off so the same template can be run again by later slides and moves.
        _curveIn.info.autoDestroy = false;
        _curveIn.info.duration = 1.0f;

        _curveOut = AssetUtility.CreateCurveTemplate("window2_out");
        _curveOut.target = _content;
        _curveOut.info.autoDestroy = false;
        _curveOut.info.duration = 0.3f;
    }
    protected override void ShowAds()
    {
        base.ShowAds();

        if (!gameObject.activeSelf)
        {
            _content.transform.parent.gameObject.SetActive(false);
            _mapUITask.UpdateView();
        }
    }
    protected override string placement
    {
        get { return "EXTRA_TASKS"; }
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            TrackReward();

            Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTask--;
            Singleton<GameManager>.Instance.User.AddCash(VideoAdsConfig.Current.taskCoinsReward, TrackGotSource.VideoAds);
            UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, VideoAdsConfig.Current.taskCoinsReward, false);

            PopupPanelManager.Current.ShowVideoAdsRewardBox();
        }
        CheckVisibleAndSetActive(false);
        if (!gameObject.activeSelf)
        {
            _content.transform.parent.gameObject.SetActive(false);
            _mapUITask.UpdateView();
        }
    }

    public override bool CheckVisible()
    {
        bool visible = base.CheckVisible();
        if (forceShow)
        {
            return true;
        }
        return visible;
    }

    protected override bool CheckCountEnough()
    {
        return Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTask <= 0;
    }

    protected override bool CheckTaskAnimationBlock()
    {
        return Singleton<GameManager>.Instance.User.taskLastAndNewState.WillHasAnimation();
    }

    public void SlideIn(int moveIndex, float itemWidth)
    {
        // The curve is switched off first if it is flagged as running, then switched on again
        // after its delay and distance are set.
        if (_curveIn.isExecute)
        {
            _curveIn.isExecute = false;
        }

        _canvasGroup.alpha = 1f;

        // 隐藏到屏幕外
        SetContentOutScreenPos(moveIndex, itemWidth);
        // Items are staggered by 0.04 s each, and distanceX is the negated offset so the content
        // ends at local x 0. For index 2 and width 200 the content starts at 3400, waits 0.08 s
        // and travels -3400.
        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = - _content.localPosition.x;

        _curveIn.isExecute = true;
    }

    public void SlideOut(int moveIndex, float itemWidth)
    {
        if (_curveOut.isExecute)
        {
            _curveOut.isExecute = false;
        }

        // Moves left by 3000 plus one item width per index, so later items travel farther.
        float distance = 3000f + moveIndex * itemWidth;
        _curveOut.info.delay = moveIndex * 0.04f;
        _curveOut.info.distanceX = -distance;

        _curveOut.isExecute = true;
    }

    public void SetContentOutScreenPos(int index, float itemWidth)
    {
        float distance = 3000f + index * itemWidth;
        _content.localPosition = new Vector3(distance, _content.localPosition.y, _content.localPosition.z);
    }

    public void FadeAway(System.Action over)
    {
        // Fades the content over 0.5 s, then deactivates this button and calls over when one is
        // given.
        _content.gameObject.RunActions(
            new MTFadeOut(0.5f),
            new MTCallFunc(() => {
                gameObject.SetActive(false);
                if(over != null)
                {
                    over();
                }
            })
        );
    }

    /// <summary>
    /// Same as SlideIn without first placing the content off screen, so the content returns from
    /// wherever it sits to local x 0.
    /// </summary>
    public void MoveContent(int moveIndex)
    {
        if (_curveIn.isExecute)
        {
            _curveIn.isExecute = false;
        }

        _canvasGroup.alpha = 1f;

        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = -_content.localPosition.x;

        _curveIn.isExecute = true;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfig.Current.taskShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.Task;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Diamond) + "." + VideoAdsConfig.Current.taskCoinsReward;
    }

    protected override bool AllTaskComplete()
    {
        return Singleton<GameManager>.Instance.User.GetTasks(TaskStatus.Active, TaskStatus.Build).Count == 0;
    }
}
