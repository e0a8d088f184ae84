/*
 * Serializable, with Speed as 0 and Step as 1.
 */
using System;

[Serializable]
public enum ProgressType
{
    Speed,
    Step
}
