// Stand-in for Unity's VertexHelper: the vertex and triangle-index lists a Graphic builds its mesh from.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount { get { return _vertices.Count; } }

        public int currentIndexCount { get { return _indices.Count; } }

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            _vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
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
