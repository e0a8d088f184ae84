/*
 * Resume starts a coroutine that loops forever: wait DIR_INTERVAL, ShowArrows, wait SHOW_TIME,
 * HideArrows. Pause stops it and clears the arrows. ShowArrows and HideArrows share _arrows, the
 * list of arrow objects now on the board, so whatever one creates the other destroys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Shows, on levels that ask for it, which way the pieces fall: while running it puts an arrow on
/// every cell shown, pointing along the cell's drop direction, each GameConfig.DIR_INTERVAL
/// seconds for SHOW_TIME seconds.
/// </summary>
public class DirectionGuide : MonoBehaviour
{
    private const string ARROW_PATH = "Level/Grid/DirectionArrow";
    private const float SHOW_TIME = 2f;

    private List<GameObject> _arrows = new List<GameObject>();
    private IEnumerator _loop;

    public void Resume()
    {
        // Stopping first keeps a repeated Resume from running two loops at once.
        Pause();
        _loop = ShowLoop();
        StartCoroutine(_loop);
    }

    public void Pause()
    {
        if (_loop != null)
        {
            StopCoroutine(_loop);
            _loop = null;
        }
        HideArrows();
    }

    public void CheatShowDirection()
    {
        ShowArrows();
    }

    private IEnumerator ShowLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(GameConfig.DIR_INTERVAL);
            ShowArrows();
            yield return new WaitForSeconds(SHOW_TIME);
            HideArrows();
        }
    }

    private void ShowArrows()
    {
        // Clearing first means a cheat call during a shown phase replaces the arrows instead of
        // stacking a second set.
        HideArrows();
        Grid gridView = LevelController.Current.currGridView;
        GridModel grid = gridView.model;
        GridRange range = grid.activeRange;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = grid.GetCellAt(row, col);
                if (cell == null || cell.direction == Vector2.zero)
                {
                    continue;
                }
                GameObject arrow = AssetUtility.InstantiatePrefab(ARROW_PATH, false);
                if (arrow == null)
                {
                    // A failed prefab load ends the whole pass; arrows made so far stay in _arrows
                    // for HideArrows.
                    return;
                }
                gridView.GetHolder(GridHolderType.Guides).AddChild(arrow.transform, false);
                arrow.transform.localPosition = new Vector3(col, row, 0);
                // The z angle is the direction's angle from the x axis: (1,0) gives 0 degrees,
                // (0,-1) gives -90.
                arrow.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(cell.direction.y, cell.direction.x) * Mathf.Rad2Deg);
                _arrows.Add(arrow);
            }
        }
    }

    private void HideArrows()
    {
        for (int i = 0; i < _arrows.Count; i++)
        {
            // Entries already destroyed elsewhere compare equal to null in Unity and are skipped.
            if (_arrows[i] != null)
            {
                Destroy(_arrows[i]);
            }
        }
        _arrows.Clear();
    }
}
