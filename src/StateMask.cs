/// <summary>
/// Unsigned 64-bit masks in which every Trans member equals the lowest bit of its mask, e.g.
/// ElementType 65280 spans bits 8 to 15 and ElementTypeTrans is 8; All, 4294967295, sets the low 32
/// bits.
/// </summary>
public enum StateMask : ulong
{
    CellNotNull = 1uL,
    CellHasCollection = 6uL,
    CellCollectionTrans = 1uL,
    CellHasConveyer = 8uL,
    AdditionUp = 48uL,
    AdditionUpTrans = 4uL,
    CellPretzelHP = 192uL,
    CellPretzelTrans = 6uL,
    ElementType = 65280uL,
    ElementTypeTrans = 8uL,
    ElementColor = 983040uL,
    ElementColorTrans = 16uL,
    ElementSubType = 15728640uL,
    ElementSubTypeTrans = 20uL,
    CellContainerHP = 117440512uL,
    CellContainerHPTrans = 24uL,
    CellHasChain = 134217728uL,
    CellIceBlockHP = 805306368uL,
    CellIceBlockTrans = 28uL,
    All = 4294967295uL
}
