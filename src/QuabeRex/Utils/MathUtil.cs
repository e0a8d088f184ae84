using UnityEngine;

namespace QuabeRex.Utils
{
    public static class MathUtil
    {
        /// <summary>
        /// The value clamped into min..max.
        /// </summary>
        public static int Between(int min, int max, int value)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// An index picked with chance weight / total; -1 when no weight is positive.
        /// </summary>
        public static int RandomByWeight(int[] weights)
        {
            int total = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] > 0)
                {
                    total += weights[i];
                }
            }
            if (total <= 0)
            {
                return -1;
            }
            int roll = Random.Range(0, total);
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] <= 0)
                {
                    continue;
                }
                if (roll < weights[i])
                {
                    return i;
                }
                roll -= weights[i];
            }
            return weights.Length - 1;
        }

        /// <summary>
        /// Fills picks with distinct entries of source chosen at random (as many as picks holds,
        /// at most source.Length).
        /// </summary>
        public static void RandomGetMFromN(int[] source, ref int[] picks)
        {
            int[] pool = (int[])source.Clone();
            int m = Mathf.Min(picks.Length, pool.Length);
            for (int i = 0; i < m; i++)
            {
                int j = Random.Range(i, pool.Length);
                int temp = pool[i];
                pool[i] = pool[j];
                pool[j] = temp;
                picks[i] = pool[i];
            }
        }
    }
}
