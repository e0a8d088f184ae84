using System;
using System.Collections.Generic;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Enum parsing and in-place shuffles. A shuffle range is a start index and a count; the count
    /// is cut at the end of the collection, so int.MaxValue means "to the end".
    /// </summary>
    public static class DataUtil
    {
        /// <summary>
        /// Text that names no member (an empty string included) gives the enum's default.
        /// </summary>
        public static T ParseEnum<T>(string value) where T : struct
        {
            T result;
            return Enum.TryParse<T>(value, out result) ? result : default(T);
        }

        public static void ShuffleArray<T>(T[] array, int start, int count)
        {
            int end = start + Math.Min(count, array.Length - start);
            for (int i = end - 1; i > start; i--)
            {
                int j = UnityEngine.Random.Range(start, i + 1);
                T temp = array[i];
                array[i] = array[j];
                array[j] = temp;
            }
        }

        public static void ShuffleList<T>(this List<T> list, int start, int count)
        {
            int end = start + Math.Min(count, list.Count - start);
            for (int i = end - 1; i > start; i--)
            {
                int j = UnityEngine.Random.Range(start, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        public static void RandomShuffle<T>(this List<T> list)
        {
            ShuffleList(list, 0, list.Count);
        }
    }
}
