// Stand-in for Unity's HideInInspector attribute: an editor hint with no effect at run time.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }
}
