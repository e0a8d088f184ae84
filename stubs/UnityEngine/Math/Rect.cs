// Stand-in for Unity's Rect: an axis-aligned rectangle by position and size, with Unity's min/max setters and tests.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public void Set(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }

        public Vector2 position { get { return new Vector2(_x, _y); } set { _x = value.x; _y = value.y; } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { _width = value.x; _height = value.y; } }

        public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

        /// <summary>
        /// Unity's xMin and xMax return x and x + width directly; these take the lesser and
        /// greater, so a negative width differs, e.g. x 10, width -4 gives xMin 6, xMax 10 here but
        /// 10 and 6 in Unity; yMin and yMax alike.
        /// </summary>
        public float xMin
        {
            get { return Math.Min(_x, _x + _width); }
            set { float oldMax = xMax; _x = value; _width = oldMax - _x; }
        }

        public float yMin
        {
            get { return Math.Min(_y, _y + _height); }
            set { float oldMax = yMax; _y = value; _height = oldMax - _y; }
        }

        public float xMax
        {
            get { return Math.Max(_x, _x + _width); }
            set { _width = value - _x; }
        }

        public float yMax
        {
            get { return Math.Max(_y, _y + _height); }
            set { _height = value - _y; }
        }

        public bool Equals(Rect other) { return _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height); }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + _x.ToString("F2", c) + ", y:" + _y.ToString("F2", c) + ", width:" + _width.ToString("F2", c) + ", height:" + _height.ToString("F2", c) + ")";
        }
    }
}
