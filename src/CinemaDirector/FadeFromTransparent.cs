/*
 * A cutscene actor action that fades an actor from invisible to fully opaque over its Duration.
 * Trigger swaps each renderer whose shader is "HOP/Diffuse" to a transparent shader, keeping the
 * original shaders, and sets alpha 0. SetTime then raises the alpha as time goes on. End or Stop
 * sets alpha 1 and puts the kept shaders back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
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

        /// <summary>
        /// Maps each swapped material to its original shader. Trigger fills it and End reads it. It
        /// is rebuilt on every Trigger, so only the latest swap is restored.
        /// </summary>
        private Dictionary<Material, Shader> primitiveShader;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                actor.SetActive(true);
                primitiveShader = new Dictionary<Material,Shader>();
                foreach (Renderer render in actor.GetComponentsInChildren<Renderer>())
                {
                    if(render != null && render.material.shader.name == "HOP/Diffuse")
                    {
                        primitiveShader.Add(render.material, render.material.shader);
                        render.material.shader = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Shader>("Assets/Art/AbResources/Shader/Hop_Transparent.shader");
                    }
                }
                TransparentUtil.SetTransparent(actor, 0);
            }
        }

        /// <summary>
        /// Playback goes through SetTime, so scrubbing and normal play share the same alpha
        /// mapping.
        /// </summary>
        public override void UpdateTime(GameObject actor, float time, float deltaTime)
        {
            SetTime(actor, time, deltaTime);
        }

        public override void End(GameObject actor)
        {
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
        /// Running backwards out of the start needs no work; ReverseEnd below sets the actor up
        /// again when the playhead re-enters from the end.
        /// </summary>
        public override void ReverseTrigger(GameObject Actor)
        {
        }

        public override void ReverseEnd(GameObject Actor)
        {
            Trigger(Actor);
        }

        /// <summary>
        /// Works only in play mode. A negative time hides the actor at alpha 0, and time at or past
        /// Duration shows it fully. In between, alpha is time / Duration: with Duration 0.3 and
        /// time 0.15, alpha is 0.5.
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

        /// <summary>
        /// A new item fades in over 0.3 seconds.
        /// </summary>
        public override void SetDefaults()
        {
            duration = 0.3f;
        }
    }
}
