// Stand-in for Unity's SerializeField attribute: a private field that is saved with its object and copied by Instantiate.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
