// Stand-in for Unity's LayerMask: layer numbers by name; the names are Unity's built-in ones (a project's own layers are unknown here).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] _builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(_builtInLayers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
