/*
 * Identifies cotton candy corner items on the grid and creates their foam prefabs. A cell
 * qualifies only if it is active, holds an element, and that element is flagged as cotton candy.
 * Prefabs load from "Level/Foam/Foam" plus the id.
 */
using UnityEngine;

public class FoamCornerItemChecker : CornerItemChecker
{
    public FoamCornerItemChecker(GridModel grid) : base(grid)
    {
    }

    public override ElementType BundleType()
    {
        return ElementType.CottonCandy;
    }
    public override bool VerifyCornerItem(int row, int col)
    {
        // GetActiveCellAt can return null, so the null check must come before the element checks.
        CellModel cell = _grid.GetActiveCellAt(row, col);
        if (cell != null && cell.HasElement() && cell.element.isCottonCandy)
        {
            return true;
        }
        return false;
    }
    public override GameObject CreateCornerItem(int id)
    {
        string str = "Level/Foam/Foam" + id;        
        GameObject go = AssetUtility.InstantiatePrefab(str, true , true);
        return go;
    }
}
