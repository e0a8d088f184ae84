// Part of the Unity engine stand-in: one loaded instance of a scene, with its root transforms in order.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int _nextHandle;

        internal readonly int Handle = ++_nextHandle;
        internal readonly string Name;
        internal readonly int BuildIndex;
        internal readonly List<Transform> Roots = new List<Transform>();
        internal bool IsLoaded;

        internal SceneData(string name, int buildIndex)
        {
            Name = name;
            BuildIndex = buildIndex;
        }
    }
}
