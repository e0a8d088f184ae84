// Stand-in for Unity's Random: one seedable generator behind Range (int max exclusive, float max inclusive) and value.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = new System.Random();

        public static void InitState(int seed)
        {
            _generator = new System.Random(seed);
        }

        public static float value { get { return (float)_generator.NextDouble(); } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? _generator.Next(minInclusive, maxExclusive) : _generator.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
