using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// Pauses particle systems on the actor and all its children.
    /// </summary>
    [CutsceneItemAttribute("Particle System", "Pause", CutsceneItemGenre.ActorItem)]
    public class PauseParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Pause();
                }
                // GetComponentsInChildren includes the actor itself, so its own systems are hit
                // twice.
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Pause();
                }
            }
        }
    }

    [CutsceneItemAttribute("Particle System", "Play", CutsceneItemGenre.ActorItem)]
    public class PlayParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Play();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Play();
                }
            }
        }

        /// <summary>
        /// Scrubbing back over the event stops what Trigger started.
        /// </summary>
        public override void Reverse(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Stop();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Stop();
                }
            }
        }
    }

    [CutsceneItemAttribute("Particle System", "Stop", CutsceneItemGenre.ActorItem)]
    public class StopParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Stop();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Stop();
                }
            }
        }

        /// <summary>
        /// Scrubbing back over a stop restarts the systems.
        /// </summary>
        public override void Reverse(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] ps = actor.GetComponents<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Play();
                }
                ps = actor.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; ++i)
                {
                    ps[i].Play();
                }
            }
        }
    }

    /// <summary>
    /// Fades the actor and its children from alpha 0 to 1 over Duration, switching "HOP/Diffuse"
    /// materials to a transparent shader while it runs.
    /// </summary>
    [CutsceneItemAttribute("Renderer", "Fade From Transparent", CutsceneItemGenre.ActorItem)]
    public class FadeFromTransparent : CinemaActorAction, CinemaDirector.Helpers.IRevertable
    {
        [SerializeField]
        private RevertMode editorRevertMode = RevertMode.Revert;

        [SerializeField]
        private RevertMode runtimeRevertMode = RevertMode.Finalize;

        public RevertMode EditorRevertMode { get { return editorRevertMode; } set { editorRevertMode = value; } }
        public RevertMode RuntimeRevertMode { get { return runtimeRevertMode; } set { runtimeRevertMode = value; } }

        public CinemaDirector.Helpers.RevertInfo[] CacheState()
        {
            return TransparentUtil.GetReverts(this, GetActors());
        }

        private Dictionary<Material, Shader> primitiveShader;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                actor.SetActive(true);
                // Rebuilt on each Trigger; only materials changed by this trigger are restored in
                // End.
                primitiveShader = new Dictionary<Material,Shader>();
                foreach (Renderer render in actor.GetComponentsInChildren<Renderer>())
                {
                    // render.material makes a per-renderer material instance, so the shader swap
                    // does not touch the shared asset.
                    if(render != null && render.material.shader.name == "HOP/Diffuse")
                    {
                        primitiveShader.Add(render.material, render.material.shader);
                        render.material.shader = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Shader>("Assets/Art/AbResources/Shader/Hop_Transparent.shader");
                    }
                }
                TransparentUtil.SetTransparent(actor, 0);
            }
        }

        public override void UpdateTime(GameObject actor, float time, float deltaTime)
        {
            SetTime(actor, time, deltaTime);
        }

        public override void End(GameObject actor)
        {
            // Leaves the actor shown and opaque, then puts back the original shaders.
            if (actor != null)
            {
                actor.SetActive(true);
                TransparentUtil.SetTransparent(actor, 1);
                if(primitiveShader !=null)
                {
                    foreach(Material key in primitiveShader.Keys)
                    {
                        key.shader = primitiveShader[key];
                    }
                }
            }
        }

        public override void Stop(GameObject actor)
        {
            End(actor);
        }

        /// <summary>
        /// Empty: nothing is undone when scrubbing back past the start; SetTime hides the actor for
        /// negative time.
        /// </summary>
        public override void ReverseTrigger(GameObject Actor)
        {
        }

        public override void ReverseEnd(GameObject Actor)
        {
            Trigger(Actor);
        }

        /// <summary>
        /// Only acts in play mode. Time before start hides the actor; time past Duration shows it
        /// fully opaque. Example: Duration 0.3, time 0.15 gives alpha 0.5.
        /// </summary>
        public override void SetTime(GameObject actor, float time, float deltaTime)
        {
            if (actor != null && Application.isPlaying)
            {
                if (time < 0)
                {
                    actor.SetActive(false);
                    TransparentUtil.SetTransparent(actor, 0);
                }
                else if (time >= 0 && time < Duration)
                {
                    actor.SetActive(true);
                    TransparentUtil.SetTransparent(actor, time / Duration);
                }
                else
                {
                    actor.SetActive(true);
                    TransparentUtil.SetTransparent(actor, 1);
                }
            }
        }

        public override void SetDefaults()
        {
            duration = 0.3f;
        }
    }

    public class TransparentUtil
    {
        /// <summary>
        /// Records alpha and active state per actor so the cutscene can revert them. The first null
        /// actor or actor without material ends the scan for all later actors.
        /// </summary>
        public static CinemaDirector.Helpers.RevertInfo[] GetReverts(MonoBehaviour behaviour, List<Transform> actors)
        {
            List<CinemaDirector.Helpers.RevertInfo> reverts = new List<CinemaDirector.Helpers.RevertInfo>();
            foreach (Transform actor in actors)
            {
                if (actor == null)
                {
                    break;
                }

                Material material = GetMaterial(actor.gameObject);
                if (material == null)
                {
                    break;
                }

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
        /// Sets alpha on this object and, recursively, every descendant; Spine skeletons take
        /// skeleton alpha, others the material color.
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
        /// Outside play mode always null, so no material instances are created in the editor.
        /// MeshRenderer is checked first, then SkinnedMeshRenderer, then SpriteRenderer.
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
