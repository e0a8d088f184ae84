/*
 * Holds the state of one board cell: its row and column, its layered contents (an obstacle over an
 * element, an addition beneath, plus an optional conveyor, road node, dye rug and collection) and
 * its links to the cells before and after it in the flow. The constructor builds each configured
 * layer from a CellConfig and gives it the cell's row and col. Most boolean properties combine
 * availability (enabled and not a shaft) with flags on the obstacle and element. A receive mode
 * decides whether a falling element may land here: adding an element forbids receiving, and
 * removing one reopens the cell unless it is waiting. Clearing the addition calls into
 * LevelController.Current, so that path needs a live level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public class CellModel
{
	public int row;

	public int col;

	public int posWeight;

	/// <summary>
	/// Read by available; isAvailable and isSwappable read the separate isEnabled flag instead, so
	/// the two groups can disagree.
	/// </summary>
	public bool enable = true;

	public bool isEnabled = true;

	public bool isShaft;

	public bool isExit;

	public bool hasSoundFlag;

	private bool _isFill;

	private MouseState _mouseState;

	private AdditionModel _addition;

	private ElementModel _element;

	private ObstacleModel _obstacle;

	public Conveyor _conveyor;

	private RoadNodeModel _roadNodeModel;

	public DyeRug _dyeRug;

	/// <summary>
	/// -1 means no generator; HasGenerator tests against this value.
	/// </summary>
	private int _generatorId = -1;

	/// <summary>
	/// While true, isAllowReceive is false even when the mode is Allowable.
	/// </summary>
	private bool _isReciveLocked;

	private bool _isDropLocked;

	public bool generatorEnable;

	/// <summary>
	/// Zero means no teleporter. Odd positive ids are entrances and even ones exits, so 3 is an
	/// in-teleporter and 4 an out-teleporter.
	/// </summary>
	private int _teleId;

	/// <summary>
	/// Set only by the constructor, while direction can later be changed by ChangeDirection.
	/// </summary>
	public Vector2 rawDirection = Vector2.zero;

	public Vector2 direction = Vector2.zero;

	public CellModel root;

	/// <summary>
	/// CanBreakBubble treats a cell with no prev as the head of its chain.
	/// </summary>
	public CellModel prev;

	public CellModel next;

	public List<CellModel> sidePrevs;

	public bool matched;

	public bool couldBeCross;

	public int cameraTarget;

	public int cameraMoveToId;

	/// <summary>
	/// Stays at the enum's default unless the constructor forbids receiving because an element or
	/// obstacle was configured.
	/// </summary>
	private CellReceiveMode _mode;

	private Vector2 _inDirection;

	private bool _hasJam;

	private CollectionModel _collectionModel;

	public CellModel(int row, int col, CellConfig conf)
	{
		this.row = row;
		this.col = col;
		isShaft = conf.isShaft;
		couldBeCross = false;
		isExit = conf.isExit;
		_isFill = conf.isFill;
		hasJam = conf.hasJam;
		cameraMoveToId = conf.cameraMoveToId;
		cameraTarget = conf.cameraTarget;
		// Shaft cells get a zero direction, and all other cells start flowing down, (0, -1).
		rawDirection = (direction = ((!isShaft) ? Vector2.down : Vector2.zero));
		if (conf.addition != null)
		{
			_addition = new AdditionModel(conf.addition);
			// Of the layers, only the addition gets a back-reference to this cell.
			_addition.cellModel = this;
			_addition.SetPosition(row, col);
		}
		if (conf.element != null)
		{
			_element = new ElementModel(conf.element);
			_element.SetPosition(row, col);
			// A preset element or obstacle makes the cell occupied from the start, so it must not
			// accept falling elements.
			ForbidToReceive();
		}
		if (conf.obstacle != null)
		{
			_obstacle = new ObstacleModel(conf.obstacle);
			_obstacle.SetPosition(row, col);
			ForbidToReceive();
		}
		if (conf.conveyor != null)
		{
			_conveyor = new Conveyor(conf.conveyor);
			_conveyor.SetPosition(row, col);
		}
		if (conf.roadNode != null)
		{
			_roadNodeModel = new RoadNodeModel(conf.roadNode, cameraMoveToId);
			_roadNodeModel.SetPosition(row, col);
		}
		if (conf.dyeRug != null)
		{
			_dyeRug = new DyeRug(conf.dyeRug);
			_dyeRug.SetPosition(row, col);
		}
		if (conf.generatorId != -1)
		{
			_generatorId = conf.generatorId;
		}
		// Only positive ids are stored, so zero or a negative id leaves the cell without a
		// teleporter.
		if (conf.teleporterId > 0)
		{
			_teleId = conf.teleporterId;
		}
	}

	public GridPosition pos
	{
		get
		{
			return new GridPosition(row, col);
		}
	}

	public bool isFill
	{
		get
		{
			return _isFill;
		}
		set
		{
			_isFill = value;
		}
	}

	/// <summary>
	/// These static wrappers let the instance checks be passed where a predicate over a cell is
	/// expected.
	/// </summary>
	public static bool VerifySwapable(CellModel cell)
	{
		return cell.swapable;
	}

	public static bool VerifyMatchable(CellModel cell)
	{
		return cell.matchable;
	}

	public static bool VerifyMoveable(CellModel cell)
	{
		return cell.moveable;
	}

	public static bool VerifyEliminateable(CellModel cell)
	{
		return cell.eliminateable;
	}

	public static bool VerifySideEliminateable(CellModel cell)
	{
		return cell.sideEliminateable;
	}

	/// <summary>
	/// Matches a jelly of any colour except Purple, with no obstacle over it, in an available cell.
	/// </summary>
	public static bool VerifySpawnPopcorn(CellModel cell)
	{
		return cell.available && cell.obstacle == null && cell.element != null && cell.element.isJelly && cell.element.color != ElementColor.Purple;
	}

	public static bool VerifyHasDyeRug(CellModel cell)
	{
		return cell.available && cell.dyeRug != null;
	}

	public static bool VerifyHasConveyor(CellModel cell)
	{
		return cell.available && cell.conveyor != null;
	}

	public static bool VerifyBubbleWrapped(CellModel cell)
	{
		return cell.CanBubbled;
	}

	public MouseState MouseState
	{
		get
		{
			return _mouseState;
		}
		set
		{
			_mouseState = value;
		}
	}

	public bool CanUseProp(PropsType activeProp)
	{
		// No prop, even Add5Moves, applies to an unavailable cell or to one with no obstacle,
		// element or addition.
		if (!available || isCompletelyEmpty)
		{
			return false;
		}
		switch (activeProp)
		{
		case PropsType.Add5Moves:
			return true;
		case PropsType.Cross:
			if (element == null)
			{
				return false;
			}
			// isElimByMatch is false under a colour-covering obstacle, so Cross and ColorBomb need
			// a visible, match-eliminable element that is not already a bomb.
			if (isElimByMatch && !element.isBomb)
			{
				return true;
			}
			return false;
		case PropsType.ColorBomb:
			if (element == null)
			{
				return false;
			}
			if (isElimByMatch && !element.isBomb)
			{
				return true;
			}
			return false;
		case PropsType.Spoon:
			// If there is an obstacle, it alone decides, even if the element or addition would
			// accept the spoon.
			if (obstacle != null)
			{
				return obstacle.CanUseProp(activeProp);
			}
			if (element != null && element.CanUseProp(activeProp))
			{
				return true;
			}
			if (addition != null && addition.CanUseProp(activeProp))
			{
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	public AdditionModel addition
	{
		get
		{
			return _addition;
		}
		set
		{
			_addition = value;
			// Only clearing the addition releases the collection; assigning a new addition does
			// not.
			if (_addition == null)
			{
				ReleaseCollection();
			}
		}
	}

	public ElementModel element
	{
		get
		{
			return _element;
		}
		set
		{
			_element = value;
		}
	}

	public ObstacleModel obstacle
	{
		get
		{
			return _obstacle;
		}
		set
		{
			_obstacle = value;
		}
	}

	public bool Reverse
	{
		get
		{
			return _obstacle != null && _obstacle.isReverse;
		}
	}

	public bool HasBubble
	{
		get
		{
			return _obstacle != null && _obstacle.type == ObstacleType.Bubble;
		}
	}

	public bool HasMice
	{
		get
		{
			return _collectionModel != null && _collectionModel.type == CollectionType.Mice;
		}
	}

	public bool CanBubbled
	{
		get
		{
			// Excludes a chain-head generator cell, and HasStableElement ensures _element is
			// non-null before CanBubbleWrapped is called.
			return available && !CanBreakBubble() && _obstacle == null && HasStableElement() && _element.CanBubbleWrapped();
		}
	}

	public Conveyor conveyor
	{
		get
		{
			return _conveyor;
		}
		set
		{
			_conveyor = value;
		}
	}

	public RoadNodeModel roadNodeModel
	{
		get
		{
			return _roadNodeModel;
		}
		set
		{
			_roadNodeModel = value;
		}
	}

	public DyeRug dyeRug
	{
		get
		{
			return _dyeRug;
		}
		set
		{
			_dyeRug = value;
		}
	}

	public int generatorId
	{
		get
		{
			return _generatorId;
		}
	}

	public bool isReciveLocked
	{
		get
		{
			return _isReciveLocked;
		}
		set
		{
			_isReciveLocked = value;
		}
	}

	public bool isDropLocked
	{
		get
		{
			return _isDropLocked;
		}
		set
		{
			_isDropLocked = value;
		}
	}

	public int teleporterId
	{
		get
		{
			return _teleId;
		}
	}

	public CellReceiveMode mode
	{
		get
		{
			return _mode;
		}
	}

	public Vector2 inDirection
	{
		get
		{
			return _inDirection;
		}
		set
		{
			_inDirection = value;
		}
	}

	private void ForceToReplaceElement(int row, int col, ElementModel eModel)
	{
	}

	public bool available
	{
		get
		{
			return enable && !isShaft;
		}
	}

	public bool swapable
	{
		get
		{
			// The obstacle may be absent or swappable, but an element must be present and
			// swappable.
			return available && (_obstacle == null || _obstacle.isSwappable) && _element != null && _element.isSwappable;
		}
	}

	public bool explodeable
	{
		get
		{
			return available && _element != null && _element.isElimByBomb;
		}
	}

	public bool matchable
	{
		get
		{
			return available && HasStableElement() && !_element.isElimLocked && _element.isElimByMatch;
		}
	}

	public bool moveable
	{
		get
		{
			// An element that is in motion cannot be moved again.
			return available && (_obstacle == null || _obstacle.isMovable) && _element != null && _element.isMovable && !_element.isMoving;
		}
	}

	public bool eliminateable
	{
		get
		{
			return available && _element != null && _element.isElimByMatch;
		}
	}

	public bool sideEliminateable
	{
		get
		{
			return available && _element != null && _element.isSideElimByMatch;
		}
	}

	public bool isEmpty
	{
		get
		{
			// Additions are ignored here, and isCompletelyEmpty also requires that there is none.
			return available && _obstacle == null && _element == null;
		}
	}

	public bool isCompletelyEmpty
	{
		get
		{
			return isEmpty && _addition == null;
		}
	}

	public bool isBlockMove
	{
		get
		{
			// Does not check availability. Either an immovable obstacle or an immovable element
			// blocks movement.
			return _obstacle != null && !_obstacle.isMovable || (_element != null && !_element.isMovable);
		}
	}

	public bool CanHoney
	{
		get
		{
			// An element prevents honey only if it is steady, immovable and unswappable at once,
			// and any addition prevents it.
			return available && (element == null || !element.isSteady || element.isMovable || element.isSwappable) && addition == null;
		}
	}

	public bool hasJam
	{
		get
		{
			return _hasJam;
		}
		set
		{
			_hasJam = value;
		}
	}

	public bool CanJam
	{
		get
		{
			// Uses the same element rule as CanHoney, but is blocked by existing jam instead of by
			// an addition.
			return available && (element == null || !element.isSteady || element.isMovable || element.isSwappable) && !hasJam;
		}
	}

	public bool honeyJarTarget
	{
		get
		{
			return _obstacle == null && _element != null && (_element.type == ElementType.Bomb || _element.type == ElementType.Jelly);
		}
	}

	public bool flyMobTarget
	{
		get
		{
			return _obstacle == null && _element != null && (_element.type == ElementType.Bomb || _element.type == ElementType.Jelly);
		}
	}

	public bool isCrushable
	{
		get
		{
			return available && _addition != null;
		}
	}

	public bool isTeleporter
	{
		get
		{
			return _teleId > 0;
		}
	}

	public bool isInTeleporter
	{
		get
		{
			// The lowest bit selects the direction: 5 & 1 == 1 is an entrance.
			return _teleId > 0 && (_teleId & 1) == 1;
		}
	}

	public bool isOutTeleporter
	{
		get
		{
			return _teleId > 0 && (_teleId & 1) == 0;
		}
	}

	public bool CanShuffle()
	{
		return _obstacle == null && _element != null && _element.isJelly;
	}

	public bool isAllowReceive
	{
		get
		{
			return _mode == CellReceiveMode.Allowable && !isReciveLocked;
		}
	}

	public bool isWaitReceive
	{
		get
		{
			return _mode == CellReceiveMode.Waiting;
		}
	}

	public bool isForbidReceive
	{
		get
		{
			return _mode == CellReceiveMode.Forbidden;
		}
	}

	public CollectionModel collectionModel
	{
		get
		{
			return _collectionModel;
		}
		set
		{
			_collectionModel = value;
		}
	}

	public bool HasCollection()
	{
		return _collectionModel != null;
	}

	public bool HasGenerator()
	{
		return _generatorId != -1;
	}

	public bool HasConveyor()
	{
		return _conveyor != null;
	}

	public bool HasRoadNode()
	{
		return _roadNodeModel != null;
	}

	public bool HasDyeRug()
	{
		return _dyeRug != null;
	}

	public void ChangeDirection(Vector2 newDir)
	{
		// Changes only the current direction, and rawDirection keeps the value from construction.
		if (direction != newDir)
		{
			direction = newDir;
		}
	}

	public bool CanMatch(ElementType type, ElementColor color)
	{
		// Compares colour only. ElementColor.None never matches, so colourless elements cannot
		// join a match.
		return matchable && !matched && _element.color == color && color != ElementColor.None;
	}

	public bool CanBreakBubble()
	{
		// True only for the head of a chain (no prev) whose generator is present and switched on.
		return prev == null && HasGenerator() && generatorEnable;
	}

	public void AllowToReceive()
	{
		_mode = CellReceiveMode.Allowable;
	}

	public void WaitToReceive()
	{
		_mode = CellReceiveMode.Waiting;
	}

	public void ForbidToReceive()
	{
		_mode = CellReceiveMode.Forbidden;
	}

	public void AddElement(ElementModel element)
	{
		_element = element;
		ForbidToReceive();
	}

	public void AddObstacle(ObstacleModel obstacle)
	{
		_obstacle = obstacle;
	}

	public void RemoveElement()
	{
		_element = null;
		// A cell that is waiting to receive keeps its Waiting mode. Otherwise it reopens and
		// raises the sound flag.
		if (!isWaitReceive)
		{
			AllowToReceive();
			hasSoundFlag = true;
		}
	}

	public void DestroyElement()
	{
		// The null check keeps an already empty cell from being reopened or flagged again.
		if (_element != null)
		{
			RemoveElement();
		}
	}

	/// <summary>
	/// Unlike AddElement, this leaves the receive mode as it is.
	/// </summary>
	public void ReplaceElement(ElementModel element)
	{
		_element = element;
	}

	public void ReleaseCollection()
	{
		// These two calls run on every release, whether or not a collection exists.
		LevelController.Current.level.currentGrid.CleanAddition(this);
		LevelController.Current.CleanCollection();
		if (_collectionModel != null && _collectionModel.type == CollectionType.Antique)
		{
			// Views are keyed by "row_col", for example "3_5" for row 3, column 5.
			LevelController.Current.currGridView.RemoveCollection(_collectionModel.row + "_" + _collectionModel.col);
			_collectionModel = null;
		}
	}

	public void ResetCellReceiveModeOnStable()
	{
		// Recomputes the mode from the contents: any obstacle or element forbids receiving, and an
		// empty cell allows it.
		_mode = CellReceiveMode.Allowable;
		if (obstacle != null || _element != null)
		{
			_mode = CellReceiveMode.Forbidden;
		}
	}

	public bool isAvailable
	{
		get
		{
			return isEnabled && !isShaft;
		}
	}

	public bool isSwappable
	{
		get
		{
			return isAvailable && (_obstacle == null || _obstacle.isSwappable) && _element != null && _element.isSwappable;
		}
	}

	public ElementColor showedColor
	{
		get
		{
			// A colour-covering obstacle hides the element's colour, so the cell then reports
			// None.
			if (_obstacle != null && obstacle.isCoverColor)
			{
				return ElementColor.None;
			}
			if (_element != null)
			{
				return _element.color;
			}
			return ElementColor.None;
		}
	}

	public bool isElimByMatch
	{
		get
		{
			if (_obstacle != null && obstacle.isCoverColor)
			{
				return false;
			}
			return _element != null && _element.isElimByMatch;
		}
	}

	public bool isSideElimByPoint
	{
		get
		{
			// When an obstacle is present, the element counts only if the obstacle passes side
			// eliminations down to it.
			if (_obstacle != null)
			{
				if (_obstacle.isSideElimByPoint)
				{
					return true;
				}
				if (_obstacle.isElimBySideElimDown && _element != null && _element.isSideElimByPoint)
				{
					return true;
				}
			}
			else if (_element != null && _element.isSideElimByPoint)
			{
				return true;
			}
			return false;
		}
	}

	public bool isSideElimByMatch
	{
		get
		{
			if (_obstacle != null)
			{
				if (_obstacle.isSideElimByMatch)
				{
					return true;
				}
				if (_obstacle.isElimBySideElimDown && _element != null && _element.isSideElimByMatch)
				{
					return true;
				}
				// Any Container obstacle counts as side-eliminable by match, whatever its other
				// flags.
				if (_obstacle.type == ObstacleType.Container)
				{
					return true;
				}
			}
			else if (_element != null && _element.isSideElimByMatch)
			{
				return true;
			}
			return false;
		}
	}

	public bool isBlockStripedBomb
	{
		get
		{
			if (_obstacle != null)
			{
				// The obstacle takes precedence, so the element's flag is ignored whenever an
				// obstacle is present.
				return _obstacle.isBlockStripedBomb;
			}
			if (_element != null)
			{
				return _element.isBlockStripedBomb;
			}
			return false;
		}
	}

	public bool isElimByBomb
	{
		get
		{
			// Checks the layers in order, obstacle then element then addition, and the first one
			// present decides.
			if (_obstacle != null)
			{
				return _obstacle.isElimByBomb;
			}
			if (_element != null)
			{
				return _element.isElimByBomb;
			}
			if (_addition != null)
			{
				return _addition.isElimByBomb;
			}
			return false;
		}
	}

	public bool HasObstacle()
	{
		return _obstacle != null;
	}

	public bool HasElement()
	{
		return _element != null;
	}

	public bool HasStableElement()
	{
		return _element != null && !_element.isMoving && !_element.isElimLocked;
	}

	public bool HasComplexElement()
	{
		return _element != null && _element.isComplex;
	}

	public bool HasAddition()
	{
		return _addition != null;
	}

	public bool CanHideMice()
	{
		return _element != null && _element.type == ElementType.MiceBox && _element.hp > 0;
	}

	public bool CanHideNewMice()
	{
		return _element != null && _element.type == ElementType.MiceBox && _element.hp > 0 && !HasMice && _mouseState != MouseState.MouseMoving;
	}

	public void RemoveObstacle()
	{
		_obstacle = null;
	}

	public void BreakObstacle()
	{
		if (_obstacle != null)
		{
			// Each call removes one hit point, and the obstacle is dropped once it is dead. The
			// receive mode is not changed.
			_obstacle.hp--;
			if (_obstacle.isDead)
			{
				_obstacle = null;
			}
		}
	}

	public void OnEliminateElement()
	{
		// Only a dead element is cleared. Unlike RemoveElement, this does not reopen the cell for
		// receiving.
		if (_element != null && _element.isDead)
		{
			_element = null;
			hasSoundFlag = true;
		}
	}

	public void CrushAddition()
	{
		if (_addition != null)
		{
			_addition.hp--;
			if (_addition.isDead)
			{
				// Goes through the property setter, so a destroyed addition also releases the
				// collection.
				addition = null;
			}
		}
	}

	public AdditionModel AddAddition(AdditionType type, int hp = 1)
	{
		// Returns the addition that was there before the call, or null. An addition of the same
		// type is reused and its hp is increased, so hp 2 plus 1 gives 3 and the same object is
		// returned. A different type is replaced by a new addition that has no cellModel
		// back-reference.
		AdditionModel result = _addition;
		if (_addition == null || _addition.type != type)
		{
			_addition = new AdditionModel(type, hp, 1, 1);
			_addition.SetPosition(row, col);
		}
		else
		{
			_addition.hp += hp;
		}
		return result;
	}

	public bool CanCellFormComplex()
	{
		// CanElimateToDead covers an element one hit from death, with no obstacle or one that lets
		// elimination pass. Square bombs are left to CanDelayFormComplex, and gifts are excluded.
		return CanElimateToDead() && !element.isSquareBomb && !element.isGift;
	}

	public bool CanDelayFormComplex()
	{
		return CanElimateToDead() && element.isSquareBomb;
	}

	public bool CanElimateToDead()
	{
		return element != null && (element.hp == 1 && (obstacle == null || obstacle.isPassElim));
	}

	public bool HasValidDirectionTobeSlideBy(CellModel cell)
	{
		// Also true when the offset from cell to this equals the sum of both directions, with rows
		// compared to y and columns to x. For example, this cell at (5,3) facing (0,-1) and a cell
		// at (6,2) facing (1,0) give -1 == -1 and 1 == 1.
		if (cell.direction == direction)
		{
			return true;
		}
		if (row - cell.row == direction.y + cell.direction.y && col - cell.col == direction.x + cell.direction.x)
		{
			return true;
		}
		return false;
	}

	public int weight
	{
		get
		{
			int result = 0;
			// Bombs weigh ten times their subType, so subType 2 gives 20. All other cells weigh 0.
			if (element != null && element.isBomb)
			{
				result = element.subType * 10;
			}
			return result;
		}
	}
}
