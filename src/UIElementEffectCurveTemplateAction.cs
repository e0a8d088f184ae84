using System;
using UnityEngine;

/// <summary>
/// Plays the curve template named by name (a prefab under "CurveTemplate/") on the view; the
/// template object is removed when the curve ends or the action is stopped.
/// </summary>
public class UIElementEffectCurveTemplateAction : UIElementEffectBaseAction
{
    public new string name;

    private CurveTemplate _curve;

    public override float StartAction(Transform effectView, Action finishCallback)
    {
        StopAction();
        CurveTemplate curve = AssetUtility.CreateCurveTemplate(name);
        if (curve == null)
        {
            MTDebug.LogError("UIElementEffectCurveTemplateAction: no curve template " + name);
            if (finishCallback != null)
            {
                finishCallback();
            }
            return 0f;
        }
        _curve = curve;
        curve.target = effectView;
        curve.endCallBack = () =>
        {
            if (_curve == curve)
            {
                _curve = null;
            }
            if (finishCallback != null)
            {
                finishCallback();
            }
        };
        curve.isExecute = true;
        return curve.Length;
    }

    public override void StopAction()
    {
        if (_curve != null)
        {
            Destroy(_curve.gameObject);
            _curve = null;
        }
    }
}
