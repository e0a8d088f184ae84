// Stand-in for Unity's RectTransform: a Transform placed by anchors, pivot, anchored position and size within its parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _anchoredPosition;
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private float _z;

        internal RectTransform()
        {
        }

        internal override Vector3 LocalPositionValue
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector3(reference.x + _anchoredPosition.x, reference.y + _anchoredPosition.y, _z);
            }
            set
            {
                Vector2 reference = AnchorReference();
                _anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                _z = value.z;
            }
        }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            RectTransform other = (RectTransform)from;
            _anchorMin = other._anchorMin;
            _anchorMax = other._anchorMax;
            _pivot = other._pivot;
            _anchoredPosition = other._anchoredPosition;
            _sizeDelta = other._sizeDelta;
            _z = other._z;
        }

        private Vector2 ParentSize
        {
            get
            {
                RectTransform parentRect = parent as RectTransform;
                return parentRect == null ? Vector2.zero : parentRect.rect.size;
            }
        }

        private Vector2 AnchorReference()
        {
            RectTransform parentRect = parent as RectTransform;
            if (parentRect == null)
                return Vector2.zero;
            Rect r = parentRect.rect;
            Vector2 anchor = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
            return r.position + Vector2.Scale(r.size, anchor);
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return _anchoredPosition; }
            set { _anchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(_anchoredPosition.x, _anchoredPosition.y, _z); }
            set
            {
                _anchoredPosition = new Vector2(value.x, value.y);
                _z = value.z;
            }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 offsetMin
        {
            get { return _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                _anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = _sizeDelta;
            delta[i] = size - ParentSize[i] * (_anchorMax[i] - _anchorMin[i]);
            _sizeDelta = delta;
        }
    }
}
