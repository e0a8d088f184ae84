using UnityEngine;
using QuabeRex.Actions;

namespace QuabeRex.Effects
{
    /// <summary>
    /// The Spine laser of a colour bomb fired at a piece: it turns toward the target and stretches
    /// to it at FLY_SPEED units a second.
    /// </summary>
    public class SpineColorLaser : MonoBehaviour
    {
        private const float FLY_SPEED = 12f;

        /// <summary>
        /// Sets off toward target (local to the laser's parent, from the laser) and returns how long
        /// it takes to get there.
        /// </summary>
        public float StartFly(Vector2 target)
        {
            float distance = target.magnitude;
            float duration = distance / FLY_SPEED;
            transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg);
            Vector3 scale = transform.localScale;
            transform.localScale = new Vector3(0f, scale.y, scale.z);
            gameObject.StopAllActions();
            gameObject.RunAction(new MTScaleTo(duration, new Vector3(distance, scale.y, scale.z)));
            return duration;
        }
    }
}
