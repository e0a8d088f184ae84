/*
 * Serializable with two values, Normal 0 as the default and ColorGroup 1.
 */
using System;

[Serializable]
public enum JellyType
{
    Normal,
    ColorGroup
}
