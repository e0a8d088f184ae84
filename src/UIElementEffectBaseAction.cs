using System;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// One animation of a UIElementEffect, played on its effect view. StartAction stops the previous
/// run, starts the animation, calls finishCallback when it ends and returns its length in
/// seconds; StopAction ends it early without the callback. The base action has no animation and
/// finishes at once.
/// </summary>
public class UIElementEffectBaseAction : MonoBehaviour
{
    private MTActionState _state;

    public virtual float StartAction(Transform effectView, Action finishCallback)
    {
        StopAction();
        MTFiniteTimeAction action = CreateAction(effectView);
        _state = MTActionManager.RunActions(effectView.gameObject, action, new MTCallFunc(() =>
        {
            _state = null;
            if (finishCallback != null)
            {
                finishCallback();
            }
        }));
        return action.Duration;
    }

    public virtual void StopAction()
    {
        MTActionManager.StopAction(_state);
        _state = null;
    }

    protected virtual MTFiniteTimeAction CreateAction(Transform effectView)
    {
        return new MTDelayTime(0f);
    }
}
