using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Helpers for the visuals under a GameObject: Spine skeletons, sprites, UI graphics,
    /// particles and sorting layers. Each applies to the object and all its children.
    /// </summary>
    public static class GameObjectUtil
    {
        /// <summary>
        /// Sets the alpha of every skeleton, sprite and UI graphic, keeping their colours.
        /// </summary>
        public static void SetAlpha(this GameObject go, float alpha)
        {
            foreach (SkeletonRenderer skeleton in go.GetComponentsInChildren<SkeletonRenderer>(true))
            {
                skeleton.Skeleton.A = alpha;
            }
            foreach (SpriteRenderer sprite in go.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
            foreach (Graphic graphic in go.GetComponentsInChildren<Graphic>(true))
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }

        public static void SetSortingLayer(this GameObject go, string sortingLayerName)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerName = sortingLayerName;
            }
        }

        public static void PlayParticle(this GameObject go)
        {
            foreach (ParticleSystem particle in go.GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.Play();
            }
        }

        /// <summary>
        /// Puts the skeleton in the skin's setup pose and, when an animation is named, loops it.
        /// </summary>
        public static void InitSpineAnim(this GameObject go, string skinName, string animName = null)
        {
            SkeletonAnimation anim = go.GetComponentInChildren<SkeletonAnimation>(true);
            if (anim == null)
            {
                MTDebug.LogError("InitSpineAnim: no SkeletonAnimation on " + go.name);
                return;
            }
            anim.Skeleton.SetSkin(skinName);
            anim.Skeleton.SetToSetupPose();
            if (!string.IsNullOrEmpty(animName))
            {
                anim.AnimationState.SetAnimation(0, animName, true);
            }
        }

        /// <summary>
        /// Plays the animation on the skeleton's first track, starting after delay seconds.
        /// </summary>
        public static void ShowSpineAnim(this GameObject go, string animName, bool loop = true, float delay = 0f)
        {
            SkeletonAnimation anim = go.GetComponentInChildren<SkeletonAnimation>(true);
            if (anim == null)
            {
                MTDebug.LogError("ShowSpineAnim: no SkeletonAnimation on " + go.name);
                return;
            }
            anim.AnimationState.SetAnimation(0, animName, loop).Delay = delay;
        }
    }
}
