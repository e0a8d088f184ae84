/*
 * Map character driven by an external per-frame call to Step. MoveTo only stores a target. Step
 * then walks toward it once the animator is in a move state: from Sit it plays StandUp first, and
 * from Stand it starts the walk or run animation. On arrival the character snaps to the target,
 * rotates to its orientation, and only then fires the move callback. Speech and image bubbles come
 * from BubbleExtension on headRoot. Pausing can deactivate the GameObject and remember the
 * animator state so it can be replayed on resume.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CinemaDirector;

public class MapCharactorObject : MapObject
{
    /// <summary>
    /// These strings are used directly as animator state names in Play and IsName.
    /// </summary>
    public static string StandAction = "Stand";
    public static string SitAction = "Sit";
    public static string WalkAction = "Walk";
    public static string StandUpAction = "StandUp";

    #region private and protected member
    /// <summary>
    /// Candidate idle points that ChangeMapPoint picks from.
    /// </summary>
    public HashSet<MapPoint> IdelPoints = new HashSet<MapPoint>();
    public Mesh[] skins;
    public GameObject headRoot;
    /// <summary>
    /// Starts at int.MinValue so the first SetSkin call with any valid index, including -1, is
    /// applied.
    /// </summary>
    int _currSkinIndex = int.MinValue;
    /// <summary>
    /// Set by every PlayAnim call and cleared on the next Step. While it is set, Step and
    /// IsFreeAnim do not read the animator state, which may still report the old state.
    /// </summary>
    bool _justChangeAnim = false;

    List<MapPoint> _targetIdelPoints = new List<MapPoint>();
    MapPoint _currMapPoint;
    MapPoint _lastMapPoint;
    Cutscene _currCutscene;
    MoveTarget _moveTarget;
    CharactorMoveAnimConfigItem _currCharactorMoveAnimConfigItem;
    string _currMoveAnim;
    OnActionFinish _onMoveFinish;
    /// <summary>
    /// Ratio of the agent speed to the animation's authored speed. It is applied to Animator.speed
    /// while moving.
    /// </summary>
    float _moveAnimatorSpeed = 1;

    /// <summary>
    /// Short name hash of the animator state saved on pause, so it can be replayed when the object
    /// is reactivated.
    /// </summary>
    int _currAnimationHashCode;

    Quaternion _rotateTarget;
    /// <summary>
    /// A value greater than 0 means a rotation is running; -1 means none is.
    /// </summary>
    float _rotateTimeLength = -1;
    float _rotateTimeCount = -1;
    OnActionFinish _onRotateFinishAction;

    Vector3 floatintEmojiOffset = new Vector3(0f, 0, 0f);

    FloatingEmoji _floatingEmoji;
	#endregion
	#region public properties
    /// <summary>
    /// The getter loads the Walk item on first use. The setter reapplies the current agent speed
    /// when the item changes, so the animation and the walk/run choice follow the new item.
    /// </summary>
    public CharactorMoveAnimConfigItem CurrCharactorMoveAnimConfigItem
    {
        get
        {
            if (_currCharactorMoveAnimConfigItem == null)
            {
                _currCharactorMoveAnimConfigItem = CharactorMoveAnimConfig.Current.GetAnimItem(id, WalkAction);
            }
            return _currCharactorMoveAnimConfigItem;
        }
        set
        {
            if (_currCharactorMoveAnimConfigItem != value)
            {
                _currCharactorMoveAnimConfigItem = value;
                SetSpeed(NavMeshAgent.speed);
            }
        }
	}

    #endregion
    #region public properties
    public MapPoint LastMapPoint { get { return _lastMapPoint; } }
    public MapPoint CurrMapPoint { get { return _currMapPoint; } }
    public Cutscene CurrCutscene { get { return _currCutscene; } }
    public UnityEngine.AI.NavMeshAgent NavMeshAgent { get; private set; }
    public Animator Animator { get; private set; }
	public SkinnedMeshRenderer SkinnedMeshRenderer { get; private set; }
	#endregion

	#region public method
	/// <summary>
	/// Index -1 clears the mesh, and out-of-range indices are ignored. For example, with 3 skins
	/// the valid indices are -1 to 2. Setting the same index again does nothing.
	/// </summary>
	public override void SetSkin(int index)
    {
        if (index < -1 || index > skins.Length - 1)
        {
            return;
        }
        if (_currSkinIndex == index)
        {
            return;
        }
        _currSkinIndex = index;
        if (_currSkinIndex < 0)
        {
            SkinnedMeshRenderer.sharedMesh = null;
        }
        else
        {
            SkinnedMeshRenderer.sharedMesh = skins[_currSkinIndex];
        }
        base.SetSkin(index);
    }

    /// <summary>
    /// A talk bubble is chosen from TalkConfig only when the character is not paused, runs no
    /// cutscene of its own, and no blocking cutscene is active. Any open bubble is closed first. A
    /// talk item with an empty image becomes a speech bubble whose key is "sb.default." plus the
    /// item id; any other item shows its image.
    /// </summary>
    public override void PlayAnim(string animName, bool loop = false, float startTime = 0)
    {
        _justChangeAnim = true;
        Animator.Play(animName);
        if (!_pause && _currCutscene == null)
        {
            // bubble
            if (CutsceneManager.Current != null &&
                CutsceneManager.Current.Has(CutsceneStartType.Block))
            {
                // 会话期间不显示气泡
            }
            else
            {
                CloseBubbleAction();
                TalkItem talkItem = TalkConfig.Current.GetTalkId(id, animName, _currMapPoint == null ? string.Empty : _currMapPoint.id);
                if (talkItem != null)
                {
                    if (talkItem.image == string.Empty)
                    {
                        // speech bubble
                        SpeechBubble bubble = headRoot.Bubble<SpeechBubble>();
						if (bubble != null)
                        {
                            bubble.Speak(talkItem.delay, "sb.default."+talkItem.id, false, IsBubbleUsePadding());
                        }
					}
                    else
                    {
                        // Imagination bubble
                        ImaginationBubble bubble = headRoot.Bubble<ImaginationBubble>();
						if (bubble != null)
						{
							bubble.Image(talkItem.delay, talkItem.image, false, IsBubbleUsePadding());
						}
					}
				}
			}
		}
    }

    public bool IsBubbleUsePadding()
    {
        // the one who has long speak should use padding.
        return id.CompareTo("C1") == 0;
    }
    
    /// <summary>
    /// This overload only replays a state by hash. It does no bubble handling, so resuming does not
    /// re-trigger talk.
    /// </summary>
    public void PlayAnim(int animHashCode)
    {
        _justChangeAnim = true;
        Animator.Play(animHashCode);
    }
    
    /// <summary>
    /// Clicks are ignored while the character turns at the end of a move.
    /// </summary>
    public override void OnClick()
    {
        if (IsMoveRoate())
        {
            return;
        }
        base.OnClick();
    }

    public override bool PauseOrResume(bool pause)
    {
        return PauseOrResume(pause, true);
    }

    /// <summary>
    /// If the pause state does not change, base returns false and nothing here runs, so repeated
    /// calls are no-ops. On pause, the state hash is read before deactivation so it can be
    /// replayed. On resume, the object is reactivated before that replay. When changeActive is
    /// false, the object stays active and only bubbles, emoji, cutscene and agent are affected. The
    /// agent is not re-enabled here; Step does that when a move continues.
    /// </summary>
    public bool PauseOrResume(bool pause, bool changeActive)
    {
        if (!base.PauseOrResume(pause))
        {
            return false;
        }
        
        SpeechBubble sb = headRoot.Bubble<SpeechBubble>();
        if (sb != null)
        {
            sb.PauseOrResume(pause);
        }
        ImaginationBubble ib = headRoot.Bubble<ImaginationBubble>();
        if (ib != null)
        {
            ib.PauseOrResume(pause);
        }
        if (_floatingEmoji != null)
        {
            _floatingEmoji.PauseOrResume(pause);
        }

        if (pause)
        {
            if (_currCutscene != null)
            {
                _currCutscene.Pause();
            }
            NavMeshAgent.enabled = false;
            if (changeActive)
            {
                _currAnimationHashCode = Animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (changeActive)
            {
                gameObject.SetActive(true);
                PlayAnim(_currAnimationHashCode);
            }
            if (_currCutscene != null)
            {
                _currCutscene.Resume();
            }
        }
        return true;
    }

    public void SetSpeed(float value)
    {
        SetSpeed(value, true);
    }

    /// <summary>
    /// The speed is first raised to at least walkSpeed. Walk is chosen when no run speed is set
    /// above walk, or when the speed is below runSpeed; otherwise run is chosen. Example with walk
    /// 2 and run 5: a value of 3 gives walk at animator ratio 1.5, 6 gives run at 1.2, and 1
    /// becomes 2 and walks at ratio 1. With checkAnim true, the animation changes only if a move
    /// state is already playing.
    /// </summary>
    void SetSpeed(float value, bool checkAnim)
    {
        value = Mathf.Max(CurrCharactorMoveAnimConfigItem.walkSpeed, value);
        if (CurrCharactorMoveAnimConfigItem.runSpeed < CurrCharactorMoveAnimConfigItem.walkSpeed ||
            value < CurrCharactorMoveAnimConfigItem.runSpeed)
        {
            _moveAnimatorSpeed = value / CurrCharactorMoveAnimConfigItem.walkSpeed;
            if (!checkAnim || CharactorMoveAnimConfig.Current.IsMove(id, Animator.GetCurrentAnimatorStateInfo(0)))
            {
                PlayAnim(CurrCharactorMoveAnimConfigItem.walkAnim);
            }
        }
        else
        {
            _moveAnimatorSpeed = value / CurrCharactorMoveAnimConfigItem.runSpeed;
            if (!checkAnim || CharactorMoveAnimConfig.Current.IsMove(id, Animator.GetCurrentAnimatorStateInfo(0)))
            {
                PlayAnim(CurrCharactorMoveAnimConfigItem.runAnim);
            }
        }
        NavMeshAgent.speed = value;
    }

    /// <summary>
    /// Determines whether this instance has asked by player to move.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance has player request move;otherwise, <c>false</c>.
    /// </returns>
    public bool IsMoveRoate()
    {
        // Only the turn that Step starts on arrival counts, because it alone uses
        // OnMoveRotateFinished as its callback. A RotateTo call with any other callback does not
        // count.
        return _rotateTimeLength > 0 && _onRotateFinishAction == OnMoveRotateFinished;
    }
    
    /// <summary>
    /// Returns false when the config marks the object inactive, when a cutscene is running, or, if
    /// checkMapPoint is set, when the character is occupying a map point.
    /// </summary>
    public bool IsFreeStatus(bool checkMapPoint, bool checkWalk)
    {
        if (!IsActive() || _currCutscene != null)
        {
            return false;
        }
        if (checkMapPoint && _currMapPoint != null)
        {
            return false;
        }
        return IsFreeAnim(checkWalk);
    }

    /// <summary>
    /// The character counts as free only when it is not turning, no animation was just played, and
    /// it is in Sit or Stand, or in a move state when checkWalk is set.
    /// </summary>
    public bool IsFreeAnim(bool checkWalk)
    {
        if (_rotateTimeLength > 0)
        {
            return false;
        }
        if (!_justChangeAnim)
        {
            var currAnimInfo = Animator.GetCurrentAnimatorStateInfo(0);
            if (checkWalk && CharactorMoveAnimConfig.Current.IsMove(id, currAnimInfo))
            {
                return true;
            }
            return currAnimInfo.IsName(SitAction) || currAnimInfo.IsName(StandAction);
        }
        return false;
    }

    public bool IsAnim(params string[] anims)
    {
        var currAnimInfo = Animator.GetCurrentAnimatorStateInfo(0);
        for (int i = 0; i < anims.Length; i++)
        {
            if (currAnimInfo.IsName(anims[i]))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAnim(HashSet<string> anims)
    {
        var currAnimInfo = Animator.GetCurrentAnimatorStateInfo(0);
        foreach (var item in anims)
        {
            if ( currAnimInfo.IsName(item))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every usable point within 20 units is a candidate, other than the last one. Of the points
    /// farther away, only the nearest is added. Example: usable points at distances 5, 12, 30 and
    /// 40 give candidates 5, 12 and 30. If no usable point lies 20 or more away, the last map point
    /// itself is added, so it can be chosen again. One candidate is then picked at random and
    /// triggered.
    /// </summary>
    public void ChangeMapPoint()
    {
        _targetIdelPoints.Clear();
        MapPoint nearestPoint = _lastMapPoint;
        float nearestDistance = float.MaxValue;
        foreach (var item in IdelPoints)
        {
            if (_lastMapPoint != item && item.CanAction(true))
            {
                float tempDistance = (item.transform.position - transform.position).magnitude;
                if (tempDistance < 20f)
                {
                    _targetIdelPoints.Add(item);
                }
                else if (nearestDistance > tempDistance)
                {
                    nearestPoint = item;
                    nearestDistance = tempDistance;
                }
            }
        }
        if (nearestPoint != null)
        {
            _targetIdelPoints.Add(nearestPoint);
        }
        if (_targetIdelPoints.Count > 0)
        {
            nearestPoint = _targetIdelPoints[UnityEngine.Random.Range(0, _targetIdelPoints.Count)];
            nearestPoint.TriggerAction(false);
        }
    }

    /// <summary>
    /// Cancels everything in order: bubbles, map point, cutscene (which is skipped), and the
    /// pending move, whose callback gets interrupt true. It then forces Stand and unpauses by
    /// writing _pause directly.
    /// </summary>
    public void ResetAnim()
    {
        CloseBubbleAction();
        SetCurrMapPoint(null, false);
        SetCurrCutscene(null);
        MoveTo(null, null);
        Animator.Play(StandAction);
        gameObject.SetActive(true);
        _pause = false;
    }

    /// <summary>
    /// Bubble&lt;T&gt; may create and bind a bubble just to stop it, and it returns null while no
    /// bubble parent is set.
    /// </summary>
    public void CloseBubbleAction()
    {
        SpeechBubble sb = headRoot.Bubble<SpeechBubble>();
        if (sb != null)
        {
            sb.Stop();
        }
        ImaginationBubble ib = headRoot.Bubble<ImaginationBubble>();
        if (ib != null)
        {
            ib.Stop();
        }
    }
       
	/// <summary>
	/// The existing emoji is reused unless it is missing or hidden, in which case a new one is
	/// attached. The 2D offset is placed in x and y with z set to 0.
	/// </summary>
	public void ShowFoatingEmoji(FloatEmojiType emojiType,float showTime,Vector2 offset,float delay=0,bool loop=true)
	{
		if (headRoot == null)
		{
			MTDebug.LogError(name+" head node is null! ");
            return;
		}
		if ((_floatingEmoji==null)||(_floatingEmoji.IsHided()))
		{
			_floatingEmoji = FloatingEmoji.AddToActor(this);
		}
		floatintEmojiOffset = new Vector3(offset.x, offset.y, 0);
		_floatingEmoji.Show(emojiType, showTime,floatintEmojiOffset, delay, loop);
	}
	public void CloseFloatingEmoji()
	{
        if (_floatingEmoji !=null && !_floatingEmoji.IsHided() )
        {
			_floatingEmoji.Hide();
        }
	}
       
    /// <summary>
    /// The current point's action is always stopped. Example: with last A and current null,
    /// SetCurrMapPoint(B, true) keeps A as the last point, while check false sets it to null.
    /// </summary>
    public void SetCurrMapPoint(MapPoint mapPoint, bool check)
    {
        if (_currMapPoint != null)
        {
            _currMapPoint.StopAction();
        }
        _lastMapPoint = check && _currMapPoint == null ? _lastMapPoint : _currMapPoint;
        _currMapPoint = mapPoint;
    }

    /// <summary>
    /// The old cutscene is skipped before it is replaced, so passing null simply ends it.
    /// </summary>
    public void SetCurrCutscene(CinemaDirector.Cutscene cutscene)
    {
        if (_currCutscene != null)
        {
            _currCutscene.Skip();
        }
        _currCutscene = cutscene;
    }

    /// <summary>
    /// Any previous move is finished with interrupt true, and its callback runs before the new
    /// target and callback are stored.
    /// </summary>
    public void MoveTo(Vector3 position, Quaternion rotation,OnActionFinish onMoveFinish)
    {
        MoveFinish(true);
        _moveTarget = new MoveTarget(position, rotation);
        _onMoveFinish = onMoveFinish;
    }
    public void MoveTo(Transform pos,OnActionFinish onMoveFinish)
    {
        MoveFinish(true);
        // A null transform clears the target, because FromTransfrom throws on null.
        _moveTarget = (pos == null ?null:MoveTarget.FromTransfrom(pos));
        _onMoveFinish = onMoveFinish;
    }

    /// <summary>
    /// The callback is cleared first so that stopping does not notify the interrupted move.
    /// </summary>
    public void StopMoving()
    {
        _onMoveFinish = null;
        MoveTo(null, (OnActionFinish)null);
    }

    /// <summary>
    /// During the final turn, this finishes the rotation. Its callback, OnMoveRotateFinished,
    /// re-enters here, and since the rotate callback is already cleared, the else branch then
    /// clears the move. The move callback is copied and cleared before it is invoked, so a callback
    /// that starts a new move is not overwritten.
    /// </summary>
    void MoveFinish(bool interrupt)
    {
        if (IsMoveRoate())
        {
            RotateFinish(interrupt);
        }
        else
        {
            _currCharactorMoveAnimConfigItem = null;
            Animator.speed = 1f;
            _moveTarget = null;
            NavMeshAgent.enabled = false;
            OnActionFinish tempAction = _onMoveFinish;
            _onMoveFinish = null;
            if (tempAction != null)
            {
                tempAction.Invoke(this, interrupt);
            }
        }
    }

    public void OnMoveRotateFinished(MapCharactorObject mco, bool interrupt)
    {
        MoveFinish(interrupt);
    }

    /// <summary>
    /// The turn takes angle / 360 seconds, so one full turn per second, with a 0.01-second minimum.
    /// For example, 90 degrees takes 0.25 seconds. Any running rotation is finished first with
    /// interrupt true.
    /// </summary>
    public void RotateTo(Quaternion rotation, OnActionFinish onRotateFinish)
    {
        RotateFinish(true);
        _rotateTimeLength = Mathf.Max(Quaternion.Angle(transform.rotation, rotation) / 360f, 0.01f);
        _rotateTarget = rotation;
        _onRotateFinishAction = onRotateFinish;
    }

    /// <summary>
    /// Resets the rotation state before invoking the callback, so the callback can safely start a
    /// new rotation.
    /// </summary>
    void RotateFinish(bool interrupt)
    {
        _rotateTimeLength = -1;
        _rotateTimeCount = 0f;
        OnActionFinish tempAction = _onRotateFinishAction;
        _onRotateFinishAction = null;
        if (tempAction != null)
        {
            tempAction.Invoke(this, interrupt);
        }
    }

    // return false means maybe some process has some time.
    public bool IsMovingStatus()
    {
        return _moveTarget != null || IsMoveRoate();
    }

    public bool IsMovingDone()
    {
        // The move counts as arrived once the path is computed and the remaining distance is
        // within the agent's stopping distance.
        return !NavMeshAgent.pathPending && NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance;
    }

    #endregion

    #region Inhert method callback

    /// <summary>
    /// The components are fetched before base.Awake. The id that SetSpeed and ResetAnim need for
    /// config lookups is set inside base.Awake, so those two calls must come after it.
    /// </summary>
    protected override void Awake()
    {
        gameObject.tag = "Player";
        NavMeshAgent = gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
        Animator = gameObject.GetComponent<Animator>();
        SkinnedMeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        base.Awake();
        SetSpeed(NavMeshAgent.speed);
        ResetAnim();
    }

    void Start()
    {
        Renderer[] rarr = GetComponentsInChildren<Renderer>();
        if (rarr.Length > 0 )
        {
            // Child renderers are handed to a SetSortingOrder component, which is added only if at
            // least one renderer exists.
            SetSortingOrder so = gameObject.AddComponent<SetSortingOrder>();
            so.RendererList = rarr;
        }
    }

    public override void Step()
    {
        if (_pause)
        {
            return;
        }
        if (!_justChangeAnim)
        {
            AnimatorStateInfo info = Animator.GetCurrentAnimatorStateInfo(0);
            // A seated character with a move pending stands up first; the move begins once StandUp
            // hands over to a move state.
            if (info.IsName(SitAction))
            {
                if (_moveTarget != null)
                {
                    PlayAnim(StandUpAction);
                }
            }
            else if (info.IsName(StandAction))
            {
                if (_moveTarget != null)
                {
                    // Passing false for checkAnim forces the walk or run animation from Stand,
                    // which is how a pending move leaves Stand.
                    SetSpeed(NavMeshAgent.speed, false);
                }
            }
            else if (CharactorMoveAnimConfig.Current.IsMoveReturnAnim(id, info, out _currMoveAnim))
            {
                // animation update
                if (_moveTarget != null)
                {
                    bool moveDone = false;
                    // On the first step in a move state, the agent is enabled and given the
                    // destination. Arrival is checked only on later steps.
                    if (!NavMeshAgent.enabled)
                    {
                        NavMeshAgent.enabled = true;
                        NavMeshAgent.SetDestination(_moveTarget.Position);
                    }
                    else if (IsMovingDone())
                    {
                        moveDone = true;
                    }
                    else
                    {
                        // action data
                        CurrCharactorMoveAnimConfigItem = CharactorMoveAnimConfig.Current.GetAnimItem(id, _currMoveAnim);

                        // direction.
                        float cmd = NavMeshAgent.velocity.magnitude;
                        // The character is faced along the flattened desired velocity only while
                        // it is below full speed.
                        if (cmd < NavMeshAgent.speed)
                        {
                            Vector3 nextP = NavMeshAgent.desiredVelocity;
                            nextP.y = 0;
                            transform.LookAt(transform.position + nextP);
                        }

                        // other.
                        NavMeshAgent.velocity = NavMeshAgent.desiredVelocity.normalized * NavMeshAgent.speed;
                        Animator.speed = _moveAnimatorSpeed;
                    }
                    // On arrival the position is snapped exactly and the closing turn starts with
                    // OnMoveRotateFinished, so _onMoveFinish fires only after the turn ends with
                    // interrupt false.
                    if (moveDone)
                    {
                        gameObject.transform.position = _moveTarget.Position;
                        RotateTo(_moveTarget.Rotation, OnMoveRotateFinished);
                        _moveTarget = null;
                        NavMeshAgent.enabled = false;
                        PlayAnim(StandAction);
                    }
                }
                else
                {
                    // A move animation with no target means the move was cleared, so it is
                    // finished and the character goes back to Stand.
                    MoveFinish(true);
                    PlayAnim(StandAction);
                }
            }
        }
        else
        {
            // because animatorState use normalizeTime,cann't calc hash code once,not only when PlayAnim called.
            _justChangeAnim = false;
        }
        
        // Each Slerp starts from the already partly turned rotation, with t = elapsed / length.
        // For example, with a length of 0.25 s, after 0.1 s t is 0.4. Paused characters return
        // early above, so the turn timer does not advance while paused.
        if (_rotateTimeLength >0)
        {
            _rotateTimeCount += Time.deltaTime;
            if (_rotateTimeCount > _rotateTimeLength)
            {
                transform.rotation = _rotateTarget;
                RotateFinish(false);
            }
            else
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, _rotateTarget, _rotateTimeCount / _rotateTimeLength);
            }
        }
    }
    #endregion
    #region action delegate
    /// <summary>
    /// interrupt is true when a move or rotation is replaced or cancelled, and false when it
    /// completes in Step.
    /// </summary>
    public delegate void OnActionFinish(MapCharactorObject charactor, bool interrupt);
    #endregion

    /// <summary>
    /// Stores the target position and rotation as values, so changes to the source transform after
    /// the call do not affect it.
    /// </summary>
    class MoveTarget
    {
        public MoveTarget(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        /// <summary>
        /// Froms the transfrom.
        /// </summary>
        /// <returns>不会返回null</returns>
        /// <param name="transform">不能为null</param>
        public static MoveTarget FromTransfrom(Transform transform)
        {
            if (transform == null)
            {
                throw new ArgumentNullException();
            }
            return new MoveTarget(transform.position, transform.rotation);
        }
    }
}
