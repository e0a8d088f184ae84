/*
 * Drives one map side button through a slide and move state machine, animated in Update against
 * curves and screen positions held by the parent MapButtonEntryContainer. Show and ForceShow build
 * the button content from a prefab on first use and hand the entry to the container, while Hide
 * starts a slide-out or reports to the container again. SetState is where state changes take
 * effect, resetting timers and recording start positions. TryMoveUp either starts a vertical move
 * at once or queues it to follow a slide-in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MapButtonEntry : MonoBehaviour
{
    public enum State
    {
        None,
        Hide,
        SlideIn,
        SlideOut,
        MoveUp,
        Stay
    }

    private RectTransform _rTrans;

    public string buttonPrafebName;
    private Button _button;

    /// <summary>
    /// Found among the parents in Awake; supplies screen positions, curves and target Y, and
    /// receives show, hide and slide-out notifications.
    /// </summary>
    protected MapButtonEntryContainer _container;
    /// <summary>
    /// First child, inactive while hidden; built from the prefab by Show or ForceShow when no child
    /// exists.
    /// </summary>
    private Transform _content;

    /// <summary>
    /// Where the running animation heads: slides use x, the upward move uses y.
    /// </summary>
    private Vector2 _targetAnchroedPos;
    /// <summary>
    /// Start coordinate of the running animation, on the x axis for slides and the y axis for
    /// moves.
    /// </summary>
    private float _posBefroreMove;
    private float _slideTime = 0.6f;
    /// <summary>
    /// SetState resets these to zero when their animation starts, so the starting values matter
    /// only before the first one.
    /// </summary>
    private float _slideTimeCur = 0.6f;
    private float _slideTimeOut = 0.4f;
    private float _moveUpTime = 0.3f;
    private float _moveUpTimeCur = 0.3f;
    /// <summary>
    /// Seconds Update waits before doing anything at all.
    /// </summary>
    public float delayTime;

    /// <summary>
    /// Overwritten with the argument by each Hide call that acts.
    /// </summary>
    public bool notRemoveFromList = false;

    private string gameObjectName;

    public State state;

    /// <summary>
    /// Move queued by TryMoveUp to follow a slide-in; SetState clears it on most calls.
    /// </summary>
    public State nextState;

	protected virtual void Awake ()
    {
        gameObjectName = name;
        _container = GetComponentInParent<MapButtonEntryContainer>();
        // An existing first child is taken as ready-made content and hidden, so Show will not
        // build another.
        if (transform.childCount > 0)
        {
            _content = transform.GetChild(0);
            if (_content != null)
                _content.gameObject.SetActive(false);
        }

        _rTrans = transform.GetComponent<RectTransform>();
	}
    protected virtual void Update()
    {
        // Returning early pauses the state animation and debug keys until the delay runs out.
        if (delayTime > 0)
        {
            delayTime -= Time.deltaTime;
            return;
        }
        if (_container.debug)
        {
            // Names containing 1 or 2 answer S, H and U; all other entries answer X, N and J.
            if (gameObjectName.Contains("1") || gameObjectName.Contains("2"))
            {
                if (Input.GetKeyDown(KeyCode.S))
                    Show();
                else if (Input.GetKeyDown(KeyCode.H))
                    Hide();
                else if (Input.GetKeyDown(KeyCode.U))
                    TryMoveUp();
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.X))
                    Show();
                else if (Input.GetKeyDown(KeyCode.N))
                    Hide();
                else if (Input.GetKeyDown(KeyCode.J))
                    TryMoveUp();
            }         
        }
        switch (state)
        {
            case State.Hide:
                break;
            case State.MoveUp:
                // The clamp keeps t at most 1 so the move ends exactly on target; with 0.1 second
                // frames t runs 0.33, 0.67, 1.0 and the third frame enters Stay.
                _moveUpTimeCur += Time.deltaTime;
                if (_moveUpTimeCur > _moveUpTime)
                    _moveUpTimeCur = _moveUpTime;
                float t = _moveUpTimeCur / _moveUpTime;
                _rTrans.anchoredPosition = new Vector2(_rTrans.anchoredPosition.x, _posBefroreMove + (_targetAnchroedPos.y - _posBefroreMove) * _container.upCurveAction.Evaluate(t));
                if (t >= 0.9999f)
                    SetState(State.Stay);
                break;
            case State.SlideIn:
                _slideTimeCur += Time.deltaTime;
                if (_slideTimeCur > _slideTime)
                    _slideTimeCur = _slideTime;
                float t2 = _slideTimeCur / _slideTime;
                // X is the start plus the gap to the target weighted by one minus the curve, which
                // is sampled only over inputs 0 to 0.6 as t2 runs 0 to 1 over 0.6 seconds.
                _rTrans.anchoredPosition = new Vector2(
                    _posBefroreMove + (_targetAnchroedPos.x - _posBefroreMove) * (1 - _container.inCurveAction.Evaluate(t2 * 0.6f)),
                    _rTrans.anchoredPosition.y);
                // A move queued by TryMoveUp during the slide starts here; otherwise the entry
                // rests.
                if (t2 >= 0.9999f)
                {
                    if (nextState == State.MoveUp)
                        SetState(State.MoveUp);
                    else
                        SetState(State.Stay);
                }
                break;
            case State.SlideOut:
                _slideTimeCur += Time.deltaTime;
                if (_slideTimeCur > _slideTimeOut)
                    _slideTimeCur = _slideTimeOut;
                float t3 = _slideTimeCur / _slideTimeOut;
                // Same formula as slide-in, but over 0.4 seconds toward the container's in-screen
                // X, ending in Hide.
                _rTrans.anchoredPosition = new Vector2(
                    _posBefroreMove + (_targetAnchroedPos.x - _posBefroreMove) * (1 - _container.inCurveAction.Evaluate(t3 * 0.6f)),
                    _rTrans.anchoredPosition.y);
                if (t3 >= 0.9999f)
                {
                    SetState(State.Hide);
                }
                break;
            case State.Stay:
                break;
        }
    }

    /// <summary>
    /// While sliding in, the new Y comes from the container and the move waits for the slide to
    /// end; otherwise the move starts now toward the Y already set, and SetState ignores it during
    /// a slide-out.
    /// </summary>
    public void TryMoveUp()
    {
        if (state == State.SlideIn)
        {
            SetMoveTargetY(_container.GetY(this));
            nextState = State.MoveUp;
        }
        else
            SetState(State.MoveUp);
    }

    public void Show()
    {
        // Only entries that are off screen or leaving react; shown or arriving entries ignore the
        // call.
        if (state == State.Hide || state == State.SlideOut || state == State.None)
        {
            if (_content == null)
            {
                // The instance is parented with unit scale, no rotation and zero position so it
                // sits on the entry, and its click is routed to OnClick.
                GameObject content = AssetUtility.CreateMapEntryButton(buttonPrafebName);
                _content = content.transform;
                content.name = "Content";
                content.transform.SetParent(transform);
                content.transform.localScale = Vector3.one;
                content.transform.localPosition = Vector3.zero;
                content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                content.transform.localRotation = Quaternion.identity;
                _button = content.GetComponent<Button>();
                _button.onClick.AddListener(OnClick);
            }
            
            // The container decides what happens next; state is not changed here.
            _container.OnItemShow(this);
        }
    }

    public void ForceShow()
    {
        if (state == State.Hide || state == State.SlideOut || state == State.None)
        {
            if (_content == null)
            {
                GameObject content = AssetUtility.CreateMapEntryButton(buttonPrafebName);
                _content = content.transform;
                content.name = "Content";
                content.transform.SetParent(transform);
                content.transform.localScale = Vector3.one;
                content.transform.localPosition = Vector3.zero;
                content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                content.transform.localRotation = Quaternion.identity;
                _button = content.GetComponent<Button>();
                _button.onClick.AddListener(OnClick);
            }

            // Unlike Show, the entry is first moved to the front of the container's items.
            _container.SetAsFirstItem(this);
            _container.OnItemForceShow(this);
        }
    }

    public void Hide(bool notRemoveFromList = false)
    {
        // An already hidden entry just reports to the container again with the new flag; from None
        // or SlideOut nothing happens.
        if (state == State.Hide)
        {
            this.notRemoveFromList = notRemoveFromList;
            _container.OnItemHide(this);
        }
        else if (state == State.MoveUp || state == State.Stay || state == State.SlideIn)
        {
            this.notRemoveFromList = notRemoveFromList;
            SetState(State.SlideOut);
        }
    }

    public virtual void OnClick()
    {
 
    }

    public void SetMoveTargetX(float x)
    {
        _targetAnchroedPos.x = x;
        // Off-screen entries jump straight to the target since nothing is animating.
        if (state == State.None || state == State.Hide)
        {
            _rTrans.anchoredPosition = new Vector2(x, _rTrans.anchoredPosition.y);
        }
    }

    public void SetMoveTargetY(float y)
    {
        _targetAnchroedPos.y = y;
        // As with X, off-screen entries are placed at the new Y at once.
        if (state == State.None || state == State.Hide)
        {
            _rTrans.anchoredPosition = new Vector2(_rTrans.anchoredPosition.x, y);
        }
    }

    public float GetHeigth()
    {
        return _rTrans.rect.height;
    }

    public void SetState(State s)
    {
        // A slide-out cannot turn into a move; this check comes first so a queued nextState also
        // survives.
        if (state == State.SlideOut && s == State.MoveUp)
            return;

        // Any queued move is dropped, even when the requested state is the current one.
        nextState = State.None;
        if (state == s)
            return;

        // The hook sees the old state before it is replaced.
        ChangedState(state, s);

        state = s;
        switch (state)
        {
            case State.Hide:
                _container.OnItemHide(this);
                // Requires _content to exist, since entering Hide deactivates it.
                _content.gameObject.SetActive(false);
                break;
            case State.MoveUp:
                _posBefroreMove = _rTrans.anchoredPosition.y;
                _moveUpTimeCur = 0;
                break;
            case State.SlideIn:
                // State is already SlideIn here, so SetMoveTargetX only records the target without
                // snapping, and the start X is the current position.
                SetMoveTargetX(_container.posXOutScreen);
                _content.gameObject.SetActive(true);
                _posBefroreMove = _rTrans.anchoredPosition.x;
                _slideTimeCur = 0;
                break;
            case State.SlideOut:
                // The container is notified before the target switches to its in-screen X.
                _container.OnItemSlideOut(this);
                SetMoveTargetX(_container.poxXInScreen);
                _posBefroreMove = _rTrans.anchoredPosition.x;
                _slideTimeCur = 0;
                break;
            case State.Stay:
                break;
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called on each actual state change before the new state is
    /// stored.
    /// </summary>
    protected virtual void ChangedState(State fromState, State toState)
    { 
    
    }
}
