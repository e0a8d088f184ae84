/*
 * Serializable, ordered Lock 0, Unlock 1, Own 2 and Current 3.
 */
using System;

[Serializable]
public enum SkinStatusType
{
    Lock,
    Unlock,
    Own,
    Current
}
