using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Releases a pressed view: from the pressed size it springs past its size to overScale and
/// settles back.
/// </summary>
public class UIElementEffectClickUpAction : UIElementEffectBaseAction
{
    public float pressedScale = 0.9f;
    public float overScale = 1.05f;
    public float duration = 0.16f;

    protected override MTFiniteTimeAction CreateAction(Transform effectView)
    {
        Vector3 scale = effectView.localScale;
        return new MTSequence(
            new MTScaleTo(0f, scale * pressedScale),
            new MTScaleTo(duration * 0.5f, scale * overScale),
            new MTScaleTo(duration * 0.5f, scale));
    }
}
