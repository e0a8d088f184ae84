using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies any number of objects along this template's curves at once. Each curve maps a flight's
/// progress (0..1 over its duration) to the share of its distance, scale change and rotation
/// applied on top of its start position and start scale; a flight with no start scale and no
/// scale change leaves the object's scale alone. The flight's end callback runs on arrival.
/// </summary>
public class AnimCurveTemplate : MonoBehaviour
{
    public AnimationCurve moveX = Linear();
    public AnimationCurve moveY = Linear();
    public AnimationCurve scaleCurveX = Linear();
    public AnimationCurve scaleCurveY = Linear();
    public AnimationCurve rotationCurve = Linear();

    private readonly List<AnimCurveInfo> _infos = new List<AnimCurveInfo>();

    private static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    }

    public void AddInfo(AnimCurveInfo info)
    {
        _infos.Add(info);
        Apply(info, 0f);
    }

    private void Update()
    {
        AnimCurveInfo[] infos = _infos.ToArray();
        for (int i = 0; i < infos.Length; i++)
        {
            AnimCurveInfo info = infos[i];
            if (info.curveObj == null)
            {
                _infos.Remove(info);
                continue;
            }
            info.timeCount += Time.deltaTime;
            float progress = info.duration > 0f ? Mathf.Clamp01(info.timeCount / info.duration) : 1f;
            Apply(info, progress);
            if (progress >= 1f)
            {
                _infos.Remove(info);
                if (info.endCallBack != null)
                {
                    info.endCallBack();
                }
            }
        }
    }

    private void Apply(AnimCurveInfo info, float progress)
    {
        Transform trans = info.curveObj.transform;
        trans.localPosition = new Vector3(
            info.startPos.x + info.distanceX * moveX.Evaluate(progress),
            info.startPos.y + info.distanceY * moveY.Evaluate(progress),
            trans.localPosition.z);
        if (info.startScale != Vector2.zero || info.scaleX != 0f || info.scaleY != 0f)
        {
            trans.localScale = new Vector3(
                info.startScale.x + info.scaleX * scaleCurveX.Evaluate(progress),
                info.startScale.y + info.scaleY * scaleCurveY.Evaluate(progress),
                trans.localScale.z);
        }
        if (info.rotationZ != 0)
        {
            Vector3 euler = trans.localEulerAngles;
            euler.z = info.rotationZ * rotationCurve.Evaluate(progress);
            trans.localEulerAngles = euler;
        }
    }
}
