/*
 * Shared alpha helpers for the cutscene fade actions. SetTransparent writes an alpha to a Spine
 * skeleton, or otherwise to the material colour, and repeats this down the whole hierarchy.
 * GetMaterial picks the material used for that. GetReverts records, for each actor, its alpha or
 * colour and its active state, so the cutscene can restore them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    public class TransparentUtil
    {
        /// <summary>
        /// Each actor adds two entries: its skeleton alpha or its material colour, followed by its
        /// active state.
        /// </summary>
        public static CinemaDirector.Helpers.RevertInfo[] GetReverts(MonoBehaviour behaviour, List<Transform> actors)
        {
            List<CinemaDirector.Helpers.RevertInfo> reverts = new List<CinemaDirector.Helpers.RevertInfo>();
            foreach (Transform actor in actors)
            {
                // The loop breaks instead of skipping, so a null actor, or one without a material,
                // leaves all later actors with no entries. Outside play mode GetMaterial returns
                // null, so no entries are made there.
                if (actor == null)
                {
                    break;
                }

                Material material = GetMaterial(actor.gameObject);
                if (material == null)
                {
                    break;
                }

                // A Spine actor is restored through the skeleton's A. Other actors are restored
                // through the material colour.
                Spine.Unity.SkeletonAnimation skeletonAnimation = actor.GetComponent<Spine.Unity.SkeletonAnimation>();
                if (skeletonAnimation != null)
                {
                    reverts.Add(new CinemaDirector.Helpers.RevertInfo(
                        behaviour, skeletonAnimation.Skeleton, "A", skeletonAnimation.skeleton.A));
                }
                else
                {
                    reverts.Add(new CinemaDirector.Helpers.RevertInfo(
                        behaviour, material, "SetColor", material.color));
                }

                reverts.Add(new CinemaDirector.Helpers.RevertInfo(
                    behaviour, actor.gameObject, "SetActive", actor.gameObject.activeSelf));
            }

            return reverts.ToArray();
        }

        /// <summary>
        /// The alpha goes from 0, invisible, to 1, opaque. The recursion reaches every descendant,
        /// so a parent set to 0.5 leaves its whole subtree at 0.5.
        /// </summary>
        public static void SetTransparent(GameObject actor, float transparent)
        {
            Spine.Unity.SkeletonAnimation skeletonAnimation = actor.GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnimation != null)
            {
                skeletonAnimation.Skeleton.A = transparent;
            }
            else
            {
                Material material = GetMaterial(actor);
                if (material != null)
                {
                    Color color = material.color;
                    color.a = transparent;
                    material.color = color;
                }
            }

            for (int i = 0, count = actor.transform.childCount; i < count; ++i)
            {
                SetTransparent(actor.transform.GetChild(i).gameObject, transparent);
            }
        }

        /// <summary>
        /// Checks MeshRenderer, then SkinnedMeshRenderer, then SpriteRenderer. The first renderer
        /// found decides the result even when it has no material, and later kinds are not tried.
        /// Returns null outside play mode or when none of these is present.
        /// </summary>
        public static Material GetMaterial(GameObject actor)
        {
            if (!Application.isPlaying)
            {
                return null;
            }

            MeshRenderer meshRenderer = actor.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                if (meshRenderer.material != null)
                {
                    return meshRenderer.material;
                }
                else
                {
                    MTDebug.LogError("The MeshRenderer component of " + actor.name + " does not has material.");
                    return null;
                }
            }

            SkinnedMeshRenderer skinnedMeshRenderer = actor.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                if (skinnedMeshRenderer.material != null)
                {
                    return skinnedMeshRenderer.material;
                }
                else
                {
                    MTDebug.LogError("The SkinnedMeshRenderer component of " + actor.name + " does not has material.");
                    return null;
                }
            }

            SpriteRenderer spriteRenderer = actor.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                if (spriteRenderer.material != null)
                {
                    return spriteRenderer.material;
                }
                else
                {
                    MTDebug.LogError("The SpriteRenderer component of " + actor.name + " does not has material.");
                    return null;
                }
            }

            return null;
        }
    }
}
