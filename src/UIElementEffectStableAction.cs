using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// Keeps the view as it is for delayTime seconds.
/// </summary>
public class UIElementEffectStableAction : UIElementEffectBaseAction
{
    public float delayTime;

    protected override MTFiniteTimeAction CreateAction(Transform effectView)
    {
        return new MTDelayTime(delayTime);
    }
}
