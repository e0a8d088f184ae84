using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Text for numbers, counts, times and progress as the UI shows them.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// A number with more digits than maxDigits is shown capped, e.g. 123 with 2 gives "99+".
        /// </summary>
        public static string FormatNum(int num, int maxDigits)
        {
            string text = num.ToString();
            int digits = num < 0 ? text.Length - 1 : text.Length;
            if (maxDigits > 0 && digits > maxDigits)
            {
                return (num < 0 ? "-" : string.Empty) + new string('9', maxDigits) + "+";
            }
            return text;
        }

        public static string FormatXNum(this int num)
        {
            return "x" + num;
        }

        /// <summary>
        /// Seconds as "mm:ss", or "hh:mm:ss" from one hour on.
        /// </summary>
        public static string FormatTime(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            int hours = seconds / 3600;
            int minutes = seconds % 3600 / 60;
            int secs = seconds % 60;
            if (hours > 0)
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, secs);
            }
            return string.Format("{0:D2}:{1:D2}", minutes, secs);
        }

        /// <summary>
        /// A 0..1 progress as a whole percentage, e.g. 0.456 gives "45%".
        /// </summary>
        public static string ProgressString(float progress)
        {
            return Mathf.FloorToInt(Mathf.Clamp01(progress) * 100f) + "%";
        }

        /// <summary>
        /// Null when the text is empty or not JSON.
        /// </summary>
        public static MTJSONObject DeserializeFromStringToMTJson(string str)
        {
            return MTJSON.Deserialize(str, true);
        }
    }
}
