/*
 * Combinable bit flags, one bit each from Undefined 1 to ColorBomb 64.
 */
using System;


[Flags]
public enum ElimSource
{
	None = 0,
	Undefined = 1,
	Match = 2,
	Side = 4,
	Bomb = 8,
	FireWork = 16,
	Spoon = 32,
	ColorBomb = 64
}
