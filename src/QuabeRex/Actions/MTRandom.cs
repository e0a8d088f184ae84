namespace QuabeRex.Actions
{
    /// <summary>
    /// Random numbers from the engine's generator, so a seeded level draws the same numbers again.
    /// </summary>
    public static class MTRandom
    {
        /// <summary>
        /// A number from min to max, both included.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }

        public static int Next()
        {
            return UnityEngine.Random.Range(0, int.MaxValue);
        }
    }
}
