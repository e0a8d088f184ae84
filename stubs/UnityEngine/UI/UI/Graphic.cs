// Stand-in for Unity's Graphic: the base of drawn UI elements, keeping color, material and raycast flag on a RectTransform; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;
        private Material _material;
        private RectTransform _rectTransform;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public virtual Material material
        {
            // An unset material gives null here, whereas Unity returns the default UI material.
            get { return _material; }
            set { _material = value; }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return _rectTransform != null ? _rectTransform : (_rectTransform = transform as RectTransform); }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        protected virtual void OnFillVBO(List<UIVertex> vbo) { }

        protected virtual void OnPopulateMesh(Mesh m) { }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            vh.Clear();
            // Only the corner vertices are added; Unity also sets UVs and adds the two triangles.
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = color });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = color });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = color });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = color });
        }
    }
}
