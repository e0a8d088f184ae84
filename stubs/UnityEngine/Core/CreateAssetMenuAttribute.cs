// Stand-in for Unity's CreateAssetMenuAttribute: an editor menu entry with no effect at run time.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }
}
