/// <summary>
/// Nineteen keys numbered 0 to 18, from name to genNum, each number set by declared order.
/// </summary>
public enum KeyMechanismEnum
{
    name,
    id,
    hp,
    layer,
    color,
    swapable,
    moveable,
    matchable,
    sideable,
    singledestruct,
    bombable,
    aboveElim,
    underElim,
    blockColor,
    blockBomb,
    elimEff,
    genElem,
    turnAction,
    genNum
}
