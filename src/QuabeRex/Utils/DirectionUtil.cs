using UnityEngine;

namespace QuabeRex.Utils
{
    public static class DirectionUtil
    {
        /// <summary>
        /// The step toward a side or corner in grid units: x is the column (right positive), y the
        /// row (up positive), e.g. LeftDown gives (-1, -1) and None gives (0, 0).
        /// </summary>
        public static Vector2 dirToV2(Direction dir)
        {
            float x = 0f;
            float y = 0f;
            if ((dir & Direction.Left) != 0)
            {
                x -= 1f;
            }
            if ((dir & Direction.Right) != 0)
            {
                x += 1f;
            }
            if ((dir & Direction.Up) != 0)
            {
                y += 1f;
            }
            if ((dir & Direction.Down) != 0)
            {
                y -= 1f;
            }
            return new Vector2(x, y);
        }
    }
}
