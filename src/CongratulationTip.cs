/*
 * Congratulation popup that slides its content down, waits, then slides it back up and hides
 * itself. The slide-down end callback starts the timer checked in Update. A tap on the panel or
 * overlay, or the timer running out, starts the slide-up. The slide-up end callback hides the tip,
 * and once the hide finishes the level controller is notified.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 恭喜提示框
/// </summary>
public class CongratulationTip : PopupPanel
{
    //默认等待时间
    private const float DEFAULT_WAIT_DELAY = 0.8f;
    //基础等待时间 避免手指连现就被隐藏了
    private const float BASIC_WAIT_DELAY = 0.2f;
    //背景是否被触摸
    private bool isBgTouched = false;
    //等待时间
    private float _waitDelay;

    //下移曲线
    private CurveTemplate slideDown;
    //上移曲线
    private CurveTemplate slideUp;

    //初始化曲线
    void InitCurve()
    {
        // Distance grows with the main camera's orthographic size; for example, size 5 gives 5 *
        // 100 + 250 = 750.
        float distanceY = UnityEngine.Camera.main.orthographicSize * 100 + 250;
        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.5f;
        slideDown.info.distanceY = distanceY;
        slideUp.info.distanceY = distanceY;
        slideDown.target = mainContent;
        slideUp.target = mainContent;
        slideDown.endCallBack = () =>
        {
            _waitDelay = 1f;
        };
        slideUp.endCallBack = () =>
        {
            PopupPanelManager.Current.HideCongratulationTip(this);
        };
    }

    protected override void Awake()
    {
        base.Awake();
        InitCurve();
        EventTriggerListener.Get(gameObject).onClick = OnPanelClick;
        // A negative value keeps the timer off until the slide-down finishes.
        _waitDelay = -1f;
    }

    void OnPanelClick(GameObject obj)
    {
        isBgTouched = true;
    }

    //背景触摸
    public override void BoxOverlayClick()
    {
        isBgTouched = true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    //播放显示特效的声音 子类自己实现不同的逻辑
    protected override void PlayShowEffectSound()
    {

    }
    //播放隐藏特效的声音 子类自己实现不同的逻辑
    protected override void PlayHideEffectSound()
    {

    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        slideDown.isExecute = true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        LevelController.Current.OnHideCongratulationTip();
    }


    void Update()
    {
        //动画完了才启动计时器
        if (_waitDelay > 0)
        {
            _waitDelay -= Time.deltaTime;
            //时间已过基础等待时间才有效
            if (_waitDelay < DEFAULT_WAIT_DELAY)
            {
                // The slide-down end sets 1 second and the threshold is 0.8, so touches count only
                // after 0.2 s. With no touch, the tip leaves after the full second.
                if (_waitDelay <= 0 || isBgTouched)
                {//时间已过或背景已经触摸 隐藏
                    slideUp.isExecute = true;
                    // Reset to negative so the slide-up is started only once.
                    _waitDelay = -1;
                }
            }
        }
    }

}
