/*
 * One slot in a stack of new-task popups, run by a State machine that drives an Animator. SetState
 * writes the integer "State" parameter and fires the "ChangeState" trigger. It also chains to the
 * neighbouring item through pre. A Still item counts up to SHOW_TIME and then starts sliding out.
 * The slide-out and move-down states hand control to pre, so that item moves down or slides in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using QuabeRex;
using QuabeRex.Utils;


public class NewTaskPopupItem : MonoBehaviour {
    /// <summary>
    /// Seconds an item stays Still before it starts sliding out.
    /// </summary>
    public const float SHOW_TIME = 2f;
    const float SLIDE_DOWN_LENGTH = -240f;
    const string ANIMATION_NAME_STILL = "STILL";
    const string ANIMATION_NAME_SLIDE_IN = "SLIDE_IN";
    const string ANIMATION_NAME_SLIDE_OUT = "SLIDE_OUT";
    const string ANIMATION_NAME_MOVE_DOWN = "MOVE_DOWN";

    /// <summary>
    /// Values written to the animator's "State" parameter; they must match the animator's
    /// transitions.
    /// </summary>
    public const int ANIMATION_STATE_WAITING = 1;
    public const int ANIMATION_STATE_STILL = 2;
    public const int ANIMATION_STATE_SLIDEIN = 3;
    public const int ANIMATION_STATE_SLIDEOUT = 4;
    public const int ANIMATION_STATE_MOVEDOWN = 5;
    public Image iconImage;

    [SerializeField]
    Animator _animator;
    public NewTaskPopup container;
    public struct NewTaskPopupItemData {
        public int index;
        public string taskId;
        public Sprite taskSprite;
    }

    public enum State {
        None,
        Waiting,
        Still,
        SlideIn,
        MoveDownBeforeEvent1,
        MoveDownBeforeEvent2,
        MoveDownAfterEvent,
        SlideOutBeforeEvent,
        SlideOutAfterEvent,
    }

    float passedShowTime;
    State _preState;
    [SerializeField]
    State _state;

    public NewTaskPopupItem pre;

    [SerializeField]
    GameObject _rootObject;
    /// <summary>
    /// Resumes a partial show: a remaining time of 0.5 sets passedShowTime to 1.5, so the item
    /// slides out after 0.5 more seconds in Still.
    /// </summary>
    public void SetRemainShowTime(float remainTime) {
        passedShowTime = SHOW_TIME - remainTime;
    }

    // Update is called once per frame
    public void Update() {
        switch (_state) {
        case State.Waiting:
            break;
        case State.Still:
            // Only Still advances the timer. It uses scaled time, so a zero timeScale stops the
            // countdown.
            passedShowTime += Time.deltaTime;
            if (passedShowTime >= SHOW_TIME) {
                SetState(State.SlideOutBeforeEvent);
            }
            break;
        case State.MoveDownAfterEvent:
            break;
        case State.SlideIn:
            break;
        case State.SlideOutBeforeEvent:
            break;
        case State.MoveDownBeforeEvent1:
            break;
        }
    }

    public void SetIcon(string taskKey) {
        var item = TaskConfig.Current.GetItem(taskKey);
        if (item != null) {
            iconImage.sprite = AssetUtility.CreateTaskIcon(item.icon);

        }
    }

    public void SetState(State s) {
        // Root visibility is updated even when the state does not change; only None hides it.
        _rootObject.SetActive(s != State.None);
        // Setting the current state again does nothing more, so animator triggers are not
        // repeated.
        if (_state == s) {
            return;
        }
        _preState = _state;
        _state = s;
        switch (_state) {
        case State.None:
            // Resetting to None clears the timer and puts the item back at the container's default
            // height.
            passedShowTime = 0;
            // position ok.
            var p = this.transform.localPosition;
            p.y = container.itemDefaultLocalPosY;
            this.transform.localPosition = p;

            _animator.SetInteger("State", ANIMATION_STATE_WAITING);
            _animator.SetTrigger("ChangeState");
            break;
        case State.Waiting:
            _animator.SetInteger("State", ANIMATION_STATE_WAITING);
            _animator.SetTrigger("ChangeState");
            break;
        case State.Still:
            // Coming from MoveDownAfterEvent, the item's y is corrected at end of frame by
            // SetPosEndOfFrame.
            if (TestPreState(State.MoveDownAfterEvent)) {
                StartCoroutine(SetPosEndOfFrame());
            }
            _animator.SetInteger("State", ANIMATION_STATE_STILL);
            _animator.SetTrigger("ChangeState");
            break;
        case State.SlideIn:
            passedShowTime = 0f;
            _animator.SetInteger("State", ANIMATION_STATE_SLIDEIN);
            _animator.SetTrigger("ChangeState");
            break;
        case State.SlideOutBeforeEvent:
            _animator.SetInteger("State", ANIMATION_STATE_SLIDEOUT);
            _animator.SetTrigger("ChangeState");
            break;
        case State.MoveDownBeforeEvent1:
            _animator.SetInteger("State", ANIMATION_STATE_MOVEDOWN);
            _animator.SetTrigger("ChangeState");
            break;
        case State.MoveDownBeforeEvent2:
            // pre --> MoveDown1.
            if (pre.IsStill()) {
                pre.SetState(State.MoveDownBeforeEvent1);
            }
            break;
        case State.MoveDownAfterEvent:
            // Once this item reaches MoveDownAfterEvent, a Waiting predecessor starts sliding in.
            if (pre.TestState(State.Waiting)) {
                pre.SetState(State.SlideIn);
            }
            break;
        }
    }

    public bool IsStill() {
        return TestState(State.Still);
    }

    public void SlideOutEvent() {
        // Acts only when the container's first showing item is still Waiting and pre is Still.
        // showingLast then steps back one item via container.Pre, and pre starts moving down.
        if (container.showingFirst != null && container.showingFirst.Value.TestState(State.Waiting) && pre.TestState(State.Still)) {
            // 需要重排showingLast
            container.showingLast = container.Pre(container.showingLast);
            pre.SetState(State.MoveDownBeforeEvent1);
        }
    }
    IEnumerator SetPosEndOfFrame() {
        yield return new WaitForEndOfFrame();
        var pos = transform.localPosition;
        // Subtracting the negative SLIDE_DOWN_LENGTH raises y by 240, so a y of 100 becomes 340.
        pos.y -= SLIDE_DOWN_LENGTH;
        transform.localPosition = pos;
    }

    public bool TestState(State s) {
        return s == _state;
    }


    /// <summary>
    /// True while sliding in or in any of the three move-down states.
    /// </summary>
    public bool CouldSlideOut() {
        return TestState(State.SlideIn) || TestState(State.MoveDownAfterEvent) || TestState(State.MoveDownBeforeEvent1) || TestState(State.MoveDownBeforeEvent2);
    }
    public bool TestPreState(State s) {
        return _preState == s;
    }

    public void OnClick() {
        container.HideAll();

        // Hiding and clearing NewTaskAvailable happen whether or not the hop status changes below.
        GameManager.Instance.User.NewTaskAvailable = false;

        //If has UIBoxOverlay Not change hop state,otherwise change to hop task.
        if (!UIBoxOverlay.HasBox() && container.cutSceneCount == 0) {
            HopEnvController.Current.Status = HopEnvStatus.Task;
        }
    }
}
