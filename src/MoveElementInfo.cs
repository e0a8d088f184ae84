using UnityEngine;

/// <summary>
/// A drop the engine has found: the piece, the cell it goes to, the way it moves, and the
/// generator it comes out of when it is new.
/// </summary>
public class MoveElementInfo
{
    public ElementModel element;

    public CellModel targetCell;

    public Vector2 direction;

    public CellModel generatorCell;

    public MoveElementInfo(ElementModel element, CellModel targetCell, Vector2 direction, bool isSlide = false)
    {
        this.element = element;
        this.targetCell = targetCell;
        this.direction = direction;
    }
}
