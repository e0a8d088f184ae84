/*
 * All three curves start at 0 and end at 1, and none of them clamps its input.
 */
using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Sine easing curves mapping progress 0..1 to 0..1.
    /// </summary>
    public static class MTEaseMath
    {
        public static float SineIn(float time)
        {
            // At time 0.5, SineIn gives about 0.293, SineOut about 0.707 and SineInOut exactly
            // 0.5.
            return 1f - (float)Math.Cos(time * Math.PI / 2);
        }

        public static float SineOut(float time)
        {
            return (float)Math.Sin(time * Math.PI / 2);
        }

        public static float SineInOut(float time)
        {
            return 0.5f * (1f - (float)Math.Cos(time * Math.PI));
        }
    }
}
