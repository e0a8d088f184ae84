using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// A Dictionary that BinaryFormatter can write and read back as its own type.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public SerializableDictionary()
    {
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
