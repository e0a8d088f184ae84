/*
 * Serializable colors numbered None 0 through Orange 12; inserting a member shifts every later
 * number.
 */
using System;

[Serializable]
public enum ElementColor
{
	None,
	Red,
	Blue,
	Green,
	Yellow,
	Purple,
	Brown,
	Pink,
	MagicMirror,
	AlternaterColor,
	MushroomColor,
	Popcorn,
	Orange
}
