// Stand-in for Unity's MaterialPropertyBlock: per-renderer shader values kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            _floats.TryGetValue(name, out value);
            return value;
        }

        public void Clear()
        {
            _floats.Clear();
        }

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.Clear();
            foreach (var pair in _floats)
                other._floats[pair.Key] = pair.Value;
        }
    }
}
