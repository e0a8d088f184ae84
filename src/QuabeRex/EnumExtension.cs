using System;

namespace QuabeRex
{
    public static class EnumExtension
    {
        /// <summary>
        /// True when the two flag values share a bit, e.g. (Task | Event).Has(Event).
        /// </summary>
        public static bool Has<T>(this T value, T flag) where T : struct, Enum
        {
            return (Convert.ToInt64(value) & Convert.ToInt64(flag)) != 0;
        }
    }
}
