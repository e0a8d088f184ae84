// Stand-in for Unity's LayerMask: a layer bit mask; layer names are Unity's built-in ones (a project's own layers are unknown here).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] _builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(_builtInLayers, layerName);
        }

        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }
    }
}
