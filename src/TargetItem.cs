/*
 * Serializable struct pairing an item kind, subtype and color with two counts.
 */
using System;

[Serializable]
public struct TargetItem
{
	public ItemType type;
	public int subType;
	public ElementColor color;
	public int numReq;
	public int numElim;
}
