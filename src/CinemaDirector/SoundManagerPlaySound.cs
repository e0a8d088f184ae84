/*
 * Global cutscene event that plays the sound named by name through the SoundManager singleton,
 * passing delay along; it adds no Reverse behaviour of its own.
 */
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// 播放全局音效
    /// </summary>
    [CutsceneItem("SoundManager", "Play Sound", CutsceneItemGenre.GlobalItem)]
    public class SoundManagerPlaySound : CinemaGlobalEvent
    {
        public string name = null;
        public float delay = 0f;

        /// <summary>
        /// Triggers this instance.
        /// </summary>
        public override void Trigger()
        {
            SoundManager.Instance.PlaySound(name, delay);
        }
    }
}
