// Stand-in for Unity's ExecuteInEditMode attribute: an editor hint with no effect at run time.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
