/*
 * At start, gathers the Skeleton objects of every SkeletonRenderer and then every SkeletonGraphic
 * under the target, inactive ones included, and reads a start alpha. Each update writes the same
 * lerped alpha to all of them.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the alpha of every Spine skeleton under the target.
    /// </summary>
    public class MTSpineFadeTo : MTFiniteTimeAction
    {
        private readonly float _endAlpha;
        private float _startAlpha;
        private Skeleton[] _skeletons;

        public MTSpineFadeTo(float duration, float alpha) : base(duration)
        {
            _endAlpha = alpha;
        }

        public override void StartWithTarget(GameObject target)
        {
            base.StartWithTarget(target);
            SkeletonRenderer[] renderers = target.GetComponentsInChildren<SkeletonRenderer>(true);
            SkeletonGraphic[] graphics = target.GetComponentsInChildren<SkeletonGraphic>(true);
            // Renderers fill the front of the array and graphics follow, so the first renderer's
            // skeleton sets the start alpha, or the first graphic's when there are no renderers.
            _skeletons = new Skeleton[renderers.Length + graphics.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                _skeletons[i] = renderers[i].Skeleton;
            }
            for (int i = 0; i < graphics.Length; i++)
            {
                _skeletons[renderers.Length + i] = graphics[i].Skeleton;
            }
            _startAlpha = StartAlpha();
        }

        public override void Update(float progress)
        {
            float alpha = Mathf.Lerp(_startAlpha, _endAlpha, progress);
            // Skeletons whose alpha differed from the first one jump to the shared value at the
            // first update; for example, start 0.8 fading toward 0 gives 0.6 at progress 0.25.
            for (int i = 0; i < _skeletons.Length; i++)
            {
                _skeletons[i].A = alpha;
            }
        }

        protected virtual float StartAlpha()
        {
            // With no skeletons, the fade starts from 1 and Update has nothing to write.
            return _skeletons.Length > 0 ? _skeletons[0].A : 1f;
        }
    }
}
