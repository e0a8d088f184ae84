// Stand-in for Unity's Screen: a 1080x1920 portrait phone screen whose size SetResolution changes.
namespace UnityEngine
{
    public static class Screen
    {
        private static int _width = 1080;
        private static int _height = 1920;

        public static int width { get { return _width; } }
        public static int height { get { return _height; } }
        /// <summary>
        /// Fixed at 420 here, whereas Unity reports the device's own dpi.
        /// </summary>
        public static float dpi { get { return 420f; } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = _width, height = _height }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
        }
    }
}
