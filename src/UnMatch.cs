using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps plain pieces from standing in a match before play reaches them.
/// </summary>
public class UnMatch
{
    /// <summary>
    /// Recolours the plain jellies of a board so that none stands in a line of three (or a 2x2
    /// block when those match). Cells are visited from the bottom row up and left to right, so a
    /// jelly only has to avoid the colours of the two cells below it and the two to its left; a
    /// jelly that must change takes a colour the level uses, by its weight.
    /// </summary>
    public class UnMatchHandler
    {
        public void UnmatchAll(GridModel grid)
        {
            int[] weights = Engine.GetDefaultColorWeights();
            GridRange range = grid.range;
            for (int row = range.minRow; row <= range.maxRow; row++)
            {
                for (int col = range.minCol; col <= range.maxCol; col++)
                {
                    CellModel cell = grid.GetCellAt(row, col);
                    if (cell == null || !cell.available || cell.element == null || !cell.element.isJelly || cell.element.isElimLocked)
                    {
                        continue;
                    }
                    HashSet<ElementColor> banned = GetBannedColors(grid, row, col);
                    if (!banned.Contains(cell.element.color))
                    {
                        continue;
                    }
                    ElementColor color = PickColor(weights, banned);
                    if (color != ElementColor.None)
                    {
                        cell.element.color = color;
                    }
                }
            }
        }

        private static HashSet<ElementColor> GetBannedColors(GridModel grid, int row, int col)
        {
            HashSet<ElementColor> banned = new HashSet<ElementColor>();
            ElementColor left = SameColor(grid, row, col - 1, row, col - 2);
            ElementColor below = SameColor(grid, row - 1, col, row - 2, col);
            if (left != ElementColor.None) { banned.Add(left); }
            if (below != ElementColor.None) { banned.Add(below); }
            if (GameConfig.MATCH_FOURSQUARE)
            {
                ElementColor corner = SameColor(grid, row - 1, col, row, col - 1);
                if (corner != ElementColor.None && corner == ColorAt(grid, row - 1, col - 1))
                {
                    banned.Add(corner);
                }
            }
            return banned;
        }

        private static ElementColor SameColor(GridModel grid, int row1, int col1, int row2, int col2)
        {
            ElementColor color = ColorAt(grid, row1, col1);
            return color == ColorAt(grid, row2, col2) ? color : ElementColor.None;
        }

        private static ElementColor ColorAt(GridModel grid, int row, int col)
        {
            CellModel cell = grid.GetCellAt(row, col);
            if (cell == null || !cell.available || !cell.isElimByMatch)
            {
                return ElementColor.None;
            }
            return cell.element.color;
        }

        private static ElementColor PickColor(int[] weights, HashSet<ElementColor> banned)
        {
            int total = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] > 0 && !banned.Contains((ElementColor)i))
                {
                    total += weights[i];
                }
            }
            if (total <= 0)
            {
                return ElementColor.None;
            }
            int pick = Random.Range(0, total);
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] > 0 && !banned.Contains((ElementColor)i))
                {
                    pick -= weights[i];
                    if (pick < 0)
                    {
                        return (ElementColor)i;
                    }
                }
            }
            return ElementColor.None;
        }
    }
}
