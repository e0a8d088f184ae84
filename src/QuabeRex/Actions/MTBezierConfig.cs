using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// The two control points and the end of a cubic bezier path, in the target's local space.
    /// </summary>
    public class MTBezierConfig
    {
        public Vector3 ControlPoint1;
        public Vector3 ControlPoint2;
        public Vector3 EndPosition;
    }
}
