/*
 * Gives the serializable string-to-int dictionary a concrete, non-generic subclass.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable()]
public class DictionaryOfStringAndInt : SerializableDictionary<string, Int32>{}
