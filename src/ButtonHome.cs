/*
 * Drives a Spine caution badge on a home button. When the button is enabled while the user has a
 * new task, it waits briefly, plays the "in" animation once, then loops "still". Update steps a
 * three-state machine, and OnEnable resets it on each activation. A click clears the new-task
 * flag, plays "out" and invokes the binder action that hides the new-task popup.
 */
using UnityEngine;
using Spine.Unity;
using QuabeRex;

public class ButtonHome : MonoBehaviour
{
    public const string CAUSION_ANIM_IN = "in";
    public const string CAUSION_ANIM_STILL = "still";
    public const string CUASION_ANIM_OUT = "out";
    
    UnityEngine.UI.Button _button;

    public SkeletonGraphic caution;

    /// <summary>
    /// Countdown in seconds before the badge appears. OnEnable resets it to 0.25, so each
    /// activation gets the same delay.
    /// </summary>
    float _waitBeforeInTime = 0.25f;
    /// <summary>
    /// Remaining seconds of the "in" animation, taken from the track's duration when it starts.
    /// </summary>
    float _inAnimationTime;

    State _state;
    
    void Awake()
    {
        _button = GetComponent<UnityEngine.UI.Button>();
    }

    void OnEnable()
    {
        // The badge starts hidden on every enable and is only shown once the wait runs out.
        caution.gameObject.SetActive(false);
        if (GameManager.Instance.User.NewTaskAvailable == true)
        {
            _waitBeforeInTime = 0.25f;
            _state = State.WaitingBeforeInAnimation;
        }
        else
        {
            // With no new task the machine goes straight to Still, which does nothing, so the
            // badge stays hidden.
            _state = State.Still;
        }
    }

    void Update()
    {
        switch(_state)
        {
            case State.WaitingBeforeInAnimation :
                _waitBeforeInTime -= Time.deltaTime;
                // At 60 fps (deltaTime about 0.0167) the 0.25 s wait runs out after about 15
                // frames.
                if (_waitBeforeInTime < 0)
                {
                    _state = State.In;
                    caution.gameObject.SetActive(true);
                    caution.AnimationState.SetAnimation(0, CAUSION_ANIM_IN, false);
                    // Wait for the full duration of the "in" animation before switching to "still".
                    _inAnimationTime = caution.AnimationState.GetCurrent(0).Animation.Duration;
                }
                break;
            case State.In :
                _inAnimationTime -= Time.deltaTime;
                if (_inAnimationTime < 0)
                {
                    _state = State.Still;
                    caution.AnimationState.SetAnimation (0, CAUSION_ANIM_STILL, true);
                }
                break;
            case State.Still :
                break;
        }
    }

    // Called by UnityEvent
    public void OnClick()
    {
        // With no new task flagged, a click changes nothing.
        if (GameManager.Instance.User.NewTaskAvailable == true)
        {
            GameManager.Instance.User.NewTaskAvailable = false;
            caution.AnimationState.SetAnimation(0, CUASION_ANIM_OUT, false);
            ModelBinder<string>.Invoke("HIDE_NEW_TASK_POPUP");
        }
    }

    enum State
    {
        WaitingBeforeInAnimation,
        In,
        Still
    };
}
