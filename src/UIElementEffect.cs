/*
 * Plays pluggable animation actions on a UI element's effect view: show, hide, press down, release
 * and an idle breathe. Only one action runs at a time. Starting another first stops the current
 * one and restores the transform snapshot taken in Awake. A finished show or release chains into
 * breathe, and a finished show can start an auto-hide timer. Input is disabled while show or hide
 * is playing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIElementEffect : MonoBehaviour {
    public static string UIElementEffectDefaultEffectViewName = "Content";

    public Transform effectView;
    public bool activeChange = false;

    public UIElementEffectBaseAction showAction;
    public UIElementEffectBaseAction hideAction;
    public UIElementEffectBaseAction downAction;
    public UIElementEffectBaseAction upAction;
    public UIElementEffectBaseAction breatheAction;

    /// <summary>
    /// A non-positive length disables auto-hide. Otherwise, the timer restarts each time a show
    /// action ends, and HideAnim fires when it runs out.
    /// </summary>
    public float autoHideTimeLength = -1f;
    private float _autoHideTimeLeft = -1f;

    /// <summary>
    /// Called when the current action ends, with true if StopEffect stopped it, which includes
    /// being replaced by a new action.
    /// </summary>
    public System.Action<bool> actionFinishCallback = null;

	Vector3 _scale;
	Vector3 _position;
	Vector3 _eulerAngles;
    private UIElementEffectBaseAction _currAction;

    private EventTriggerListener _listener;
    private Selectable _selectable;

    public bool IsShowAction {
        get {
            return _currAction != null && showAction == _currAction;
        }
    }

    public bool IsHideAction {
        get {
            return _currAction != null && hideAction == _currAction;
        }
    }

    public bool IsUpAction {
        get {
            return _currAction != null && upAction == _currAction;
        }
    }

    public bool IsDownAction {
        get {
            return _currAction != null && downAction == _currAction;
        }
    }

    public bool IsBreatheAction {
        get {
            return _currAction != null && breatheAction == _currAction;
        }
    }

    /// <summary>
    /// Stopping a show counts as its end too, so selection returns and the auto-hide timer starts
    /// even for an interrupted show.
    /// </summary>
    public void StopEffect() {
        if (_currAction != null) {
            _currAction.StopAction();
            ResetCurrAction(true);            
        }

        // The effect view returns to the Awake snapshot even when no action was running.
        effectView.localScale = _scale;
        effectView.localPosition = _position;
        effectView.localRotation = Quaternion.Euler(_eulerAngles);
    }

    public void SetSelectable(bool value) {
        if (_listener != null) {
            _listener.enabled = value;
        }

        if (_selectable != null) {
            _selectable.interactable = value;
        }
    }

    /// <summary>
    /// The press listener is created only by TryDefaultSelectedAction; without it, the element
    /// never reacts to down or up.
    /// </summary>
    public bool IsSelectable() {
        if (_listener != null) {
            return _listener.enabled;
        }
        return false;
    }

    private void ResetCurrAction(bool interrupt) {
        if (IsShowAction) {
            SetSelectable(true);

            _autoHideTimeLeft = autoHideTimeLength;
        } else if (IsHideAction) {
            if (activeChange) {
                effectView.gameObject.SetActive(false);
            }
            SetSelectable(true);
        }

        if (actionFinishCallback != null) {
            actionFinishCallback(interrupt);
        }

        _currAction = null;
    }

    private void FinishAction() {
        // Read before ResetCurrAction clears the current action.
        bool breathe = IsUpAction || IsShowAction;

        ResetCurrAction(false);

        if (breathe) {
            ShowBreathe();
        }
    }

    private float TriggerAction(UIElementEffectBaseAction action) {
        float interval = 0;
        if (action != null) {
            // StopEffect runs before the new action is stored, so the old action's finish handling
            // and callback apply to the old action.
            StopEffect();

            _currAction = action;

            if (IsShowAction) {
                if (activeChange) {
                    effectView.gameObject.SetActive(true);
                }
                
                SetSelectable(false);
            } else if (IsHideAction) {
                _autoHideTimeLeft = -1f;
                SetSelectable(false);
            }

            // The action receives the effect view and FinishAction as its completion callback; its
            // return value is passed back to the caller, or 0 when no action is assigned.
            interval = action.StartAction(effectView, FinishAction);
        }
        return interval;
    }

    public float ShowAnim() {
        return TriggerAction(showAction);
    }

    public float HideAnim() {
        return TriggerAction(hideAction);
    }

    public float ShowBreathe() {
        return TriggerAction(breatheAction);
    }

    public  void OnDown(GameObject go) {
        if (IsSelectable()) {
            TriggerAction(downAction);
        }
    }

    public void OnUp(GameObject go) {
        if (IsSelectable()) {
            TriggerAction(upAction);
        }
    }

    public void TryDefaultSelectedAction() {
        // Missing down, up and hide actions get default components; the default hide is a stable
        // action with delayTime 1.
        if (downAction == null) {
            downAction = gameObject.AddComponent<UIElementEffectClickDownAction>();
        }

        if (upAction == null) {
            upAction = gameObject.AddComponent<UIElementEffectClickUpAction>();
        }

        if (hideAction == null) {
            UIElementEffectStableAction stableAction = gameObject.AddComponent<UIElementEffectStableAction>();
            stableAction.delayTime = 1;

            hideAction = stableAction;
        }

        // The listener is hooked up only once, so calling this again does not register OnDown and
        // OnUp twice.
        if (_listener == null) {
            _listener = EventTriggerListener.Get(gameObject);
            _listener.onDown += OnDown;
            _listener.onUp += OnUp;
        }
    }

    private void Awake() {
        // Without an assigned view, the first direct child named Content is used, falling back to
        // this object's own transform.
        if (effectView == null) {
            effectView = transform;

            for (int i = 0; i < transform.childCount; i++) {
                Transform trans = transform.GetChild(i);
                if (trans.name.CompareTo(UIElementEffectDefaultEffectViewName) == 0) {
                    effectView = trans;
                    break;
                }
            }
        }

		// This snapshot is the rest pose that StopEffect restores before each action.
		_scale = effectView.localScale;
		_position = effectView.localPosition;
		_eulerAngles = effectView.localRotation.eulerAngles;

        _selectable = GetComponent<Selectable>();
        if (_selectable != null) {
            TryDefaultSelectedAction();
        }

        // With activeChange set, the view starts inactive and is then activated and deactivated by
        // the show and hide actions.
        if (activeChange) {
            effectView.gameObject.SetActive(false);
        }
    }

    private void Update() {
        if (_autoHideTimeLeft > 0) {
            _autoHideTimeLeft -= Time.deltaTime;
            if (_autoHideTimeLeft <= 0) {
                HideAnim();
            }
        }
    }
}
