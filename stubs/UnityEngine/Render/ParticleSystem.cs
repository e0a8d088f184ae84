// Stand-in for Unity's ParticleSystem: keeps play/pause state and start size for itself and its child systems; emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = true;
                system.isPaused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPaused = system.isPlaying || system.isPaused;
                system.isPlaying = false;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = false;
            }
        }

        /// <summary>
        /// The time t is ignored, so nothing advances and only the state becomes paused; Unity also
        /// leaves a system paused after Simulate.
        /// </summary>
        public void Simulate(float t, bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = true;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
