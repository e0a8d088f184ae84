// Stand-in for Unity's Time: a fixed-step clock of 1/30 s a frame, scaled by timeScale for game time.
namespace UnityEngine
{
    public static class Time
    {
        private const float Step = 1f / 30f;
        private static double _unscaled;
        private static double _sinceLevelLoad;
        private static float _timeScale = 1f;

        internal static double Now { get; private set; }

        public static float time
        {
            get { return (float)Now; }
        }

        public static float deltaTime
        {
            get { return Step * _timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return Step; }
        }

        public static float unscaledTime
        {
            get { return (float)_unscaled; }
        }

        public static float realtimeSinceStartup
        {
            // Counts fixed steps like unscaledTime, not wall-clock time as in Unity, so it does
            // not change within a frame or with slow frames.
            get { return (float)_unscaled; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)_sinceLevelLoad; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            Now += deltaTime;
            _sinceLevelLoad += deltaTime;
            _unscaled += Step;
        }

        internal static void LevelLoaded()
        {
            _sinceLevelLoad = 0;
        }
    }
}
