/*
 * Supplies the base action with an MTFadeOut, so StartAction runs it and returns duration as the
 * animation's length in seconds.
 */
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Fades the view out.
/// </summary>
public class UIElementEffectFadeOutAction : UIElementEffectBaseAction
{
    public float duration = 0.3f;

    protected override MTFiniteTimeAction CreateAction(Transform effectView)
    {
        return new MTFadeOut(duration);
    }
}
