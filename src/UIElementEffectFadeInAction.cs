using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Makes the view transparent, waits delayTime seconds and fades it in.
/// </summary>
public class UIElementEffectFadeInAction : UIElementEffectBaseAction
{
    public float delayTime;
    public float duration = 0.3f;

    protected override MTFiniteTimeAction CreateAction(Transform effectView)
    {
        return new MTSequence(new MTFadeTo(0f, 0f), new MTDelayTime(delayTime), new MTFadeIn(duration));
    }
}
