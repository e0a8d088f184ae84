/*
 * Combinable bit flags; MapNext is 256, and Block is 7, the union of Task, Event and Tutor.
 */
using System;


[Flags]
public enum CutsceneStartType
{
    None = 0,
    Task = 1,
    Event = 1 << 1,
    Tutor = 1 << 2,
    Point = 1 << 3,
    Feedback = 1 << 4,
    MapNext = 1 << 8,
    Block = Task | Event | Tutor
}
