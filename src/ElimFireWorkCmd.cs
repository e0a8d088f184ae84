/*
 * Runs a firework element's strike as a timed command. After a 0.8 s wait it plays an effect, and
 * 0.1 s later it picks up to three target cells and flies a missile to each; it calls Done once
 * every missile has landed. Start arms the first wait only when the element's hp is zero,
 * otherwise the first Update calls Done without launching. Targets are ranked by a bonus for cells
 * no missile is heading to, plus the first positive score from the supplied finders. A static
 * count of incoming missiles per cell, shared by all instances, steers concurrent fireworks toward
 * different cells.
 */
using System.Collections.Generic;

using UnityEngine;
using QuabeRex.Utils;
using System;

public class ElimFireWorkCmd : ElimElementCmd {
    /// <summary>
    /// Added for any cell no missile is currently heading to, so such a cell outranks any finder
    /// score below 2000.
    /// </summary>
    private const int UNTOUCHED_CELL_BONUS = 2000;

#region staticData
    /// <summary>
    /// Missiles in flight per target cell, shared by all firework commands; a cell is removed when
    /// its count reaches zero.
    /// </summary>
    protected static Dictionary<CellModel, int> staticMarkedCells = new Dictionary<CellModel, int>();
	
	private static readonly float strikeAnimDuration = 0.8f;
	private static readonly float delayAfterPlayLaunchAnim = 0.1f;
    private static readonly float boom_interval = 0.3f;
    public static int sharedElimCount = 0;
#endregion staticData
    private const int DEFAULT_MISSILE_NUM = 3;
    /// <summary>
    /// Missiles still in the air; Update waits for this to reach zero.
    /// </summary>
    private int _flyingMissiles;
    /// <summary>
    /// Both timers use a negative value to mean not armed.
    /// </summary>
    private float _launchDelay;
    private float _showAnimDelay;

    private GridModel _gridModel;
    private CellModel _cell;

    private bool _amIsharedCounted;
    private List<TargetFinder> _finders;

    public ElimFireWorkCmd(ElementModel element, int targetIndex, List<TargetFinder> finders) : base(element, targetIndex) {
        _gridModel = LevelController.Current.level.currentGrid;
        _flyingMissiles = 0;
        _launchDelay = -1f;
        _showAnimDelay = -1f;
        _amIsharedCounted = false;
        _finders = finders;
    }

    public override void Start () {
        base.Start();
        // Only a firework whose hp is already zero arms the launch wait.
        if (_element.hp == 0) {
            _showAnimDelay = strikeAnimDuration;
            if (_element.isMoving) {
            }
        }
	}

    private void ShowLaunchAnim () {
        string prefapPath = "Effects/Particle/Candlelabra/candlelabra_break";
        Vector3 startPos = new Vector3(_element.col, _element.row, 0);
        EffectController.Current.ShowEffectAndDestroy(prefapPath, startPos, 0f);
    }

	/// <summary>
	/// Counts down the effect wait, then the launch wait, fires once, then waits for every missile.
	/// </summary>
	public override void Update (float deltaTime) {
        if (_showAnimDelay >= 0) {
            _showAnimDelay -= deltaTime;
            if (_showAnimDelay < 0f) {
                ShowLaunchAnim();
                _launchDelay = delayAfterPlayLaunchAnim;
            }
            return;
        }

        // When the wait runs out, GenerateMissiles runs once; _launchDelay stays at or below zero
        // afterwards, so later frames skip it.
        if (_launchDelay > 0) {
            _launchDelay -= deltaTime;
            if (_launchDelay > 0) {
                return;
            } else {
                GenerateMissiles();
            }
        }

        if (_flyingMissiles > 0) {
            return;
        }

        Done();
	}

    private void GenerateMissiles () {
        _cell = _gridModel.GetCellAt(_element.row, _element.col);
        // Candidates are active cells that pass VerifyFireWorkTargetFilter.
        CellModel[] eligibleTargets = Engine.Instance.GetActiveCells(_gridModel, VerifyFireWorkTargetFilter);

        // if no valid element in the grid, then return
        if (eligibleTargets == null) {
            return;
        }

        // generate the priority table
        List<KeyValuePair<CellModel, int>> targetCellsSortedByPriority = GetTargetCellsSortedByPriority(eligibleTargets);

        // launch missile sequence
        _flyingMissiles = Mathf.Min(targetCellsSortedByPriority.Count, DEFAULT_MISSILE_NUM);
        // At most three missiles fly, fewer when there are fewer candidates; with none, Update
        // finishes in the same frame.
        for (int i = 0; i < _flyingMissiles; i++) {
            OnMissileDeparted(targetCellsSortedByPriority[i].Key);
        }

        // play sound
        SoundManager.Instance.PlayCandelabraSound(SoundManager.CandelabraSoundType.Fire);
    }

    /// <summary>
    /// Keeps the three highest-priority cells in descending order. While the list is short each
    /// cell is appended; once it is full, a cell replaces the last entry only if its priority is
    /// strictly higher, and the new entry is then swapped forward past lower values. Example:
    /// [5000, 2000, 2000] with a new 2500 becomes [5000, 2000, 2500], then [5000, 2500, 2000]. On
    /// ties the earlier cell stays.
    /// </summary>
    private List<KeyValuePair<CellModel, int>> GetTargetCellsSortedByPriority (CellModel[] eligibleCells) {
        // Finders are set up once per launch, before any cell is scored.
        for (int i = 0; i < _finders.Count; i++) {
            _finders[i].Setup();
        }

        int listLengthLimit = DEFAULT_MISSILE_NUM;

        List<KeyValuePair<CellModel, int>> targetCellsSortedByPriority = new List<KeyValuePair<CellModel, int>>(listLengthLimit);
        CellModel eligibleCell;
        int targetPriority, sortIdx = 0;
        for (int j = 0; j < eligibleCells.Length; j++) {
            eligibleCell = eligibleCells[j];
            targetPriority = GetHighestFishTargetPriority(eligibleCell);
            if (targetCellsSortedByPriority.Count < listLengthLimit) { // list not full, just need to add to list
                targetCellsSortedByPriority.Add(new KeyValuePair<CellModel, int>(eligibleCell, targetPriority));
            } else if (targetPriority > targetCellsSortedByPriority[listLengthLimit - 1].Value) { // list full, compare with least priority cell
                targetCellsSortedByPriority[listLengthLimit - 1] = new KeyValuePair<CellModel, int>(eligibleCell, targetPriority);
            }
            int targetCellsNum = targetCellsSortedByPriority.Count;
            if (targetCellsNum < 2) {
                continue;
            }
            // sort the new item from back
            for (sortIdx = 1; sortIdx < targetCellsNum && targetCellsSortedByPriority[targetCellsNum - sortIdx].Value > targetCellsSortedByPriority[targetCellsNum - sortIdx - 1].Value; sortIdx++) {
                KeyValuePair<CellModel, int> changingCell = targetCellsSortedByPriority[targetCellsNum - sortIdx];
                targetCellsSortedByPriority[targetCellsNum - sortIdx] = targetCellsSortedByPriority[targetCellsNum - sortIdx - 1];
                targetCellsSortedByPriority[targetCellsNum - sortIdx - 1] = changingCell;
            }           
        }
        return targetCellsSortedByPriority;
    }

    /// <summary>
    /// Scores a cell as the untouched bonus plus the first positive priority in finder order.
    /// Example: a cell with no missile heading to it, where the first finder gives 0 and the second
    /// gives 300, scores 2300, and later finders are not asked.
    /// </summary>
    private int GetHighestFishTargetPriority (CellModel targetCell) {
        int highestPriority = 0;
        // the highest piority - untouched cell (donno whether it is too much)
        if (!staticMarkedCells.ContainsKey(targetCell)) {
            highestPriority += UNTOUCHED_CELL_BONUS;
        }
        // navigate from high priority finder to low
        int finderIdx = 0;
        int targetFinderPriority = 0;
        for (; finderIdx < _finders.Count; finderIdx ++) {
            targetFinderPriority = _finders[finderIdx].GetCellPriority(targetCell, _cell);
            if (targetFinderPriority > 0) {
                highestPriority += targetFinderPriority;
                break;
            }
        }
        // total priority
        return highestPriority;
    }
    /// <summary>
    /// Empties the shared per-cell missile counts.
    /// </summary>
    public static void ClearMarkedCells () {
        if (staticMarkedCells.Count > 0) {
            staticMarkedCells.Clear();
        }
    }
    /// <summary>
    /// Missile departed from launcher
    /// </summary>
    /// <param name="targetCell">Cell the missile will hit</param>
    private void OnMissileDeparted (CellModel targetCell) {
        // Counts this missile against the cell, so other launches no longer give it the untouched
        // bonus until it lands.
        if (staticMarkedCells.ContainsKey(targetCell)) {
            staticMarkedCells[targetCell]++;
        } else {
            staticMarkedCells.Add(targetCell, 1);
        }
        GameObject flyView = AssetUtility.InstantiatePrefab("Effects/Particle/Candlelabra/candlelabra_flying", true, true);
        flyView.transform.SetParent(EffectController.Current.gridEffectsHolder);
        // Grid positions use the column as x and the row as y.
        Vector3 startPos = new Vector3(_element.col, _element.row, 0);
        flyView.transform.localPosition = startPos;
        Vector3 delta = new Vector3(targetCell.col - startPos.x, targetCell.row - startPos.y, 0);
        float duration = 1.1f;

        // The missile curves over 1.1 s; on arrival the cell is eliminated and the missile object
        // returns to the pool after 0.5 s.
        AnimCurveInfo curveInfo = new AnimCurveInfo(flyView, delta.x, delta.y, 0f, 0f, duration);
        curveInfo.endCallBack = () => {
            OnMissileArrived(targetCell);
            AssetUtility.PoolDestroy(flyView, 0.5f);
        };
        AnimCurveManager.Current.CurveFlyTo(curveInfo, "CandlelabraCurue");
    }

    private void HideView (object flyBirdObj) {
    }

    private void ShowView (GameObject flyBird) {
    }

    /// <summary>
    /// Eliminates the hit cell with the launcher's cell as source, shows the score in the color the
    /// cell showed beforehand, and releases this missile's mark on the cell.
    /// </summary>
    private void OnMissileArrived (object targetCell) {
        CellModel cell = (CellModel)targetCell;
        if (cell.HasElement() && cell.element.isJelly) {
            SoundManager.Instance.ElimJelly();
        }
        // The color is read before the cell is eliminated.
        ElementColor elimCellColor = cell.showedColor;        
        int elimScore = Engine.Instance.EliminateCell (cell, ElimSource.FireWork, false, _cell);
        EffectController.Current.ShowElimScore(cell.row, cell.col, elimScore, elimCellColor, 1);
        Engine.Instance.StartSideEliminate();

        string prefab = "Effects/Particle/Candlelabra/candlelabra_arrived";
        EffectController.Current.ShowEffectAndDestroy(prefab, cell.row, cell.col, 0f);

        _flyingMissiles--;

        int markedNum;
        if (staticMarkedCells.TryGetValue(cell, out markedNum)) {
            markedNum--;
            if (markedNum <= 0) {
                staticMarkedCells.Remove(cell);
            } else {
                staticMarkedCells[cell] = markedNum;
            }
        }
    }

    /// <summary>
    /// A living obstacle decides on its own: it qualifies only if bombs can eliminate it and it is
    /// not invincible. Otherwise the element must be alive, not locked, not about to trigger, not
    /// invincible and eliminable by bombs. A dead obstacle falls through to the element check.
    /// </summary>
    private bool VerifyFireWorkTargetFilter (CellModel model) {
        // filter the obstacle
        if (model.HasObstacle()) {
            ObstacleModel obstacle = model.obstacle;
            if(!obstacle.isDead) {
                return obstacle.isElimByBomb && !obstacle.isInvincible;
            }
        }
        // filter the color
        if (model.HasElement()) {
            ElementModel element = model.element;
            if (!element.isDead && !element.isElimLocked && !element.isReadyToTrigger && !element.isInvincible) {
                return element.isElimByBomb;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 1 when the cell's element is still and 0 when it is moving.
    /// </summary>
    private int FireWorkMissilePriority (CellModel cell) {
        if (!cell.element.isMoving) {
            return 1;
        }
        return 0;
    }
    
}
