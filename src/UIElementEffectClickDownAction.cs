using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Presses the view in: it shrinks to pressedScale of its size.
/// </summary>
public class UIElementEffectClickDownAction : UIElementEffectBaseAction
{
    public float pressedScale = 0.9f;
    public float duration = 0.1f;

    protected override MTFiniteTimeAction CreateAction(Transform effectView)
    {
        return new MTScaleTo(duration, effectView.localScale * pressedScale);
    }
}
