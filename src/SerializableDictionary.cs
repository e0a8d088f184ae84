using System;
using System.Collections.Generic;

/// <summary>
/// A Dictionary marked serializable; concrete types such as DictionaryOfStringAndInt close its
/// type arguments, since serializers that store fields take no open generic types.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
