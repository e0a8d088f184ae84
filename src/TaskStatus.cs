/*
 * Serializable; Unfit aliases Unactive at 0, then Active 1, Build 2 and Finish 3.
 */
using System;

[Serializable]
public enum TaskStatus
{
    Unactive,
    Unfit = Unactive,
    Active,
    Build,
    Finish
}
