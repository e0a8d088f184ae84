using UnityEngine;
using QuabeRex.Actions;

namespace QuabeRex.Utils
{
    public static class EffectUtil
    {
        /// <summary>
        /// A bezier flight from startPos to endPos (world positions) over duration, expressed in
        /// parent's local space for an object that is a child of parent; the two configs place the
        /// control points.
        /// </summary>
        public static MTFiniteTimeAction CreateBesizeAction(Transform parent, Vector3 startPos, Vector3 endPos, float duration,
                                                            BesizeControlConfig control1, BesizeControlConfig control2)
        {
            Vector3 start = parent.InverseTransformPoint(startPos);
            Vector3 end = parent.InverseTransformPoint(endPos);
            MTBezierConfig config = new MTBezierConfig();
            config.ControlPoint1 = control1.GetControlPoint(start, end);
            config.ControlPoint2 = control2.GetControlPoint(start, end);
            config.EndPosition = end;
            return new MTBezierTo(duration, config);
        }
    }
}
