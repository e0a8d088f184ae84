/*
 * Shows one of four Spine emoji animations above a map character for a set time, then returns
 * itself to the pool. AddToActor creates it in the Hided state, and Show loads the timing and
 * moves it to Delaying. LateUpdate counts down the delay and then the showing time, keeping the
 * object at the followed head position plus the offset. SetState does the entry work of each
 * state, and Hided hands the object back through PoolDestroy.
 */
using Spine.Unity;
using UnityEngine;

public class FloatingEmoji : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation _happy;
    [SerializeField]
    private SkeletonAnimation _angry;
    [SerializeField]
    private SkeletonAnimation _sleeping;
    [SerializeField]
    private SkeletonAnimation _surprise;

    private bool _pause = false;

    public enum State
    {
        Delaying,
        Showing,
        Hided
    }

    /// <summary>
    /// Show must run before the next LateUpdate, since the Hided state set by AddToActor returns
    /// the object to the pool on that frame.
    /// </summary>
    State _state;

    float _delay;
    float _showTime;
    bool _loop;
    Vector3 _offset;

    FloatEmojiType _emojiType;
    MapCharactorObject _belongToActor;
    Transform _followedTrans;

    public static FloatingEmoji AddToActor(MapCharactorObject charactor)
    {
        GameObject obj = AssetUtility.InstantiatePrefab("HopEnv/MapFloatingEmoji");
        FloatingEmoji jsComp = obj.GetComponent<FloatingEmoji>();
        jsComp._belongToActor = charactor;
        //增加外空判断，IOS报错
        if(charactor.headRoot != null) {
            jsComp._followedTrans = charactor.headRoot.transform;
        }
        jsComp._state = State.Hided;
        return jsComp;
    }

    public void Show(FloatEmojiType emojiType, float showTime, Vector3 offset, float delay = 0, bool loop = true)
    {
        _emojiType = emojiType;
        _showTime = showTime;
        _offset = offset;
        _delay = delay;
        _loop = loop;
        _pause = false;

        // loop is applied to the component and passed again to SetAnimation when showing starts.
        GetCurAnimation().loop = loop;
        SetState(State.Delaying);
    }

    public SkeletonAnimation GetCurAnimation()
    {
        switch (_emojiType)
        {
            case FloatEmojiType.Angry:
                return _angry;
            case FloatEmojiType.Happy:
                return _happy;
            case FloatEmojiType.Sleeping:
                return _sleeping;
            case FloatEmojiType.Surprise:
                return _surprise;
            default:
                // Any type outside the four listed gives null.
                return null;
        }
    }

    void HideAllAnimation()
    {
        _happy.gameObject.SetActive(false);
        _angry.gameObject.SetActive(false);
        _sleeping.gameObject.SetActive(false);
        _surprise.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        switch (_state)
        {
            case State.Delaying:
                // Example: a delay of 0.5 at 60 frames per second lasts about 30 frames before
                // Showing begins.
                _delay -= Time.deltaTime;
                if (_delay <= 0)
                {
                    SetState(State.Showing);
                }
                break;

            case State.Showing:
                _showTime -= Time.deltaTime;
                if (_followedTrans != null)
                {
                    transform.position = _followedTrans.position + _offset;
                }
                if (_showTime <= 0)
                {
                    Hide();
                }
                break;

            case State.Hided:
                AssetUtility.PoolDestroy(gameObject);
                break;

        }
        // Runs in every state, so the emoji also tracks the head while delaying.
        if (_followedTrans != null)
        {
            transform.position = _followedTrans.position + _offset;
        }
    }

    public void Hide()
    {
        SetState(State.Hided);
    }

    private void SetState(State s)
    {
        _state = s;
        switch (_state)
        {
            case State.Delaying:
                HideAllAnimation();
                // A zero or negative delay skips the countdown and starts showing in the same
                // call.
                if (_delay <= 0)
                {
                    SetState(State.Showing);
                }
                break;
            case State.Showing:
                SkeletonAnimation showAnima = GetCurAnimation();
                showAnima.gameObject.SetActive(true);
                // Clearing track 0 first restarts the animation named "animation" from its start,
                // even if it was already playing.
                showAnima.AnimationState.ClearTrack(0);
                showAnima.AnimationState.SetAnimation(0, "animation", _loop);
                break;
            case State.Hided:
                AssetUtility.PoolDestroy(gameObject);
                break;
        }
    }
    public void PauseOrResume(bool pause)
    {
        if (IsHided()|| _pause == pause)
        {
            return;
        }
        _pause = pause;
        // Deactivating the object stops LateUpdate, so the delay and show timers freeze until
        // resumed. Calls on a hidden emoji, or with an unchanged flag, do nothing.
        gameObject.SetActive(!_pause);
    }

    public bool IsHided()
    {
        return _state == State.Hided;
    }
}
