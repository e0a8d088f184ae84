/*
 * Base popup panel that animates itself in and out. ShowPopupPanel and HidePopupPanel store the
 * animation info (stopping any running transition), run the start hook and play child
 * UIElementEffects. They then pick an effect from the info's way type; slide, fade and jelly
 * effects call the matching done hook when they finish, while NONE calls it at once. The done
 * hooks raise OnShowDone or OnHideDone, and a finished hide deactivates the panel and destroys it
 * unless UIManager holds a cached object for its type. The _showing and _hiding flags let StopAnim
 * complete an interrupted transition.
 */
using System;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

public class PopupPanel : MonoBehaviour, IEscape {
    public delegate void OnDoneHandler ();
    public event OnDoneHandler OnShowDone;
    public event OnDoneHandler OnHideDone;
    public Transform mainContent;
    public UserInfoParams userInfoParams;

    /// <summary>
    /// Tag set on slide sequences so StopAnim can stop exactly these actions by tag.
    /// </summary>
    public int animActionTag = 2000001;
    private bool _showing;
    private bool _hiding;

    protected UIBoxOverlayInfo _uiBoxOverlayInfo;
    private CanvasGroupFade _canvasGroupFade;
    private CurveTemplate _popupJellyCurve;
    private UIElementEffect[] _uiEffects;

    /// <summary>
    /// Rest position and scale of mainContent, captured in Awake; slides move relative to them and
    /// StopAnim restores them.
    /// </summary>
    private Vector3 _originalPos;
    private Vector3 _originalScale;

    protected PopupPanelAnimInfo _popupPanelAnimInfo;

    /// <summary>
    /// Escape is refused while a tutorial is active.
    /// </summary>
    public virtual bool CanEscape () {
        if(!TutorManager.isTutorAct())
        {
            return true;
        }
        return false;
    }

    public virtual void BoxOverlayClick () {
    }

    /// <summary>
    /// DEFAULT maps to the jelly curve and Recover to a fade; any unlisted way type gives NONE,
    /// which completes the transition immediately. The base mapping never returns DIY.
    /// </summary>
    protected virtual PopupEffectType GetEffectTypeByWayType (PopupPanelWayType showType) {
        if (showType == PopupPanelWayType.DEFAULT) {
            return PopupEffectType.JELLY;
        } else if (showType == PopupPanelWayType.Recover) {
            return PopupEffectType.FADE;
        } else if (showType == PopupPanelWayType.SLIDE_UP) {
            return PopupEffectType.SLIDE_UP;
        } else if (showType == PopupPanelWayType.SLIDE_LEFT) {
            return PopupEffectType.SLIDE_LEFT;
        } else if (showType == PopupPanelWayType.SLIDE_RIGHT) {
            return PopupEffectType.SLIDE_RIGHT;
        } else if (showType == PopupPanelWayType.SLIDE_DOWN) {
            return PopupEffectType.SLIDE_DOWN;
        } else {
            return PopupEffectType.NONE;
        }
    }

    protected virtual void OnShowEffectStart () {
        _showing = true;
        gameObject.SetActive (true);
        PlayShowEffectSound ();

        // Opening a popup hides the BlackBar, and OnHideEffectStart shows it again.
        if (BlackBar.Current != null && BlackBar.Current.IsShow) {
            BlackBar.Current.Hide ();
        }

        SetUserInfo (true);

        Tracker.Instance.TrackPanelOpen (_popupPanelAnimInfo.trackV1.ToString(), _popupPanelAnimInfo.trackV4);

		EventManager.ExecuteEvent ("UI_VIEW_SHOW_START", gameObject.name);
        
    }

    protected virtual void PlayShowEffectSound () {
        SoundManager.Instance.WindowOpen (1);
    }

    protected virtual void OnShowEffectDone () {
        _showing = false;
        if (OnShowDone != null) {
            OnShowDone ();
        }
		EventManager.ExecuteEvent ("UI_VIEW_SHOW_FINISHED", gameObject.name);
    }

    protected virtual void OnHideEffectStart () {
        _hiding = true;
        PlayHideEffectSound ();

        if (BlackBar.Current != null && !BlackBar.Current.IsShow) {
            BlackBar.Current.Show ();
        }

        Tracker.Instance.TrackPanelClose (_popupPanelAnimInfo.trackV1.ToString (), _popupPanelAnimInfo.trackV3, _popupPanelAnimInfo.trackV4);
    }

    protected virtual void PlayHideEffectSound () {
        SoundManager.Instance.WindowClose (1);
    }

    protected virtual void OnHideEffectDone () {
        // _hiding is cleared first so the StopAnim inside SetAnimInfo below does not call this
        // method again.
        _hiding = false;

        SetUserInfo (false);
        gameObject.SetActive (false);

        if (OnHideDone != null) {
            OnHideDone ();
        }

        // Panels with a cached object are kept and reset for reuse; the others are destroyed.
        if (UIManager.Instance.GetCacheGameObject (_popupPanelAnimInfo.popupPanelType) == null) {
            Destroy (gameObject);
        } else {
                SetAnimInfo (null);
        }
    }

    protected virtual void Awake () {
        // The name without "(Clone)" is what the UI_VIEW_SHOW_* events carry.
        gameObject.tag = "IEscape";
        gameObject.name = gameObject.name.Replace ("(Clone)", string.Empty);

        _uiBoxOverlayInfo = gameObject.GetComponent<UIBoxOverlayInfo>();
        if (_uiBoxOverlayInfo == null) {
            _uiBoxOverlayInfo = gameObject.AddComponent<UIBoxOverlayInfo>();
        }
        _uiBoxOverlayInfo.BoxOverlayClick = BoxOverlayClick;

        // Without an assigned content root the whole panel is animated.
        if (mainContent == null) {
            mainContent = transform;
        }
        UpdateOriginalPos ();
        UpdateOriginalScale ();

        // Both helper components are added when missing, so later code can use them without null
        // checks.
        _canvasGroupFade = mainContent.gameObject.GetComponent<CanvasGroupFade> ();
        if (_canvasGroupFade == null) {
            _canvasGroupFade = mainContent.gameObject.AddComponent<CanvasGroupFade>();
        }
    }

    protected virtual void OnDestroy () {
        // Destroying the panel mid-transition still hides user info and stops the running
        // animations.
        SetUserInfo (false);

        SetAnimInfo (null);
    }

    public bool IsShowOrHide () {
        return _showing || _hiding;
    }

    public void UpdateOriginalPos () {
        _originalPos = mainContent.localPosition;
    }

    public void UpdateOriginalScale () {
        _originalScale = mainContent.localScale;
    }

    protected virtual int GetExtraYoffset () {
        return 0;
    }

    public void ShowPopupPanel (PopupPanelAnimInfo info) {
        SetAnimInfo (info);
        // Moving the panel to the last sibling draws it above its siblings.
        transform.SetAsLastSibling ();
        OnShowEffectStart ();
        _uiEffects = gameObject.GetComponentsInChildren<UIElementEffect> ();
        for (int i = 0; i < _uiEffects.Length; i++) {
			_uiEffects [i].ShowAnim ();
        }

        PopupEffectType effectType = GetEffectTypeByWayType (info.wayType);
        MTFiniteTimeAction act = null;
		// Design resolution defaults to 1920x1080 unless the main camera has a CameraAdapter,
		// whose design size then sets the slide-in start offset.
		float _desWidth = 1920;
		float _designHeight = 1080;
		if (Camera.main.GetComponent<QuabeRex.CameraAdapter> () != null) {
			_desWidth = Camera.main.GetComponent<QuabeRex.CameraAdapter> ().designWidth;
			_designHeight = Camera.main.GetComponent<QuabeRex.CameraAdapter> ().designHeight;
		}
		switch (effectType) {
		case PopupEffectType.SLIDE_DOWN:
			// Slide-down starts one design height (plus any subclass offset) above the rest
			// position and moves down; the other slides start a design height or width away on the
			// side opposite their travel.
			mainContent.localPosition = _originalPos + (_designHeight + GetExtraYoffset()) * Vector3.up;
			act = ShowSideAnim (_originalPos,0,-1,0.65f);
			break;
		case PopupEffectType.SLIDE_UP:
			mainContent.localPosition = _originalPos + (_designHeight) * Vector3.down;
			act = ShowSideAnim (_originalPos,0,1, 0.65f);
			break;
		case PopupEffectType.SLIDE_RIGHT:
			mainContent.localPosition = _originalPos + (_desWidth) * Vector3.left;
			act = ShowSideAnim (_originalPos,1,0, 0.65f);
			break;
		case PopupEffectType.SLIDE_LEFT:
			mainContent.localPosition = _originalPos + (_desWidth) * Vector3.right;
			act = ShowSideAnim (_originalPos,-1,0, 0.65f);
			break;
		case PopupEffectType.FADE:
			_canvasGroupFade.FadeInAnim (OnShowEffectDone);
			break;
		case PopupEffectType.JELLY:
			_popupJellyCurve = AssetUtility.CreateCurveTemplate ("popupJellyCurve_in");
			_popupJellyCurve.info.duration = 0.85f;
			_popupJellyCurve.target = mainContent;
			_popupJellyCurve.endCallBack = OnShowEffectDone;
			_popupJellyCurve.isExecute = true;
			break;
		// DIY does nothing here, so a subclass that returns it must call OnShowEffectDone itself,
		// or the panel stays in the showing state.
		case PopupEffectType.DIY:
			break;
		default:
			OnShowEffectDone();
			break;
		}

		if (act != null) {
			// The done hook runs as the last step of the tagged sequence.
			MTSequence seq = new MTSequence (act, new MTCallFunc (OnShowEffectDone));
			seq.Tag = animActionTag;
			mainContent.gameObject.RunActions (seq);
		}
    }

    public void HidePopupPanel (PopupPanelAnimInfo info) {
        // A second hide request during a hide is ignored; a hide during a show first finishes the
        // show through SetAnimInfo.
        if (_hiding) {
            return;
        }

        SetAnimInfo (info);
        OnHideEffectStart ();
        _uiEffects = gameObject.GetComponentsInChildren<UIElementEffect> ();
        for (var i = 0; i < _uiEffects.Length; i++) {
			_uiEffects [i].HideAnim ();
        }

        PopupEffectType effectType = GetEffectTypeByWayType (info.wayType);
        MTFiniteTimeAction act = null;

        switch (effectType) {
			case PopupEffectType.SLIDE_DOWN:
				// Hide slides use the screen size in pixels, not the design size, for their travel
				// distance.
				act = HideSideAnim (0.3f, _originalPos + Screen.height * Vector3.down + GetExtraYoffset () * Vector3.down);
				break;
			case PopupEffectType.SLIDE_UP:
			      act = HideSideAnim (0.3f,_originalPos + Screen.height * Vector3.up);
				break;
			case PopupEffectType.SLIDE_RIGHT:
				act = HideSideAnim (0.3f,_originalPos + Screen.width * Vector3.left);
				break;
			case PopupEffectType.SLIDE_LEFT:
				act =  HideSideAnim (0.3f,_originalPos + Screen.width * Vector3.right);
				break;
			case PopupEffectType.FADE:
				_canvasGroupFade.FadeOutAnim (OnHideEffectDone);
				break;
			case PopupEffectType.JELLY:
				_popupJellyCurve = AssetUtility.CreateCurveTemplate ("popupJellyCurve_out");
				_popupJellyCurve.info.duration = 0.45f;
				_popupJellyCurve.target = mainContent;
				_popupJellyCurve.endCallBack = OnHideEffectDone;
				_popupJellyCurve.isExecute = true;
				break;
			case PopupEffectType.DIY:
				break;
		default:
            OnHideEffectDone();
            break;
        }

		if (act != null) {
			MTSequence seq = new MTSequence (act, new MTCallFunc (OnHideEffectDone));
			seq.Tag = animActionTag;
			mainContent.gameObject.RunActions (seq);
		}
    }

	public MTFiniteTimeAction ShowSideAnim(Vector3 targetPos, int x, int y, float time){
		// Bounce-in: the rates scale 100- and 80-unit offsets by screen size and direction. Time
		// is divided by 0.68 because the three phases take 0.5, 0.1 and 0.08 of it, so they add up
		// to the requested time. With 0.65 s, the content eases about 0.48 s to 100 past the
		// target, takes 0.10 s back to 80 short of it, then 0.08 s onto it.
		float _rateX = Screen.width / 1080f * x , _rateY = Screen.height / 1920f * y;
		time /= 0.68f;
		MTFiniteTimeAction fu = new MTEaseIn(new MTMoveTo(0.5f * time, new Vector3(targetPos.x+100f*_rateX,targetPos.y+100f*_rateY,targetPos.z)), 2.0f);
		MTFiniteTimeAction dowm = new MTMoveTo(0.1f * time, new Vector3(targetPos.x-80f*_rateX,targetPos.y-80f*_rateY,targetPos.z));
		MTFiniteTimeAction dowm2 = new MTMoveTo(0.08f * time, new Vector3(targetPos.x,targetPos.y,targetPos.z));
		return new MTSequence (fu, dowm, dowm2);
	}

	public MTFiniteTimeAction HideSideAnim(float time, Vector3 targetPos){
		// A single eased move over the given time; the caller's sequence adds the completion step.
		return new MTEaseIn (new MTMoveTo (time, targetPos), 2.0f);
	}

    public void StopAnim () {
        // The jelly curve is halted only while it still targets this panel's content.
        if (_popupJellyCurve != null && _popupJellyCurve.target == mainContent) {
            _popupJellyCurve.isExecute = false;
        }
        _popupJellyCurve = null;

        if (_canvasGroupFade != null) {
            _canvasGroupFade.StopActionAnim ();
            _canvasGroupFade.ResetAlpha ();
        }
        if (mainContent != null) {
			mainContent.gameObject.StopAction (animActionTag);
            mainContent.localPosition = _originalPos;
            mainContent.localScale = _originalScale;
        }
        if (_uiEffects != null) {
            for (int i = 0; i < _uiEffects.Length; i++) {
                _uiEffects[i].StopEffect ();
            }
            _uiEffects = null;
        }

        // Pending transitions are finished through their done hooks so events and flags match an
        // ended transition; an interrupted hide can therefore still deactivate or destroy the
        // panel.
        if (_showing) {
            OnShowEffectDone();
        }
        if (_hiding) {
            OnHideEffectDone();
        }
    }

    protected void SetUserInfo (bool value) {
        // Shows or hides the shared UserInfo bar with this panel's parameters when one exists.
        if (value) {
            if (UserInfo.Current != null) {
                UserInfo.Current.Show (userInfoParams);
            }
        } else {
            if (UserInfo.Current != null) {
                UserInfo.Current.Hide (userInfoParams);
            }
        }
    }

    protected void SetAnimInfo (PopupPanelAnimInfo info) {
        // Any running transition is stopped and completed before the new info replaces the old
        // one.
        StopAnim ();
        _popupPanelAnimInfo = info;
    }
}
