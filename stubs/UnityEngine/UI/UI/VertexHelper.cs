// Stand-in for Unity's VertexHelper: the vertex list a Graphic builds its mesh from.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        /// <summary>
        /// Unlike Unity's VertexHelper, only vertices are kept here, with no triangle indices.
        /// </summary>
        private readonly List<UIVertex> _vertices = new List<UIVertex>();

        public int currentVertCount { get { return _vertices.Count; } }

        public void Clear()
        {
            _vertices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            _vertices.Add(v);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _vertices[i] = vertex;
        }
    }
}
