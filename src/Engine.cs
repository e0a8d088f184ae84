/*
 * Runs the match-three board simulation for a level as a Unity singleton component. It finds and
 * performs swaps, turns matches and bomb triggers into eliminations, refills the board from
 * generators and side slides, and runs the per-round board mechanics. Work is queued as commands
 * on a Commander, which Update advances each frame while a round runs. Once the queue drains,
 * Update looks in turn for cascading matches, stable-state triggers, a camera move and round-end
 * tasks, and only then marks the board stable. Setting isStable false starts a round and setting
 * it true ends it, so DoSwapping, UseProps and TriggerBombByClick start play that way. Init must
 * follow the lazy creation in Instance, and InitAllTargetFinders must run before fish or firework
 * eliminations use the shared finder lists.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class Engine : MonoBehaviour
{
	/// <summary>
	/// Signature for StateChangeEvent listeners; they receive the new state after it has been
	/// stored.
	/// </summary>
	public delegate void StateChangeHandler(EngineState state);

	public event StateChangeHandler StateChangeEvent;

	/// <summary>
	/// Backing field for Instance; OnDestroy resets it to null so the next access builds a fresh
	/// engine object.
	/// </summary>
	private static Engine s_instance;

	public static Engine Instance
	{
		get
		{
			// The first access creates a GameObject named "Engine", attaches this component and
			// calls Create, so the engine starts in the Created state. Init must still be called
			// with a level before a round can run.
			if (s_instance == null)
			{
				GameObject engineObject = new GameObject();
				engineObject.name = "Engine";
				s_instance = engineObject.AddComponent<Engine>();
				s_instance.Create();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Builds an array indexed by (int)ElementColor that holds each color's generation weight. The
	/// level's confUnmatchColors takes precedence, then the item generator manager's available
	/// colors, and the levelColorWeight table is used only when both are absent. Colors not
	/// mentioned stay at 0.
	/// </summary>
	public static int[] GetDefaultColorWeights()
	{
		int[] weights = new int[Enum.GetNames(typeof(ElementColor)).Length];

		ItemGeneratorManager manager = LevelController.Current.level.ItemGeneratorManager;

		if (LevelController.Current.level.confUnmatchColors != null)
		{
			foreach(KeyValuePair<ElementColor, int> item in LevelController.Current.level.confUnmatchColors)
			{
				int color = (int)item.Key;
				weights[color] = item.Value;
			}
		}
		else if (manager != null)
		{
			Dictionary<ElementColor, int> weightInfo = manager.GetAvailableElementColors();
			foreach(KeyValuePair<ElementColor, int> item in weightInfo)
			{
				int color = (int)item.Key;
				weights[color] = item.Value;
			}
		}
		else
		{
			int[] colorWeights = LevelController.Current.level.levelGeneratorModels.levelColorWeight;
			// Table entry i lands in weights[i + 1], so the first entry weights the color whose
			// value is 1 and index 0 stays 0. For example, the table {5, 0, 3} gives weights {0,
			// 5, 0, 3, 0, ...}.
			colorWeights.CopyTo(weights, 1);
		}
		return weights;
	}

	/// <summary>
	/// Colours with a positive weight, from the same sources as GetDefaultColorWeights. In the
	/// table case the index is offset by 1 to give the colour, as above.
	/// </summary>
	public static List<int> GetAllUsedColorTypes()
	{
		List<int> colorTypes = new List<int>();

		ItemGeneratorManager manager = LevelController.Current.level.ItemGeneratorManager;

		if (LevelController.Current.level.confUnmatchColors != null)
		{
			foreach(KeyValuePair<ElementColor, int> item in LevelController.Current.level.confUnmatchColors)
			{
				int color = (int)item.Key;
				// Only strictly positive weights count; a zero or negative entry leaves that color
				// out of the list.
				if (item.Value > 0)
				{
					colorTypes.Add(color);
				}
			}
		}
		else if (manager != null)
		{
			Dictionary<ElementColor, int> weightInfo = manager.GetAvailableElementColors();
			foreach(KeyValuePair<ElementColor, int> item in weightInfo)
			{
				int color = (int)item.Key;
				if (item.Value > 0)
				{
					colorTypes.Add(color);
				}
			}
		}
		else
		{
			int[] colorWeights = LevelController.Current.level.levelGeneratorModels.levelColorWeight;
			for (int i=0; i< colorWeights.Length; i++)
			{
				if (colorWeights[i] > 0)
				{
					colorTypes.Add(i + 1);
				}
			}
		}
		return colorTypes;
	}

	//--------------------------------------System members--------------

	public static readonly Vector2 [] SIDE_DIRECTIONS = {
		Vector2.up, 
		Vector2.down, 
		Vector2.left, 
		Vector2.right
	};

	/// <summary>
	/// The four diagonal unit offsets, with x as the column change and y as the row change.
	/// </summary>
	public static readonly Vector2[] DIAGONAL_DIRECTIONS = {
		new Vector2(1, 1),
		new Vector2(-1, 1),
		new Vector2(1, -1),
		new Vector2(-1, -1)
	};

	/// <summary>
	/// All eight neighbours: the four side offsets first, then the four diagonals.
	/// </summary>
	public static readonly Vector2[] ADJACENT_DIRECTIONS = {
		new Vector2(0, 1),
		new Vector2(0, -1),
		new Vector2(-1, 0),
		new Vector2(1, 0),
		new Vector2(-1, -1),
		new Vector2(-1, 1),
		new Vector2(1, -1),
		new Vector2(1, 1)
	};

	public EngineState state
	{
		get
		{
			return _state;
		}
		private set
		{
			// Assigning the current value is ignored, so StateChangeEvent fires once per actual
			// transition.
			if (_state == value)
			{
				return;
			}
			_state = value;
			if (StateChangeEvent != null)
			{
				StateChangeEvent(_state);
			}
		}
	}
	/// <summary>
	/// Stays Destroyed until Create runs.
	/// </summary>
	private EngineState _state = EngineState.Destroyed;
	
	public bool isDestroyed { get { return (_state == EngineState.Destroyed); } }
	/// <summary>
	/// The &gt;= comparisons rely on EngineState being declared in lifecycle order, so a running or
	/// ended round still counts as created and initialized.
	/// </summary>
	public bool isCreated { get { return (_state >= EngineState.Created); } }
	public bool isInitialized { get { return (_state >= EngineState.Initialized); } }
	public bool isRoundRunning { get { return (_state == EngineState.RoundRunning); } }
	public bool isRoundEnded { get { return (_state == EngineState.RoundEnded); } }

	/// <summary>
	/// Writes the backing field directly, so unlike the state setter no StateChangeEvent is raised
	/// and Stop's cleanup does not run.
	/// </summary>
	public void setCheatRoundEnd()
	{
		_state = EngineState.RoundEnded;
	}

	/// <summary>
	/// Elements that finished a move this frame, each with the direction it ended in;
	/// HandleMoveDoneElements drains this every frame.
	/// </summary>
	private Dictionary<ElementModel, Vector2> _moveDoneElements;
	/// <summary>
	/// Elements deferred by one frame because a still-moving element just ahead of them in the drop
	/// chain may push them again. They get their landing animation next frame only if they are
	/// still idle.
	/// </summary>
	private Dictionary<ElementModel, Vector2> _lastFrameMoveDoneElements;
	public Dictionary<ElementModel, Vector2> MoveDoneElements
	{
		get
		{
			return _moveDoneElements;
		}
	}

	private GridModel _grid;
	public GridModel grid
	{
		get
		{
			return _grid;
		}
		set
		{
			_grid = value;
		}
	}

	private bool _isStable = true;
	public bool isStable
	{
		get
		{
			return _isStable;
		}
		// Setting true calls Stop, which ends the round and clears round data, even if the board
		// was already stable. Setting false calls Run only when no round is running, so repeated
		// false assignments during a round do not restart it.
		set
		{
			_isStable = value;
			if (_isStable)
			{
				Stop();
			}
			else
			{
				if (_state != EngineState.RoundRunning)
				{
					Run();
				}
			}
		}
	}

	private RoundInfo _roundInfo;
	public RoundInfo round
	{
		get
		{
			return _roundInfo;
		}
	}


	/// <summary>
	/// Read fresh from the current level controller on each access.
	/// </summary>
	private Grid currGridView
	{
		get
		{
			return LevelController.Current.currGridView;
		}
	}

	private Commander _commander;
	private UnMatch.UnMatchHandler _unmatcher;
	private Matcher _matcher;
	private LevelModel _level;

	/// <summary>
	/// Elements already claimed for replacement this round; CanReplaceElement consults it and
	/// ClearRoundBasedData empties it.
	/// </summary>
	private List<ElementModel> _replaceList;
	private List<ElementModel> _existBombs = new List<ElementModel>();
	/// <summary>
	/// _sideElimCells and _sideElimSourceData are parallel lists. Entry i of the data list holds
	/// the color info for side cell i. EliminateElement fills both, and StartSideEliminate consumes
	/// both together.
	/// </summary>
	private List<CellModel> _sideElimCells = new List<CellModel>();
	private List<SideElimData> _sideElimSourceData = new List<SideElimData>();
	/// <summary>
	/// Cells of the match currently being queued in EliminateMatches. EliminateElement skips them
	/// when it collects side eliminations, so a cell is not hit as both a match and a side cell.
	/// </summary>
	private HashSet<CellModel> _currCheckMatchCells = new HashSet<CellModel>();
	/// <summary>
	/// Cells that could not be fed from straight behind. NewMoveElements refills this each frame
	/// and then tries a diagonal flank slide for each one.
	/// </summary>
	private List<CellModel> _cellsWaitingForFlank;
	/// <summary>
	/// Target finders shared by every fish and firework command; InitAllTargetFinders builds and
	/// sorts them.
	/// </summary>
	private List<TargetFinder> _sharedFishFinders;
	private List<TargetFinder> _sharedFireWorkFinders;
	/// <summary>
	/// Fly mobs waiting off the board, kept at up to two by CreateAlternateFlyMobs, which
	/// FlyMobsAction can send in.
	/// </summary>
	private List<ElementModel> _alternateFlyMobs;
	private MiceHelper _miceHelper;
	/// <summary>
	/// For each generator cell, the move commands of new elements still travelling from it, in
	/// creation order. CreateNewElementView uses them to stack new views one behind another.
	/// </summary>
	private Dictionary<CellModel, List<MoveElementCmd>> _newElems;
	public List<ElementModel> alternateFlyMobs
	{
		get
		{
			return _alternateFlyMobs;
		}
	}

	/// <summary>
	/// Maps an element being eliminated to the element that will be born in its place;
	/// GetDelayBornElement hands each one out once.
	/// </summary>
	private Dictionary<ElementModel, ElementModel> _delayBornElems = new Dictionary<ElementModel, ElementModel>();
	/// <summary>
	/// Cells queued for a slight shake, with their shake parameters. The first registration for a
	/// cell wins, and StartSideShake empties the map.
	/// </summary>
	private Dictionary<CellModel, ElementShakeInfo[]> _sideShakeCells = new Dictionary<CellModel, ElementShakeInfo[]>();

	/// <summary>
	/// Combo counters for the current stable cycle: matches queued and jellies eliminated.
	/// ShowCombo reads them and resets them.
	/// </summary>
	private int _comboMatchCount;
	private int _comboElimCount;
	/// <summary>
	/// Number of matches queued this round, used as the score multiplier; EndRound resets it.
	/// </summary>
	private int _matchCount;
	private int _scoreCount;
	private ElimChecker _elimChecker;

	/// <summary>
	/// Builds the helper objects and containers that the other methods rely on, then moves to
	/// Created. Only Instance calls it.
	/// </summary>
	private void Create()
	{
		_matcher = new Matcher();
		_roundInfo = new RoundInfo();
		_commander = new Commander();
		_miceHelper = new MiceHelper();
		_elimChecker = new ElimChecker();
		_newElems = new Dictionary<CellModel, List<MoveElementCmd>>();
		_alternateFlyMobs = new List<ElementModel>();

		_moveDoneElements = new Dictionary<ElementModel, Vector2>();
		_lastFrameMoveDoneElements = new Dictionary<ElementModel, Vector2>();
		_cellsWaitingForFlank = new List<CellModel>();
		_unmatcher = new UnMatch.UnMatchHandler();

		state = EngineState.Created;
	}

	/// <summary>
	/// Removes ready-made matches from every grid of the level before play, and prepares the
	/// off-board fly mobs without animation. Only then does the state move to Initialized.
	/// </summary>
	public void Init(LevelModel level)
	{
		_level = level;

		for (int i = 0; i < _level.grids.Count; i++)
		{
			GridModel grid = _level.grids[i];
			CheckAndAdjustForOpening(grid);
		}	

		CreateAlternateFlyMobs(false);

		state = EngineState.Initialized;
	}

	private void OnDestroy()
	{
		// Clearing the singleton lets Instance build a new engine later; the sailing command
		// singleton is cleared along with it.
		s_instance = null;
		state = EngineState.Destroyed;
		SailingCmd.ClearInstance();
	}

	private void Run()
	{
		StartRound();
		state = EngineState.RoundRunning;
	}

	/// <summary>
	/// EndRound runs before the state changes, so it can still read the round info. Round-based
	/// data is cleared only after listeners have heard RoundEnded.
	/// </summary>
	private void Stop()
	{
		EndRound();
		state = EngineState.RoundEnded;
		ClearRoundBasedData();

		currGridView.ResetElementZOrders();
	}

	private void ClearRoundBasedData()
	{
		if (_replaceList != null)
		{
			_replaceList.Clear();
		}

		// Clears static marks shared by all fish and firework commands, so the next round starts
		// with no reserved cells.
		ElimFishCmd.ClearFishMarkedCells();
		ElimFireWorkCmd.ClearMarkedCells();
		ElimFireWorkCmd.sharedElimCount = 0;

		if (_miceHelper != null)
		{
			_miceHelper.ClearWildMouse();
		}

		ElimColorCmd.ColorBombRunningCount = 0;
	}

	private void StartRound()
	{
		ResetComboInfo();
		_roundInfo.Start();
	}

	/// <summary>
	/// Updates the level log. A round in which any bomb exploded adds one to bombRound, and the
	/// cascade count adds one to continuousElim, with the bucket capped at 9. For example,
	/// collapseTimes 0 goes to bucket 0 and 12 goes to bucket 9.
	/// </summary>
	private void EndRound()
	{
		// The ship's round hook runs only for rounds that began with a player swap or tap.
		if (_roundInfo.isSwapDoneThisRound)
		{
			ElementFairy ship = LevelController.Current.currGridView.GetShip();
			if (ship != null)
			{
				ship.OnRoundEnded();
			}
		}

		// Update log
		if (_roundInfo.isAnyBombExploded)
		{
			LevelController.Current.levelLog.bombRound++;
		}
		if (_roundInfo.collapseTimes >= 0)
		{
			int index = Mathf.Min(9, _roundInfo.collapseTimes);
			LevelController.Current.levelLog.continuousElim[index]++;
		}

		_roundInfo.End();
		_matchCount = 0;
	}

	/// <summary>
	/// Adds a priority-1000 finder for a configured forced element type and/or obstacle type. Mode
	/// finders use 900, so after sorting these forced finders come first.
	/// </summary>
	private void CheckAndInitForcedTargetFinders()
	{
		if (_level.fishTargetModel == null)
		{
			return;
		}

		if (_level.fishTargetModel.forcedElement != ElementType.None)
		{
			CertainItemsFinder elementFinder = new CertainItemsFinder(_level.fishTargetModel.forcedElement, ObstacleType.None, AdditionType.None, CollectionType.None);
			elementFinder.Priority = 1000;
			_sharedFishFinders.Add(elementFinder);
		}
		if (_level.fishTargetModel.forcedObstacle != ObstacleType.None)
		{
			CertainItemsFinder elementFinder = new CertainItemsFinder(ElementType.None, _level.fishTargetModel.forcedObstacle, AdditionType.None, CollectionType.None);
			elementFinder.Priority = 1000;
			_sharedFishFinders.Add(elementFinder);
		}
	}

	/// <summary>
	/// Adds at most one obstacle finder, one addition finder and one element collection finder to
	/// both the fish and firework lists, however many targets of each kind exist. Element targets
	/// listed in nonCollectableElements add no element finder.
	/// </summary>
	private void InitFindersForCollectTargetMode()
	{
		bool priorityBasedOnRemainNum = false;
		if (_level.fishTargetModel != null)
		{
			priorityBasedOnRemainNum = _level.fishTargetModel.priorityBasedOnRemainNum;
		}

		bool isObstacleExist = false;
		bool isAdditionExist = false;
		bool isCollectElementExist = false;
		for (int i = 0; i < _level.targets.Count; i++)
		{
			TargetModel target = _level.targets[i];
			ItemType type = target.type;
			if (type == ItemType.Obstacle && !isObstacleExist)
			{
				isObstacleExist = true;
				_sharedFishFinders.Add(new CollectObstacleFinder(_level, priorityBasedOnRemainNum));
				_sharedFireWorkFinders.Add(new CollectObstacleFinder(_level, priorityBasedOnRemainNum));
			}
			else if (type == ItemType.Addition && !isAdditionExist)
			{
				isAdditionExist = true;
				_sharedFishFinders.Add(new CollectAdditionFinder(_level, priorityBasedOnRemainNum));
				_sharedFireWorkFinders.Add(new CollectAdditionFinder(_level, priorityBasedOnRemainNum));
			}
			else if (type == ItemType.Element)
			{
				ElementType subType = (ElementType)target.subType;
				if (!isCollectElementExist && !CollectElementFinder.nonCollectableElements.Contains(subType))
				{
					isCollectElementExist = true;
					_sharedFishFinders.Add(new CollectElementFinder(_level, priorityBasedOnRemainNum));
					_sharedFireWorkFinders.Add(new CollectElementFinder(_level, priorityBasedOnRemainNum));

				}

				// Popcorn special
				if (subType == ElementType.Jelly && target.color == ElementColor.Purple)
				{
					// A purple jelly target adds a popcorn bucket finder to the firework list
					// only, and only when the board currently holds at least one popcorn bucket.
					// GetActiveCells returns null when there is none.
					CellModel[] bucketCells = GetActiveCells(_grid, ElementType.PopcornBucket);
					if (bucketCells != null)
					{
						_sharedFireWorkFinders.Add(new PopcornBucketFinder());
					}
				}
			}
		}
	}

	/// <summary>
	/// A single finder covering every obstacle type except None, plus music notes, goes into both
	/// lists at priority 900. A finder for exiting music notes is added alongside it.
	/// </summary>
	private void InitFindersForExitMusicNoteMode()
	{
		HashSet<ObstacleType> obstacleTypes = new HashSet<ObstacleType>();
		ObstacleType[] allObstacleTypes = (ObstacleType[])Enum.GetValues(typeof(ObstacleType));
		for (int i = 0; i < allObstacleTypes.Length; i++)
		{
			if (allObstacleTypes[i] != ObstacleType.None)
			{
				obstacleTypes.Add(allObstacleTypes[i]);
			}
		}

		HashSet<ElementType> elementTypes = new HashSet<ElementType>();
		elementTypes.Add(ElementType.MusicNote);

		CertainItemsFinder removeObstacleFinder = new CertainItemsFinder(obstacleTypes, elementTypes, null, null);
		removeObstacleFinder.Priority = 900;
		_sharedFishFinders.Add(removeObstacleFinder);
		_sharedFishFinders.Add(new ExitMusicNoteFinder());

		_sharedFireWorkFinders.Add(removeObstacleFinder);
		_sharedFireWorkFinders.Add(new ExitMusicNoteFinder());
	}


	/// <summary>
	/// Mode flags combine: each flag present on the level adds its own finders, so a level with
	/// several flags gets all of them.
	/// </summary>
	private void InitTargetFindersByMode()
	{
		LevelModeInfo levelMode = LevelController.Current.mode;

		// collect items mode
		if (levelMode.HasType(LevelModeType.CollectItems))
		{
			InitFindersForCollectTargetMode();
		}

		if (levelMode.HasType(LevelModeType.SprawlJam))
		{
			_sharedFishFinders.Add(new SprawlJamFinder());
		}

		if (levelMode.HasType(LevelModeType.FindEnvelope))
		{
			_sharedFireWorkFinders.Add(new EnvelopeFinder());
		}

		if (levelMode.HasType(LevelModeType.FindAntique))
		{
			_sharedFireWorkFinders.Add(new BearFinder());
		}

		if (levelMode.HasType(LevelModeType.FindMice))
		{
			CertainItemsFinder miceBoxFinder = new CertainItemsFinder(ElementType.MiceBox, ObstacleType.None, AdditionType.None, CollectionType.Mice);

			miceBoxFinder.Priority = 900;
			_sharedFireWorkFinders.Add(miceBoxFinder);
		}

		if (levelMode.HasType(LevelModeType.ExitMusicNote))
		{
			InitFindersForExitMusicNoteMode();
		}

		if (levelMode.HasType(LevelModeType.ReachLollipop))
		{
			CertainItemsFinder lollipopFinder = new CertainItemsFinder(ElementType.None, ObstacleType.None, AdditionType.Cloud, CollectionType.None);
			lollipopFinder.Priority = 900;
			_sharedFishFinders.Add(lollipopFinder);
		}
	}


	private void InitDefaultTargetFinders()
	{
		_sharedFishFinders.Add(new DefaultTargetFinder());
	}

	/// <summary>
	/// Rebuilds both finder lists from scratch, so a repeat call discards the earlier finders. The
	/// fish list always gets the default finder. Both lists are then sorted by descending Priority,
	/// for example 1000 before 900 before the default.
	/// </summary>
	public void InitAllTargetFinders()
	{
		_sharedFishFinders = new List<TargetFinder>();
		_sharedFireWorkFinders = new List<TargetFinder>();
		InitDefaultTargetFinders();
		InitTargetFindersByMode();
		CheckAndInitForcedTargetFinders();

		_sharedFishFinders.Sort(
			delegate(TargetFinder x, TargetFinder y)
			{
				return y.Priority.CompareTo(x.Priority);
			}
		);

		_sharedFireWorkFinders.Sort(
			delegate(TargetFinder x, TargetFinder y)
			{
				return y.Priority.CompareTo(x.Priority);
			}
		);
	}

	public void CheckAndAdjustForOpening(GridModel grid)
	{
		_unmatcher.UnmatchAll(grid);
	}

	public bool CheckCollapseable(GridModel grid)
	{
		// Looks for matches inside the active range. Each call that finds any counts one more
		// cascade in collapseTimes and queues their elimination.
		List<MatchInfo> matchInfos = _matcher.GetCollapseMatchInfos(grid, grid.activeRange);
		if (matchInfos != null)
		{
			_roundInfo.collapseTimes++;
			EliminateMatches(matchInfos);
			return true;
		}
		return false;
	}

	public bool CheckSwappable()
	{
		// True when at least one swap in the active range produces an effect.
		SwapablePair swapable = GetRandomSwapablePairs(_grid, _grid.activeRange);
		return swapable != null;
	}

	public List<CellModel> Shuffle()
	{
		List<CellModel> resultCells;
		// When the matcher's shuffle succeeds, the position weights are regenerated for the new
		// layout; on failure an empty list is returned. The shuffle is tracked either way.
		if (_matcher.Shuffle(_grid, out resultCells))
		{
			_grid.InitPosWeights();  //产生一组新的pos
		}
		else
		{
			resultCells = new List<CellModel>();
		}

		GamePlayTracker.Instance.TrackShuffle();
		
		return resultCells;
	}

	#region For swapable

	// Returns all swapable pairs.
	public List<SwapablePair> GetAllSwapablePairs(GridRange range)
	{
		// Returns null when the range is not inside the active range, or when it has neither two
		// rows nor two columns to hold an adjacent pair.
		if (!grid.activeRange.Contains(range) || (range.rowSpan < 2 && range.colSpan < 2))
		{
			return null;
		}

		SwapablePair pair;
		// Testing only the up and right neighbours of each swapable cell covers every adjacent
		// pair exactly once.
		Vector2[] dirs = new Vector2[] { Vector2.up, Vector2.right };

		List<SwapablePair> results = new List<SwapablePair>();

		int startRow = range.minRow;
		int startCol = range.minCol;
		int endRow = range.maxRow + 1;
		int endCol = range.maxCol + 1;

		for (int r = startRow; r < endRow; r++)
		{
			for (int c = startCol; c < endCol; c++)
			{
				CellModel activeCell = grid.GetCellAt(r, c);
				if (activeCell == null || !activeCell.swapable)
				{
					continue;
				}

				for (int i = 0; i < dirs.Length; i++)
				{
					Vector2 dir = dirs[i];
					GridPosition targetPos = new GridPosition(r + (int)dir.y, c + (int)dir.x);
					if (!range.Contains(targetPos))
					{
						continue;
					}

					pair = TrySwapping(activeCell, _grid.GetCellAt(targetPos.row, targetPos.col));
					if (pair != null)
					{
						results.Add(pair);
					}
				}
			}//end loop cols
		}// end loop rows

		// The pairs are returned sorted by weight, highest first; null is returned when there are
		// none, never an empty list.
		if (results.Count > 0)
		{
			results.Sort(delegate(SwapablePair p1, SwapablePair p2)
			{
				return p2.weight - p1.weight;
			});

			return results;
		}

		return null;
	}

	// Returns one swapable pair.
	public SwapablePair GetRandomSwapablePairs(GridModel grid, GridRange range)
	{
		// Applies the same range checks as GetAllSwapablePairs. The result is the first effective
		// pair found, not the best one.
		if (!grid.activeRange.Contains(range) || (range.rowSpan < 2 && range.colSpan < 2))
		{
			return null;
		}

		System.Random rnd = new System.Random();
		int rowSpan = range.rowSpan;
		int colSpan = range.colSpan;
		// The random start row and column rotate the scan, so repeated calls tend to hint at
		// different pairs.
		int initRow = rnd.Next() % rowSpan + range.minRow;
		int initCol = rnd.Next() % colSpan + range.minCol;

		// basic directions
		Vector2[] dirs = new Vector2[]
		{
			Vector2.up,
			Vector2.right
		};

		// iterates on every cells of specified range
		for(int r = 0; r < rowSpan; r++)
		{
			// The modulo wraps the row, so the scan starts at a random row and still visits every
			// row once. For example, with minRow 0, rowSpan 9 and initRow 7, the rows run 7, 8, 0,
			// 1, ..., 6.
			int row = range.minRow + (initRow + r) % rowSpan;
			for (int c = 0; c < colSpan; c++)
			{
				int col = range.minCol + (initCol + c) % colSpan;
				CellModel activeCell = grid.GetCellAt(row, col);
				if (activeCell == null || !activeCell.swapable)
				{
					continue;
				}

				for (int i = 0; i < dirs.Length; i++)
				{
					Vector2 dir = dirs[i];
					GridPosition targetPos = new GridPosition(row + (int)dir.y, col + (int)dir.x);
					if (!range.Contains(targetPos))
					{
						continue;
					}

					SwapablePair pair = TrySwapping(activeCell, _grid.GetCellAt(targetPos.row, targetPos.col));
					if (pair != null)
					{
						return pair;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Swaps the two cells temporarily, asks the matcher for a match at each, and swaps them back,
	/// so the grid is unchanged on return. Returns null when a border blocks the swap or the pair
	/// has no swap type. Plain swaps produce a pair only if a match forms. Bomb-with-normal and
	/// color swaps always produce a pair, and other special combinations skip the match test.
	/// </summary>
	public SwapablePair TrySwapping(CellModel activeCell, CellModel passiveCell)
	{
		// Check cannot swap condition, that is blocked by border
		if (grid.IsBorderBlock(activeCell, passiveCell))
		{
			return null;
		}

		SwapType swapType = SwapablePair.GetSwapType(activeCell, passiveCell);
		if (swapType == SwapType.None)
		{
			return null;
		}

		SwapablePair pair = null;
		if (swapType == SwapType.Normal)
		{
			// The second SwapCell below undoes this one. Both calls swap obstacles and elements,
			// so the position weights are restored as well.
			SwapCell(activeCell, passiveCell, true, true);
			MatchInfo matchInfoP = _matcher.GetMatchAt(grid, passiveCell, passiveCell.pos);
			MatchInfo matchInfoA = _matcher.GetMatchAt(grid, activeCell, activeCell.pos);
			if (matchInfoP != null || matchInfoA != null)
			{
				// When only the active cell's position matched, the cells are recorded in reverse
				// order, so the pair's first match info is the non-null one.
				if (matchInfoP == null)
				{
					pair = new SwapablePair(SwapType.Normal, passiveCell, activeCell, matchInfoA, null);
				}
				else
				{
					pair = new SwapablePair(SwapType.Normal, activeCell, passiveCell, matchInfoP, matchInfoA);
				}
			}
			SwapCell(activeCell, passiveCell, true, true);
		}
		else if (swapType == SwapType.Striped_Normal
				|| swapType == SwapType.Square_Normal
				|| swapType == SwapType.Cross_Normal
				|| swapType == SwapType.Color)
		{
			SwapCell(activeCell, passiveCell, true, true);
			MatchInfo matchInfoP = _matcher.GetMatchAt(grid, passiveCell, passiveCell.pos);
			MatchInfo matchInfoA = _matcher.GetMatchAt(grid, activeCell, activeCell.pos);
			if (matchInfoP != null || matchInfoA != null)
			{
				if (matchInfoP == null)
				{
					pair = new SwapablePair(swapType, passiveCell, activeCell, null, null);
					pair.activeMatchInfo = matchInfoA;
					pair.passiveMatchInfo = null;
				}
				else
				{
					pair = new SwapablePair(swapType, activeCell, passiveCell, null, null);
					pair.activeMatchInfo = matchInfoP;
					pair.passiveMatchInfo = matchInfoA;
				}
			}
			else
			{
				pair = new SwapablePair(swapType, activeCell, passiveCell, null, null);
			}

			SwapCell(activeCell, passiveCell, true, true);
		}
		else
		{
			pair = new SwapablePair(swapType, activeCell, passiveCell, null, null);
		}

		return pair;
	}
	#endregion for swapable


	public void DoSwapping(SwapablePair pair)
	{
		// Order matters here. The round is marked as swap-driven and the log is updated first,
		// isStable false then starts a round, and only after the real swap does EliminateSwap
		// queue the eliminations.
		_roundInfo.isSwapDoneThisRound = true;
		if (CheckIfSwapFailedOperation(pair))
		{
			LevelController.Current.levelLog.failedOperation++;
		}

		isStable = false;
		SwapCell(pair.activeCell, pair.passiveCell, true, true);
		EliminateSwap(pair);
	}

	/// <summary>
	/// Counts a swap as a failed operation unless a bomb took part, a match created a bomb complex,
	/// or a matched element is a level target (a positive index from GetTargetIndexByItem). The
	/// cells are read after the swap, so each cell holds the element that moved into it.
	/// </summary>
	bool CheckIfSwapFailedOperation(SwapablePair pair)
	{
		if (pair.activeCell.HasElement() && pair.activeCell.element.isBomb)
		{
			return false;
		}
		if (pair.passiveCell.HasElement() && pair.passiveCell.element.isBomb)
		{
			return false;
		}
		if (pair.activeMatchInfo != null)
		{
			if (pair.activeMatchInfo.complex != null && pair.activeMatchInfo.complex.isBomb)
			{
				return false;
			}
			ElementModel emActive = pair.activeCell.element;
			if (emActive != null)
			{
				if (LevelController.Current.level.GetTargetIndexByItem(ItemType.Element, (int)emActive.type, emActive.color) > 0)
				{
					return false;
				}
			}
		}
		if (pair.passiveMatchInfo != null)
		{
			if (pair.passiveMatchInfo.complex != null && pair.passiveMatchInfo.complex.isBomb)
			{
				return false;
			}
			ElementModel emPassive = pair.passiveCell.element;
			if (emPassive != null)
			{
				if (LevelController.Current.level.GetTargetIndexByItem(ItemType.Element, (int)emPassive.type, emPassive.color) > 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Exchanges obstacles and/or elements between two cells and updates each moved item's stored
	/// position; a null cell makes the call do nothing. When both cells had elements, their min
	/// position weights are exchanged. When one cell was empty, the moved element recomputes its
	/// weight from its new cell. Calling it twice with the same flags restores both cells.
	/// </summary>
	public void SwapCell(CellModel cell1, CellModel cell2, bool obstacle, bool element)
	{
		if (cell1 == null || cell2 == null)
		{
			return;
		}

		if (obstacle)
		{
			ObstacleModel ob1 = cell1.obstacle;
			ObstacleModel ob2 = cell2.obstacle;
			cell1.obstacle = ob2;
			cell2.obstacle = ob1;
			if (cell1.obstacle != null) { cell1.obstacle.SetPosition(cell1.row, cell1.col); }
			if (cell2.obstacle != null) { cell2.obstacle.SetPosition(cell2.row, cell2.col); }
		}

		if (element)
		{
			ElementModel em1 = cell1.element;
			ElementModel em2 = cell2.element;
			cell1.ReplaceElement(em2);
			cell2.ReplaceElement(em1);
			if (cell1.element != null) { cell1.element.SetPosition(cell1.row, cell1.col); }
			if (cell2.element != null) { cell2.element.SetPosition(cell2.row, cell2.col); }

			if (em1 != null && em2 != null)
			{
				//产生交换后每个元素对应交换后的新posweight
				em1.SwapMinPosWeights(em2);
			}
			else
			{

				if (cell1.element != null)
				{
					//产生交换后每个element对应交换后的新posweight
					cell1.element.UpdateMinPosWeight(cell1);
				}
				
				if(cell2.element != null)
				{
					//产生交换后每个element对应交换后的新posweight
					cell2.element.UpdateMinPosWeight(cell2);
				}
				

			}
		}
	}

	/// <summary>
	/// Copies rather than exchanges: cell1 takes cell2's obstacle and/or element while cell2 keeps
	/// its own references, so both cells then point at the same objects.
	/// </summary>
	public void ReplaceCell(CellModel cell1, CellModel cell2, bool obstacle, bool element)
	{
		if (cell1 == null || cell2 == null)
		{
			return;
		}

		if (obstacle)
		{
			cell1.obstacle = cell2.obstacle;
			if (cell1.obstacle != null) { cell1.obstacle.SetPosition(cell1.row, cell1.col); }
		}

		if (element)
		{
			cell1.ReplaceElement(cell2.element);
			if (cell1.element != null) { cell1.element.SetPosition(cell1.row, cell1.col); }
		}
	}

	public void ReplaceCellElement(CellModel cell, ElementModel element)
	{
		cell.ReplaceElement(element);
		element.SetPosition(cell.row, cell.col);
	}


	/// <summary>
	/// Collects every jelly in the current grid's active range and turns one, chosen uniformly at
	/// random, into the level's gift element. The old view is replaced with a new one that plays
	/// its bomb animation. Does nothing when there is no jelly.
	/// </summary>
	public void GiftComplex()
	{
		GridModel grid = LevelController.Current.level.currentGrid;
		List<CellModel> jellyCells = new List<CellModel>();
		GridRange range = grid.activeRange;
		int beginRow = range.minRow;
		int beginCol = range.minCol;
		int endRow = range.maxRow;
		int endCol = range.maxCol;
		for (int row = endRow; row >= beginRow; row--)
		{
			for (int col = beginCol; col <= endCol; col++)
			{
				CellModel cell = grid.GetActiveCellAt(row, col);
				if (cell == null || cell.element == null || cell.element.type != ElementType.Jelly)
				{
					continue;
				}
				jellyCells.Add(cell);
			}
		}
		if (jellyCells.Count == 0) { return; }
		int selectedIndex = UnityEngine.Random.Range(0, jellyCells.Count);
		CellModel selectedCell = jellyCells[selectedIndex];

		ElementModel newElement = _level.GenerateGiftElement();
		ReplaceElement(selectedCell.element, newElement, true, true);
		Element elementView = currGridView.GetElement(newElement);
		elementView.ShowBombAnim();
	}



    public CellModel hasJamInCells(params CellModel[] cellmodels)
    {
        // Returns the first non-null cell, in argument order, that carries jam, or null if none
        // does. The swap elimination helpers use it as the jam source, so jam spreads from a
        // swapped cell onto the cells it clears.
        return hasJamInCellArrays(cellmodels);
    }

    /// <summary>
    /// Applies the same search as the array overload, over a list; a null list gives null.
    /// </summary>
    public CellModel hasJamInCellArrays(List<CellModel> cellmodels)
    {
        CellModel jamCell = null;
        if (cellmodels != null)
        {
            for (int i = 0; i < cellmodels.Count; i++)
            {
                if (cellmodels[i] != null && cellmodels[i].hasJam)
                {
                    jamCell = cellmodels[i];
                    break;
                }
            }
        }
        return jamCell;
    }

    public CellModel hasJamInCellArrays(CellModel[] cellmodels)
    {
        CellModel jamCell = null;
        if (cellmodels != null)
        {
            for (int i = 0; i < cellmodels.Length; i++)
            {
                if (cellmodels[i] != null && cellmodels[i].hasJam)
                {
                    jamCell = cellmodels[i];
                    break;
                }
            }
        }
        return jamCell;
    }

	/// <summary>
	/// Refuses cells that cannot take honey. Adding honey raises the honey target's requirement,
	/// and if a different addition was displaced, that addition's requirement is lowered again. The
	/// add-addition command is queued with no delay.
	/// </summary>
	public bool SplashHoney(CellModel cell)
	{
		if (!cell.CanHoney)
		{
			return false;
		}

		AdditionModel originAddtion = cell.AddAddition(AdditionType.Honey, 1);
		_level.TryAddReqItemToTargets(ItemType.Addition, (int)AdditionType.Honey, ElementColor.None);

		if (originAddtion != null && originAddtion != cell.addition)
		{
			_level.TryReduceReqItemToTargets(ItemType.Addition, (int)originAddtion.type, ElementColor.None);
		}

		_commander.AddCommand(new AddAdditionCmd(cell.addition, 1, originAddtion), 0);
		return true;
	}

	/// <summary>
	/// A cell that already has jam returns false and is not counted again. Otherwise the cell is
	/// marked at once, the jam target is credited, and the visual spread is queued with the given
	/// delay.
	/// </summary>
	public bool SprawlJam(CellModel cell, float delay)
	{
		if (cell.hasJam)
		{
			return false;
		}
		cell.hasJam = true;
		LevelController.Current.level.TryAddElimItemToTargets(ItemType.Jam, 0, ElementColor.None);
		_commander.AddCommand(new SprawlJamCmd(cell, delay));
		return true;
	}

	/// <summary>
	/// Picks a target of the fly mob's color, jelly before bomb. It takes the first cell of that
	/// list and removes it, and removes the list when it empties, so no two mobs share a target.
	/// The shuffle in FlyMobsAction makes that first cell random. form is the mob's current cell,
	/// or null for a mob coming from off the board.
	/// </summary>
	private bool TryFlyMobAction(ElementModel flyMob, Dictionary<ElementColor, Dictionary<ElementType, List<CellModel>>> targets, CellModel form)
	{
		CellModel to = null;
		if (flyMob != null && targets != null && targets.ContainsKey(flyMob.color))
		{
			Dictionary<ElementType, List<CellModel>> dict = targets[flyMob.color];

			// priority order
			ElementType[] attackPriority = new ElementType[] { ElementType.Jelly, ElementType.Bomb };

			for (int i = 0; i < attackPriority.Length; i++)
			{
				ElementType type = attackPriority[i];
				if (dict.ContainsKey(type))
				{
					to = dict[type][0];
					dict[type].RemoveAt(0);
					if (dict[type].Count == 0)
					{
						dict.Remove(type);
					}
					break;
				}
			}
		}

		if (to != null)
		{
			FlyMobActionCmd cmd = new FlyMobActionCmd(flyMob, form, to);
			_commander.AddCommand(cmd);
			return true;
		}

		return false;
	}

	private void MoveElement(Element elementView, MoveElementInfo info)
	{
		// Queues the move. For generated elements the command is also recorded under its generator
		// cell, so CreateNewElementView can place the next new element behind it.
		MoveElementCmd cmd = new MoveElementCmd(info.element, info.direction, info.targetCell, info.generatorCell);
		_commander.AddCommand(cmd);
		//HACK: keep all newly added elements in a dictionary
		CellModel genCell = info.generatorCell;
		if (genCell != null)
		{
			List<MoveElementCmd> list = null;
			if (_newElems.ContainsKey(genCell))
			{
				list = _newElems[genCell];
			}
			else
			{
				list = new List<MoveElementCmd>();
				_newElems.Add(genCell, list);
			}
			list.Add(cmd);
		}
	}

	private void ReverseMove(CellModel fromCellModel, CellModel toCellModel, float delay)
	{
		ReverseMoveCmd reverseCmd = new ReverseMoveCmd(fromCellModel, toCellModel);
		_commander.AddCommand(reverseCmd, delay);
	}

	/// <summary>
	/// Empties the exit cell at once, delays refills of the element's cells by 0.334 s and credits
	/// targets. It then adds the music note score if the element was a note, notifies bound
	/// listeners, and queues the exit animation with the collected amount.
	/// </summary>
	private void ExitElement(ElementModel element)
	{
		CellModel fromCell = _grid.GetCellAt(element.row, element.col);
		fromCell.element = null;

		const float recvDelayTime = 0.334f;
		SetCellRecvDelayTime(element.range, recvDelayTime);
		// check target //
		int clearElementAmount = _level.TryAddElimItemToTargets(ItemType.Element, (int)element.type, element.color);

		int reward = 0;

		switch(element.type)
		{
			case ElementType.MusicNote:
				reward = CommonConfig.Note;
				break;
		}
		AddScore(reward);
		ModelBinder.OnPropChanged(ModelPropKey.OnExitElement.ToString(), element);

		ExitElementCmd cmd = new ExitElementCmd(element, clearElementAmount);
		_commander.AddCommand(cmd);

	}

	private void MoveBubbles(List<CellModel> bubbleCells)
	{
	}

	/// <summary>
	/// Climbers with no cell behind them leave the board, and the others move along chains built
	/// without side moves. GetBubbleTargetChains removes the cells that got a source from the list
	/// passed in.
	/// </summary>
	private void MoveClimbers(List<CellModel> bubbleCells)
	{
		List<CellModel> topClimbers = new List<CellModel>();
		List<List<CellModel>> chains = GetBubbleTargetChains(bubbleCells, false, ref topClimbers);
		for (int i = 0; i < topClimbers.Count; i++)
		{
			_commander.AddCommand(new ExitClimberCmd(topClimbers[i]));
		}
		for (int i = 0; i < chains.Count; i++)
		{
			_commander.AddCommand(new MoveClimberCmd(chains[i]));
		}
	}

	bool ChangeAlternater()
	{
		// Queues a single state switch covering every alternater in the active range; returns
		// false when there is none.
		CellModel[] cells = GetActiveCells(_grid, ElementType.Alternater);
		if (cells == null)
		{
			return false;
		}

		_commander.AddCommand(new SwitchAlternaterStateCmd(cells));
		return true;
	}

	bool LittleMushroomGrowUp()
	{
		// Lowers each little mushroom's subType by one and refreshes its view immediately rather
		// than through a command; returns true when any mushroom exists.
		List<ElementModel> allLittleMushroom = _grid.GetAllLittleMushroomModels();
		for (int i = 0; i < allLittleMushroom.Count; i++)
		{
			allLittleMushroom[i].subType -= 1;
			currGridView.GetElement(allLittleMushroom[i]).UpdateView();
		}

		return allLittleMushroom.Count > 0;
	}

	public void SprayOutBubbles(int amount)
	{
		// Sprays into at most amount cells, one per nozzle, each into the cell the nozzle faces.
		// Nozzles whose facing cell is missing or cannot take a bubble are skipped, so fewer than
		// amount cells may be sprayed.
		if (_grid.outBubbleNozzles == null || _grid.outBubbleNozzles.Count == 0)
		{
			return;
		}

		// A copy is shuffled, so the grid's own nozzle order is kept.
		OutBubbleNozzleModel[] nozzles = new OutBubbleNozzleModel[grid.outBubbleNozzles.Count];
		grid.outBubbleNozzles.CopyTo(nozzles);

		amount = Mathf.Min(amount, nozzles.Length);

		// The order is randomised only when fewer than all nozzles will fire. For example, 3
		// nozzles with amount 5 makes amount 3, and no shuffle happens.
		if (amount < nozzles.Length)
		{
			DataUtil.ShuffleArray<OutBubbleNozzleModel>(nozzles, 0, 0xFFFFFF);
		}

		int count = 0;
		for (int i = 0; i < nozzles.Length; i++)
		{
			OutBubbleNozzleModel nozzle = nozzles[i];
			int row = nozzle.position.row + (int)nozzle.direction.y;
			int col = nozzle.position.col + (int)nozzle.direction.x;
			CellModel targetCell = grid.GetActiveCellAt(row, col);
			if (targetCell != null && targetCell.CanBubbled)
			{
				_commander.AddCommand(new AddBubbleCmd(targetCell, nozzle));
				count++;
				if (count >= amount)
				{
					break;
				}
			}
		}
	}

	bool TriggerJamJars()
	{
		// For each jam jar ready to trigger, plays its animation, picks targets and spreads jam to
		// each target after its flight time. The cooldown is reset for every ready jar, even one
		// without a view, which then spreads nothing.
		bool hasNewTrigger = false;
		List<CellModel> jamJars = GetWaitingTriggerCells(ElementType.JamJar);
		Grid currGridView = LevelController.Current.currGridView;
		for (int i = 0; i < jamJars.Count; i++)
		{
			ElementModel element = jamJars[i].element;
			Element view = currGridView.GetElement(element);
			if (view != null)
			{
				// play trigger anim
				view.ShowTriggerAnim();
				SoundManager.Instance.JamJarEruption();
				List<CellModel> targets = GetJamJarTargets(jamJars[i]);
				float delay = 0f;
				for (int j = 0; j < targets.Count; j++)
				{
					CellModel target = targets[j];
					// play fly anim
					delay = EffectController.Current.PlayTriggerFlyAnim(element, target.pos);

					SprawlJam(target, delay);
					hasNewTrigger = true;
				}
			}

			element.ResetTriggerCD();
		}
		return hasNewTrigger;
	}

	bool TriggerPopcorns()
	{
		// All ready buckets go into a single command.
		List<CellModel> buckets = GetWaitingTriggerCells(ElementType.PopcornBucket);
		if (buckets.Count > 0)
		{
			_commander.AddCommand(new TriggerPopcornBucketCmd(buckets));
			return true;
		}
		return false;
	}

	public void ChangePopcorn(ElementModel elementToReplace, float delay)
	{
		// Swaps in a new popcorn through a jamming-time transition tagged as coming from a popcorn
		// bucket.
		JammingTimeCmd jammingCmd = new JammingTimeCmd(elementToReplace, ElementModel.CreatePopcorn(), delay, false, JammingTimeCmd.Source.PopcornBucket);
		_commander.AddCommand(jammingCmd);
	}

	public CellModel[] GetReplaceablePopcornTarget(GridPosition triggerPos, int amount)
	{
		// Walks spawn-eligible cells in random order and keeps those whose element
		// CanReplaceElement has not already claimed this round, stopping once amount cells are
		// found.
		CellModel[] cells = GetActiveCells(_grid, CellModel.VerifySpawnPopcorn, true);
		List<CellModel> chosenCells = new List<CellModel>();
		int count = 0;
		if (cells != null)
		{
			for (int i = 0; i < cells.Length; i++)
			{
				CellModel cell = cells[i];
				if (CanReplaceElement(cell.element))
				{
					count++;
					chosenCells.Add(cell);
				}
				if (count >= amount)
				{
					break;
				}
			}
		}

		return chosenCells.ToArray();
	}

	/// <summary>
	/// Claims the element, compared by reference, on its first call and refuses it afterwards until
	/// ClearRoundBasedData empties the list. This keeps two triggers from replacing the same
	/// element within a round.
	/// </summary>
	public bool CanReplaceElement(ElementModel element)
	{
		if (_replaceList == null)
		{
			_replaceList = new List<ElementModel>();
		}

		for (int i = 0; i < _replaceList.Count; i++)
		{
			if (_replaceList[i] == element)
			{
				return false;
			}
		}
		_replaceList.Add(element);

		return true;
	}

	bool TriggerBubbleNozzles()
	{
		// Each ready nozzle animates and resets its cooldown. A spray command is queued 0.2 s
		// later only when there are targets, and only then does the method report a trigger.
		bool hasNewTrigger = false;
		List<CellModel> nozzles = GetWaitingTriggerCells(ElementType.BubbleNozzle);
		Grid currGridView = LevelController.Current.currGridView;
		for (int i = 0; i < nozzles.Count; i++)
		{
			ElementModel element = nozzles[i].element;
			Element view = currGridView.GetElement(element);
			view.ShowTriggerAnim();

			CellModel[] targets = GetBubbleNozzleTargets(nozzles[i]);
			if (targets.Length > 0)
			{
				_commander.AddCommand(new SprayBubblesCmd(element, targets), 0.2f);
				hasNewTrigger = true;
			}
			element.ResetTriggerCD();
		}
		return hasNewTrigger;
	}



	/// <summary>
	/// Tops up the off-board fly mob queue to two, stopping early when the level returns
	/// ElementColor.None. Returns whether any mob was made; with hasAnim the new mobs are also
	/// shown on the platform.
	/// </summary>
	bool CreateAlternateFlyMobs(bool hasAnim)
	{
		List<ElementModel> newAlternateFlyMobs = new List<ElementModel>();
		while (_alternateFlyMobs.Count < 2)
		{
			ElementColor color = LevelController.Current.level.CreateFlyMob();
			if (color == ElementColor.None)
			{
				break;
			}
			ElementModel model = ElementModel.CreateFlyMob(color);
			newAlternateFlyMobs.Add(model);
			_alternateFlyMobs.Add(model);
		}
		if (hasAnim)
		{
			AlternateFlyMobsShow(newAlternateFlyMobs);
		}
		return newAlternateFlyMobs.Count > 0;
	}

	public void AlternateFlyMobsShow(List<ElementModel> newAlternateFlyMobs)
	{
	    for (int i = 0; i < newAlternateFlyMobs.Count; i++)
	    {
            LevelController.Current.alternateFlyMobPlatform.AddMob(newAlternateFlyMobs[i]);
        }
	}

	bool HoneyJarCreate()
	{
		// Works out how much honey is still needed: the smaller of the target's required number
		// and the grid's honey cap, minus 9 per honey jar and 1 per honey addition already on the
		// board. Cells marked as honey jar targets are grouped by element type. For example, a
		// need of 20 with two jars and one honey leaves 20 - 18 - 1 = 1.
		if (_grid.maxHoneyNum <= 0)
		{
			return false;
		}

		TargetModel target = _level.GetTargetModelByItem(ItemType.Addition, (int)AdditionType.Honey, ElementColor.None);
		if (target == null || target.isComplete)
		{
			return false;
		}

		int honeyNeed = Math.Min(target.numReq, _grid.maxHoneyNum);

		Dictionary<ElementType, List<CellModel>> gingerMap = new Dictionary<ElementType, List<CellModel>>();

		for (int i = grid.activeRange.minRow; i <= grid.activeRange.maxRow; i++)
		{
			for (int j = grid.activeRange.minCol; j <= grid.activeRange.maxCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell != null && cell.enable)
				{
					if (cell.element != null && cell.element.isHoneyJar)
					{
						honeyNeed -= 9;
					}
					else if (cell.honeyJarTarget)
					{
						List<CellModel> list = null;
						if (!gingerMap.ContainsKey(cell.element.type))
						{
							list = new List<CellModel>();
							gingerMap.Add(cell.element.type, list);
						}
						else
						{
							list = gingerMap[cell.element.type];
						}
						list.Add(cell);
					}

					if (cell.addition != null)
					{
						if (cell.addition.isHoney)
						{
							honeyNeed -= 1;
						}
					}

					if (honeyNeed <= 0)
					{
						return false;
					}
				}
			}
		}
		
		return false;
	}

	bool FlyMobsAction()
	{
		// Sends fly mobs at targets of their own color. A board mob below full hp spends alternate
		// calls recovering: one call arms recoverHp and the next regains 1 hp with an animation.
		// Full-hp mobs act, and off-board mobs enter only while free slots remain.
		Dictionary<ElementColor, Dictionary<ElementType, List<CellModel>>> targetMap =
			new Dictionary<ElementColor, Dictionary<ElementType, List<CellModel>>>();
		List<CellModel> flyMobList = new List<CellModel>();
		int flyMobNum = 0;
		for (int i = grid.activeRange.minRow; i <= grid.activeRange.maxRow; i++)
		{
			for (int j = grid.activeRange.minCol; j <= grid.activeRange.maxCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell != null && cell.enable)
				{
					if (cell.element != null && cell.element.isFlyMob)
					{
						if (cell.element.hp > 0)
						{
							// Counts down once per live mob on the board; adding
							// maxActiveFlyMobNum below leaves the number of free slots.
							flyMobNum--;
							if (cell.element.hp < cell.element.maxHp)
							{
								if (cell.element.recoverHp)
								{
									cell.element.hp += 1;
									cell.element.recoverHp = false;

									Element elementView = LevelController.Current.currGridView.GetElement(cell.element);
									elementView.ShowAnim("stun_B");
									SoundManager.Instance.MonsterRevive();
								}
								else
								{
									cell.element.recoverHp = true;
								}
							}
							else
							{
								flyMobList.Add(cell);
							}
						}
					}
					else if (cell.flyMobTarget)
					{
						Dictionary<ElementType, List<CellModel>> typeMap = null;
						List<CellModel> list = null;
						if (!targetMap.ContainsKey(cell.element.color))
						{
							typeMap = new Dictionary<ElementType, List<CellModel>>();
							targetMap.Add(cell.element.color, typeMap);
						}
						else
						{
							typeMap = targetMap[cell.element.color];
						}

						if (!typeMap.ContainsKey(cell.element.type))
						{
							list = new List<CellModel>();
							typeMap.Add(cell.element.type, list);
						}
						else
						{
							list = typeMap[cell.element.type];
						}
						list.Add(cell);
					}
				}
			}
		}

		// For example, a maximum of 3 with 2 live mobs leaves 1 free slot, so at most one
		// off-board mob enters.
		flyMobNum += _grid.maxActiveFlyMobNum;

		// With no full-hp board mob to act, the method gives up unless a slot is free and an
		// off-board mob is waiting.
		if (flyMobList.Count == 0)
		{
			if (flyMobNum <= 0 || _alternateFlyMobs.Count == 0)
			{
				return false;
			}
		}

		bool isActived = false;
		foreach (var et in targetMap)
		{
			Dictionary<ElementType, List<CellModel>> dict = et.Value;
			foreach (var dl in dict)
			{
				List<CellModel> cells = dl.Value;
				cells.RandomShuffle();
			}
		}

		// A coin flip decides whether the off-board mobs are shuffled. They are tried from the end
		// of the list, so RemoveAt(i) does not shift untried ones.
		if (UnityEngine.Random.value < 0.5f)
		{
			_alternateFlyMobs.RandomShuffle();
		}

		for (int i = _alternateFlyMobs.Count - 1; i >= 0; i--)
		{
			if (flyMobNum <= 0)
			{
				break;
			}

			if (TryFlyMobAction(_alternateFlyMobs[i], targetMap, null))
			{
				isActived = true;
				flyMobNum--;

				_alternateFlyMobs.RemoveAt(i);
			}
		}

		for (int i = 0; i < flyMobList.Count; i++)
		{
			// Board mobs act after the off-board ones, so they only get the targets left over. The
			// call sits on the left of the ||, so every mob still tries.
			isActived = TryFlyMobAction(flyMobList[i].element, targetMap, flyMobList[i]) || isActived;
		}

		return isActived;
	}

	public bool TryTriggerClockCountUp(int value)
	{
		// Marks clocks as handled this round. When any clock exists, the count-up is queued and
		// isStable false starts a round if none is running.
		_roundInfo.isClockChecked = true;
		CellModel[] cells = GetActiveCells(_grid, ElementType.Clock);
		if (cells != null)
		{
			_commander.AddCommand(new CountUpClockCmd(cells, value));
			isStable = false;
			return true;
		}
		return false;
	}

	public bool TryTriggerClockCountDown()
	{
		// when value = -1, the display value is first value
		int value = -1;
		_roundInfo.isClockChecked = true;
		// Clocks held by a chain are left out.
		CellModel[] cells = GetActiveCells(_grid, VerifyCountDownClocks);
		if (cells != null)
		{
			_commander.AddCommand(new CountDownClockCmd(cells, value));
			return true;
		}
		return false;
	}

	private bool VerifyCountDownClocks(CellModel cell)
	{
		if (cell.HasObstacle() && cell.obstacle.type == ObstacleType.Chain)
		{
			return false;
		}
		if (cell.HasElement() && cell.element.type == ElementType.Clock)
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// Existing cotton candy spreads, and creators spread only when there is no candy. Candidates
    /// are side neighbours holding a jelly or a bomb, with no obstacle, border or conveyor in the
    /// way. Exactly one candidate is converted per call.
    /// </summary>
    bool SprawlCottonCandy()
    {
        bool isCreator = false;
        CellModel[] cells = GetActiveCells(_grid, ElementType.CottonCandy);

        //没有若搜到糖果就搜糖果机
        if (cells == null)
        {
            isCreator = true;
            cells = GetActiveCells(_grid, ElementType.CottonCandyCreator);
        }
        if (cells == null) { return false; }

        List<CellModel> candidates = new List<CellModel>();
        for (int i = 0; i < cells.Length; i++)
        {
            CellModel sourceCell = cells[i];
            for (int j = 0; j < Engine.SIDE_DIRECTIONS.Length; j++)
            {
                Vector2 dir = Engine.SIDE_DIRECTIONS[j];
                GridPosition tPos = new GridPosition(sourceCell.row + (int)dir.y, sourceCell.col + (int)dir.x);
                CellModel neighborCell = LevelController.Current.level.currentGrid.GetActiveCellAt(tPos.row, tPos.col);
                if (neighborCell != null && neighborCell.available && neighborCell.element != null &&
                    neighborCell.obstacle == null && !_grid.IsBorderBlock(sourceCell, neighborCell) && !neighborCell.HasConveyor())
                {//不为空且可用且无障碍
                    if (neighborCell.element.isJelly || neighborCell.element.isBomb)//且为果冻或炸弹
                    {
                        if (!candidates.Contains(neighborCell))//候选无重复
                        {
                            candidates.Add(neighborCell);
                        }
                    }
                }
            }
        }

        if (candidates.Count == 0) { return false; }
        // The shuffle randomises the order. The sort below then moves jellies ahead of bombs (it
        // returns 1 when x is a bomb and y a jelly), so candidates[0] is a jelly whenever one
        // exists.
        candidates.ShuffleList(0, int.MaxValue);

        //候选中有炸弹的按炸弹先序
        candidates.Sort(delegate(CellModel x, CellModel y)
        {
            if (x.element.isBomb && y.element.isJelly)
            {
                return 1;
            }
            if (x.element.isJelly && y.element.isBomb)
            {
                return -1;
            }
            return 0;
        }
        );

        if (isCreator)
        {
            _commander.AddCommand(new SprawlCottonFromCreatorCmd(candidates[0]));
        }
        else
        {
            _commander.AddCommand(new SprawlCottonCmd(candidates[0]));
        }

        return true;
    }

	bool DyeRugsTakeEffect()
	{
		// A dye command goes only to rug cells whose element can be dyed and that have no
		// obstacle. The sound plays and true is returned whenever any rug exists.
		CellModel[] cells = GetActiveCells(_grid, CellModel.VerifyHasDyeRug);
		if (cells == null)
		{
			return false;
		}

		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].element != null && cells[i].element.CanDyeing() && !cells[i].HasObstacle())
			{
				_commander.AddCommand(new DyeRugTakeEffectCmd(cells[i]));
			}
		}
		SoundManager.Instance.DyeRugTakeEffect();
		return true;
	}

	bool ConveyorsRun()
	{
		// A conveyor carrying a button element on any of its cells stays still. All other active
		// conveyors move together in one delayed command.
		if (_grid.conveyorBelts == null)
		{
			return false;
		}
		
		List<ConveyorBelt> activedConveyors = new List<ConveyorBelt>();
		for (int i = 0; i < _grid.conveyorBelts.Count; i++)
		{
			ConveyorBelt conveyor = _grid.conveyorBelts[i];
			if (!conveyor.isActive)
			{
				continue;
			}

			bool isButtonExist = false;
			for (int j = 0; j < conveyor.conveyorCells.Count; j++)
			{
				if (conveyor.conveyorCells[j].HasElement() && conveyor.conveyorCells[j].element.isButton)
				{
					isButtonExist = true;
					break;
				}
			}

			if (isButtonExist)
			{
				continue;
			}

			activedConveyors.Add(conveyor);
		}

		if (activedConveyors.Count > 0)
		{
			_commander.AddCommand(new ConveyorMoveCmd(activedConveyors), ConveyorMoveCmd.CONVEYOR_MOVE_START_DELAY);
			return true;
		}

		return false;
	}

	IEnumerator WaitThenCheers()
	{
		// Yields frame by frame while any customer is still playing its satisfied animation,
		// giving up after 1000 frames.
		int waitCount = 1000;
		while (LevelController.Current.HasAnyCusotmerNotFinishSatisfiedAnim() && (waitCount--)>0)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Runs the end-of-level sequence. It gathers every bomb and fish, turns up to one jam cell per
	/// remaining move into a bomb (cross for the first five, square after that) and spends each
	/// remaining move for bonus score. All the bombs are then triggered together after the last
	/// conversion.
	/// </summary>
	public IEnumerator ShowGrandFinalBoom()
	{
		// Waits one frame before reading the board.
		yield return null;

		List<ElementModel> existBombList = new List<ElementModel>();
		List<List<CellModel>> totalList = LevelController.Current.level.currentGrid.cells;
		for (int i = 0; i < totalList.Count; i++)
		{
			List<CellModel> listItem = totalList[i];
			for (int j = 0; j < listItem.Count; j++)
			{
				CellModel cell = listItem[j];
				bool isAvailable = LevelController.Current.level.currentGrid.IsActiveCell(i, j);
				if (isAvailable && cell != null && cell.HasElement())
				{
					if (cell.element.isBomb || cell.element.isFish)
					{
						existBombList.Add(cell.element);
					}
				}
			}
		}

		// Sorts color bombs to the front; this comparator sets no order among the rest.
		existBombList.Sort(
			delegate(ElementModel x, ElementModel y)
			{
				bool isXDouble = (x.subType == (int)BombType.Color);
				bool isYDouble = (y.subType == (int)BombType.Color);
				if (isXDouble && !isYDouble)
				{
					return -1;
				}
				else if (!isXDouble && isYDouble)
				{
					return 1;
				}
				return 0;
			}
		);

		// Pass level bonus to cash reward
		LevelTopBar.Current.ShowCashReward(CommonConfig.PassLevelRewardList[0]);

		float intervalTime = 0.2f;
		float flyTime = 0.2f;
		List<CellModel> triggerList = LevelController.Current.GetAvailableJammingTimeCells();
		int restMoves = LevelController.Current.level.moves;
		//to every jam box
		int changeNum = Mathf.Min(restMoves, triggerList.Count);
		float lastElementJammingTime = 0f;
		float maxInterval = 0.7f;
		float minInterval = 0.1f;
		float intervalStep = 0.15f;
		for (int index = 0; index < changeNum; index++)
		{
			BombType bombType = index < 5 ? BombType.Cross : BombType.Square;
			CellModel toCell = triggerList[index];
			ElementModel oldElement = toCell.element;
			ElementModel jammingElement = oldElement;
			// The new bomb takes the old element's color and joins the list triggered at the end.
			ElementModel bombLogicElement = ElementModel.CreateBomb(bombType, oldElement.color);
			existBombList.Add(bombLogicElement);
			// Each conversion comes 0.7 s after the previous one, minus 0.15 s per index, never
			// less than 0.1 s. The cumulative delays are 0, 0.55, 0.95, 1.2, 1.3, 1.4 and so on.
			// Each command starts 0.3 s before its delay and animates for 0.4 s.
			float interval = index > 0 ? Mathf.Max(minInterval, maxInterval - (index * intervalStep)) : 0f;
			float realDelay = lastElementJammingTime + interval;
			_commander.AddCommand(new JammingTimeCmd(jammingElement, bombLogicElement, 2 * intervalTime, true), realDelay - 0.3f);
			lastElementJammingTime = realDelay;
		}

		//to every move
		float lastDelay = 0f;
		for (int index = 0; index < restMoves; index++)
		{
			// The move countdowns use the same spacing, each delayed by a further 0.2 s of flight
			// time.
			float interval = index > 0 ? Mathf.Max(minInterval, maxInterval - (index * intervalStep)) : 0f;
			float realDelay = lastDelay + interval;
			StartCoroutine(ReduceMoveAndAddScore(realDelay + flyTime));
			lastDelay = realDelay;
		}

		// All bombs trigger 0.6 s after the last conversion.
		float jamTimeDelay = lastElementJammingTime + 3 * intervalTime;
		_existBombs.Sort(
			delegate(ElementModel a, ElementModel b)
			{
                int rewardA = CommonConfig.GetBombReward(a.subType);
                int rewardB = CommonConfig.GetBombReward(b.subType);
				if (rewardA < rewardB)
				{
					return 1;
				}
				else if (rewardA > rewardB)
				{
					return -1;
				}
				return 0;
			}
		);
		TriggerJammingBomb(jamTimeDelay, existBombList);
	}


	public void ReplaceElementWithEffect(ElementModel rawElement, ElementModel newElement, float animTime, float delayStart)
	{
		// Queues a jamming-time transition from rawElement to newElement after delayStart.
		JammingTimeCmd jammingCmd = new JammingTimeCmd(rawElement, newElement, animTime, true);
		_commander.AddCommand(jammingCmd, delayStart);
	}

	public void TriggerJammingBomb(float startDelay, List<ElementModel> elementBombList)
	{
		// A single command sets off the bombs one after another, 0.3 s apart. isStable false
		// starts a round, so Update runs the command.
		float elimStripedIntervalTime = 0.3f;
		_commander.AddCommand(new TriggerBombCmd(elementBombList, elimStripedIntervalTime), startDelay);
		isStable = false;
	}

	/// <summary>
	/// Refills _existBombs with every bomb and fish in the active range, highest bomb reward first,
	/// for a later TriggerBomb; returns true when any exist.
	/// </summary>
	public bool FindExistBombs()
	{
		_existBombs.Clear();
		GridModel gridModel = _grid;
		GridRange gridRange = gridModel.activeRange;
		int beginRow = gridRange.minRow;
		int beginCol = gridRange.minCol;
		int endRow = gridRange.maxRow;
		int endCol = gridRange.maxCol;
		for (int row = beginRow; row <= endRow; row++)
		{
			for (int col = beginCol; col <= endCol; col++)
			{
				CellModel cell = gridModel.GetActiveCellAt(row, col);
				if (cell == null || !cell.HasElement())
				{
					continue;
				}
				if (cell.element.isBomb || cell.element.isFish)
				{
					_existBombs.Add(cell.element);
				}
			}
		}

		_existBombs.Sort(
		delegate(ElementModel a, ElementModel b)
		{
			int rewardA = CommonConfig.GetBombReward(a.subType);
			int rewardB = CommonConfig.GetBombReward(b.subType);
			if (rewardA < rewardB)
			{
				return 1;
			}
			else if (rewardA > rewardB)
			{
				return -1;
			}
			return 0;
		}
		);

		return _existBombs.Count > 0;
	}

	public void TriggerBomb()
	{
		TriggerJammingBomb(0.7f, _existBombs);
	}

	/// <summary>
	/// After the delay, adds one bonus and removes one move. Running it once per remaining move
	/// brings moves down to 0.
	/// </summary>
	IEnumerator ReduceMoveAndAddScore(float delay)
	{
		int curScore = CommonConfig.Bonus;

		yield return new WaitForSeconds(delay);
		AddScore(curScore);
		LevelController.Current.level.moves -= 1;
	}

	public bool UseProps(PropsType propType, CellModel curModel)
	{
		// Spoons get their own command and every other prop gets a generic one. The round starts
		// through isStable false and the use is logged; the method always returns true.
		if (propType == PropsType.Spoon)
		{
			_commander.AddCommand(new UseSpoonCmd(curModel));
		}
		else
		{
			_commander.AddCommand(new UsePropsCmd(curModel, propType));

		}

		isStable = false;
		LevelController.Current.levelLog.AddPropUsed(propType, 1);
		LevelController.Current.HideSelectAnim();
		return true;
	}


	public void TriggerProp(CellModel cell, PropsType curProp, Action onComplete, float delay)
	{
		// Only the color bomb and cross props queue eliminations here; spoon and other types do
		// nothing.
		switch (curProp)
		{
			case PropsType.Spoon:
				break;
			case PropsType.ColorBomb:
				TriggerColorProp(cell, onComplete, delay);
				break;
			case PropsType.Cross:
				TriggerCrossProp(cell, onComplete, delay);
				break;
			default:
				break;
		}
	}
		
	private void TriggerColorProp(CellModel cell,Action Done, float delay)
	{
		_commander.AddCommand(new ElimColorCmd(cell.row, cell.col,ElementColor.None, true), delay);
	}

	private void TriggerCrossProp(CellModel cell, Action Done, float delay)
	{
		_commander.AddCommand(new ElimStripedCmd(cell.row, cell.col, BombType.Cross, ElementColor.None), delay);
	}

	public void TriggerBarExplode(CellModel cell,BombType type, CellModel jamSource = null)
	{
		// Queues a colorless striped elimination of the given bomb type, centred on the cell.
		_commander.AddCommand(new ElimStripedCmd(cell.row, cell.col, type, ElementColor.None, jamSource));
	}

	public void TriggerSquareExplode(CellModel cell, int power=1, CellModel jamSource = null)
	{
		// Queues a colorless square elimination of the cell's current element at the given power.
		_commander.AddCommand(new ElimSquareNoColorCmd(cell.element, power));
	}
	public void TriggerSquareExplodeMagicMirror(MatchInfo info)
	{
		_commander.AddCommand(new ElimSquareMagicMirrorCmd(info));
	}
	public void TriggerCrossExplodeMagicMirror(MatchInfo info)
	{
		// Uses the match's fixed complex cell as the centre.
		_commander.AddCommand(new ElimSquareStripedCmd(info.complexFixedCell.row, info.complexFixedCell.col));
	}


	public void DoUseSpoon(CellModel cell)
	{
	}

	/// <summary>
	/// Does nothing outside a running round. Each frame it advances commands, exits elements,
	/// starts refills and lands finished drops. Only when the command queue is empty does it check
	/// stability, stage by stage: cascading matches and delayed bomb commands, stable-state
	/// triggers, the combo and camera move, then round-end tasks. It returns as soon as a stage
	/// queues work, and when nothing is left it marks the board stable, which ends the round.
	/// </summary>
	void Update()
	{
		if (!this.isRoundRunning)
		{
			return;
		}

		// First update all commands
		_commander.Update(Time.deltaTime);

		// ------------------------ Now check different stuffs ------------------
		// Deal with exits
		HandleThingsForExits();

		// News
		NewMoveElements();

		// Assemble dropped elements
		HandleMoveDoneElements();

		UpdateBeforeTemporaryStable();

		if (!_commander.isEmpty)
		{
			return;
		}
		_elimChecker.Refresh();

		// --------------------- Time to check if temporarily stable ------------
		// Check if any matches
		bool collapsable = CheckCollapseable(_grid);
		// StartSecondBombCmds runs even when a match was found, because it sits on the left of the
		// ||.
		collapsable = _commander.StartSecondBombCmds() || collapsable;

		if (collapsable)
		{
			// A cascade also updates the element move speed using the cascade count so far.
			LevelController.Current.UpdateElementMoveSpeedInfo(_roundInfo.collapseTimes);
			return;
		}

		// Stable-state triggers and round-end tasks are skipped once the level is complete.
		bool levelNotComplete = !_level.isComplete;
		if (levelNotComplete && CheckStableStateBasedTasks())
		{
			return;
		}
		// Now we are really stable

		if (LevelController.Current.PlayStep == LevelPlayStep.Playing)
		{
			float combShowDelay = ShowCombo();
			if(TriggerCameraTrack(combShowDelay))
			{
				return;
			}
		}

		// Round-end tasks run only in swap-driven rounds, and not in a round where the camera
		// moved.
		if (levelNotComplete && !_roundInfo.isCameraMoved && _roundInfo.isSwapDoneThisRound && CheckRoundEndTasks())
		{
			return;
		}

		// isStable is still false on the first stable frame of a round, so road linking and grid
		// tracking run once per round.
		if (!isStable)
		{
			// check road linked
			currGridView.CheckLightRoadLinked();
			GamePlayTracker.Instance.TrackGridState(_grid, _level);
		}

		isStable = true;

		ModelBinder.OnPropChanged("OnGridStable");
	}

	void HandleThingsForExits()
	{
		// Every frame, each exit cell whose element has come to rest and can exit releases it.
		List<CellModel> exitCells = _grid.exits;
		for (int i = 0; i < exitCells.Count; i++)
		{
			CellModel fromCell = exitCells[i];
			if (fromCell.HasStableElement() && fromCell.element.isExitable)
			{
				ExitElement(fromCell.element);
			}
		}
	}

	void UpdateEleVisibility()
	{
	    LevelController.Current.currGridView.RereshAllCells();
	}

	/// <summary>
	/// Works in two stages. Elements deferred last frame land now if they are neither moving again
	/// nor dead. This frame's finished elements are then split into those moving again and those
	/// idle. For each moving one, the idle elements in an unbroken chain directly behind it
	/// (following prev) are deferred a frame, since it may keep pushing them. All other idle
	/// elements land now.
	/// </summary>
	void HandleMoveDoneElements()
	{
		if (_lastFrameMoveDoneElements.Count > 0)
		{
			foreach (var kvp in _lastFrameMoveDoneElements)
			{
				// one last chance for shooting ground falling animation
				ElementModel moveDoneElem = kvp.Key;
				if (!moveDoneElem.isMoving && !moveDoneElem.isDead)
				{
					EndElementMove(moveDoneElem, kvp.Value);
				}
			}
			_lastFrameMoveDoneElements.Clear();
		}

		if (_moveDoneElements.Count > 0)
		{
			List<ElementModel> movingOnMap = new List<ElementModel>();
			HashSet<ElementModel> waitingPushed = new HashSet<ElementModel>();
			foreach (var kvp in _moveDoneElements)
			{
				ElementModel elem = kvp.Key;
				if (elem.isDead)
				{
					continue;
				}

				if (elem.isMoving)
				{
					movingOnMap.Add(elem);
				}
				else
				{
					waitingPushed.Add(elem);
				}
			}
			
			for (int i = 0; i < movingOnMap.Count; i++)
			{
				ElementModel pushingElem = movingOnMap[i];
				CellModel pushingCell = _grid.GetCellAt(pushingElem.position);
				CellModel prevCell = pushingCell.prev;
				while (prevCell != null)
				{
					if (prevCell.element == null || !waitingPushed.Contains(prevCell.element))
					{
						break;
					}
					waitingPushed.Remove(prevCell.element);
					_lastFrameMoveDoneElements.Add(prevCell.element, _moveDoneElements[prevCell.element]);
					prevCell = prevCell.prev;
				}
			}

			foreach (var elem in waitingPushed)
			{
				EndElementMove(elem, _moveDoneElements[elem]);
			}

			_moveDoneElements.Clear();
		}
	}

	/// <summary>
	/// Resets the move info and plays the dropped animation if the view allows it. The hit sound
	/// plays once per element, because soundFlag is cleared.
	/// </summary>
	void EndElementMove(ElementModel elem, Vector2 endDirection)
	{
		elem.moveInfo.Reset();
		Element elemView = currGridView.GetElement(elem);
		if (elemView != null && elemView.CanShowFallingOrDroppedAnim())
		{
			elemView.ShowDroppedAnim(endDirection);
			if (elem.soundFlag)
			{
				SoundManager.Instance.MoveHit();
				elem.soundFlag = false;
			}
		}
	}

	/// <summary>
	/// Applies the pending water offset once, clamped to the camera viewport rows. For example,
	/// level 5 with offset -3 and viewport rows 4 to 12 gives 4. The offset is cleared even when
	/// clamping leaves the level unchanged; returns true only when the level changed.
	/// </summary>
	bool UpdateWaterLevel()
	{
		WaterModel water = _grid.water;
		int offset = water.WaterOffset;
		if (offset != 0)
		{
			int cur = water.CurrentWaterLevel;
			int target = cur;
			target += offset;
			if (target < GridCamera.current.viewport.start.row)
			{
				target = GridCamera.current.viewport.start.row;
			}
			else if (target > GridCamera.current.viewport.end.row)
			{
				target = GridCamera.current.viewport.end.row;
			}

			water.ResetWaterOffset();
			if (target != cur)
			{
				water.SetWaterLevel(target);
				LevelController.Current.level.currentGrid.UpdateWaterLevel();
				return true;
			}
		}

		return false;
	}

	void BreakBubbles(List<CellModel> cells)
	{
		// Iterates backwards so removals do not skip entries. Bubbles that can break, that have no
		// cell behind them, or whose prev lies outside the active range lose their obstacle and
		// leave the list; the rest stay to be moved.
		for (int i = cells.Count - 1; i >= 0; i--)
		{
			CellModel c = cells[i];
			if (c.CanBreakBubble() || c.prev == null || !grid.activeRange.Contains(c.prev.row, c.prev.col))
			{
				ObstacleDisappear(c);
				cells.RemoveAt(i);
			}
		}
	}


	bool CheckStableStateBasedTasks()
	{
		// Stops at the first trigger type that queued something, so jam jars fire before popcorn
		// and popcorn before bubble nozzles, one type per stable check.
		if (TriggerJamJars())
		{
			return true;
		}
		if (TriggerPopcorns())
		{
			return true;
		}
		if (TriggerBubbleNozzles())
		{
			return true;
		}
		return false;
	}

	float ShowCombo()
	{
		// Picks the largest tier that either counter reaches: 8 matches or 24 jellies is big, 6 or
		// 18 middle, and 4 or 12 small. Tutorials show no combo. The counters are reset either
		// way, and the animation time is returned so the camera can wait for it.
		float delay = 0f;
		if (!LevelController.Current.inTutor)
		{
			if ((_comboMatchCount >= 8 || _comboElimCount >= 24))
			{
				delay = LevelController.Current.ShowCombAnim("big");
			}
			else if ((_comboMatchCount >= 6 || _comboElimCount >= 18))
			{
				delay = LevelController.Current.ShowCombAnim("middle");
			}
			else if ((_comboMatchCount >= 4 || _comboElimCount >= 12))
			{
				delay = LevelController.Current.ShowCombAnim("small");
			}
		}

		ResetComboInfo();
		return delay;
	}

	private void ResetComboInfo()
	{
		_comboMatchCount = 0;
		_comboElimCount = 0;
	}

	bool TriggerCameraTrack(float delay)
	{
		// When the grid's camera info has another segment, the camera move is queued after at
		// least 1 s, or after the combo animation if that is longer. Special pieces are carried
		// along when the level keeps bombs between boards. isCameraMoved then blocks round-end
		// tasks for this round.
		GridCameraPointConfig nextTarget = _level.currentGrid.cameraInfo.GetNextSegment(_level.currentGrid);

		if (nextTarget == null)
		{
			return false;
		}

		round.isCameraMoved = true;
		delay = Mathf.Max(delay, 1f);

        CameraMoveCmd cmd1 = new CameraMoveCmd(new GridCameraPointConfig[] { nextTarget });
		_commander.AddCommand(cmd1, delay);

		if (_level.keepBombsToNextBoard)
		{
			TransferSpeicalPiecesCmd cmd2 = 
				new TransferSpeicalPiecesCmd(_level.currentGrid.cameraInfo.curCameraTarget, _grid, _unmatcher);

			_commander.AddCommand(cmd2, delay);
		}

		return true;
	}

	/// <summary>
	/// Runs at most one task per call, in a fixed order. Each flag is set before its task, so a
	/// task that queues nothing is not retried and the next call moves on to the following task.
	/// Returning true lets the queued commands play before the next task.
	/// </summary>
	bool CheckRoundEndTasks()
	{
		if (!_roundInfo.isClimberMoved)
		{
			_roundInfo.isClimberMoved = true;
			List<CellModel> bubbleCells = GetClimberCells(_grid);
			if (bubbleCells.Count > 0)
			{
				MoveClimbers(bubbleCells);
				return true;
			}
		}

		if (!_roundInfo.isConveyorMoved)
		{
			_roundInfo.isConveyorMoved = true;
			if (ConveyorsRun())
			{
				return true;
			}
		}

		if (!_roundInfo.isDyeRugsTakEffect)
		{
			_roundInfo.isDyeRugsTakEffect = true;
			if (DyeRugsTakeEffect())
			{
				return true;
			}
		}


		if (!_roundInfo.isAlternaterChanged)
		{
			_roundInfo.isAlternaterChanged = true;
			if (ChangeAlternater())
			{
				return true;
			}
		}

		if (!_roundInfo.isLittleMushroomGrowuped)
		{
			_roundInfo.isLittleMushroomGrowuped = true;
			if (LittleMushroomGrowUp())
			{
				return true;
			}
		}

		// Bubbles that break are removed first; the rest are handed to MoveBubbles.
		List<CellModel> bubbleCs = null;
		if (!_roundInfo.isBubbleMoved)
		{
			_roundInfo.isBubbleMoved = true;
			bubbleCs = GetBubbleWrappedCells(_grid);
			BreakBubbles(bubbleCs);
			if (bubbleCs.Count > 0)
			{
				MoveBubbles(bubbleCs);
				return true;
			}
		}

		if (!_roundInfo.isHoneyJarCreate)
		{
			_roundInfo.isHoneyJarCreate = true;
			if (HoneyJarCreate())
			{
				return true;
			}
		}

		if (!_roundInfo.isFlyMobActioned)
		{
			_roundInfo.isFlyMobActioned = true;
			if (FlyMobsAction())
			{
				return true;
			}
		}

		// Cotton candy does not spread in a round where any was eliminated.
		if (!_roundInfo.isCottonSprawled && !_roundInfo.isCottonEliminated)
		{
			_roundInfo.isCottonSprawled = true;
			if (SprawlCottonCandy())
			{
				return true;
			}
		}

		// TryTriggerClockCountDown sets isClockChecked itself, even when no clock exists. A
		// count-up earlier in the round also sets the flag, which skips this step.
		if (!_roundInfo.isClockChecked && TryTriggerClockCountDown())
		{
			return true;
		}

		// The number of new climbers is the smallest of three counts: open climber slots (spawn
		// cells minus climbers on the board), climbers still needed by targets minus those on the
		// board, and movable jellies on spawn cells. For example, 4 spawn cells, 1 climber
		// present, a target needing 2 and 3 candidate jellies gives min(3, 1, 3) = 1.
		if (!_roundInfo.isClimberGenerated && _grid.climbers.Count > 0)
		{
			_roundInfo.isClimberGenerated = true;

			CellModel[] allClimberCells = GetActiveCells(_grid, ElementType.Climber);
			int existAmount = allClimberCells == null ? 0 : allClimberCells.Length;
			int needNum = _grid.climbers.Count - existAmount;

			int remainNeedNum = _level.GetRemainTargetClimberNum() - existAmount;
			needNum = Mathf.Min(needNum, remainNeedNum);
			List<CellModel> candidateCells = new List<CellModel>();
			for (int i = 0; i < _grid.climbers.Count; i++)
			{
				CellModel cell = _grid.climbers[i];
				if (cell.HasElement() && cell.element.isJelly && cell.moveable)
				{
					candidateCells.Add(cell);
				}
			}

			needNum = Mathf.Min(needNum, candidateCells.Count);
			if (needNum > 0)
			{
				candidateCells.RandomShuffle();
				for (int i = 0; i < needNum; i++)
				{
					CellModel cell = candidateCells[i];
					// The climber keeps the jelly's color and replaces it through a 0.2 s
					// transition.
					ElementModel newElement = new ElementModel(
						ElementType.Climber, 0, cell.element.color, 1, 1, 1, ElementColor.None);

					float largeDelay = 0.2f;
					_commander.AddCommand(new JammingTimeCmd(cell.element, newElement, largeDelay), 0f);
				}
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Starting at targetCell and following next, looks for a diagonal neighbour that can slide in.
	/// It returns null as soon as a cell on the way will be fed from behind, and stops when the
	/// chain ends or a cell cannot receive. The move aims at the cell where the slider was found,
	/// with the direction running from the slider to that cell.
	/// </summary>
	private MoveElementInfo FindFlankElement(CellModel targetCell)
	{
		Dictionary<CellModel, bool> checkedCells = new Dictionary<CellModel, bool>() ;
		CellModel flankCell = null;

		while (true)
		{
			flankCell = GetSideSlideInCell(targetCell);
			// Find slideable element directly.
			if (flankCell != null)
			{
				break;
			}

			if (WillAnyElementMoveTo(targetCell, targetCell, checkedCells))
			{
				return null;
			}

			targetCell = targetCell.next;
			if (targetCell == null || !targetCell.isAllowReceive)
			{
				break;
			}
		}

		if (flankCell != null && this.isFlankInCellValid(targetCell))
		{
			Vector2 moveDir = new Vector2(targetCell.col - flankCell.col, targetCell.row - flankCell.row);
			return new MoveElementInfo(flankCell.element, targetCell, moveDir, true);
		}

		return null;
	}

	private bool isFlankInCellValid(CellModel targetCell)
	{
		return true;
	}

	/// <summary>
	/// Recursively asks whether something will arrive at targetCell from behind. That can be a cell
	/// already waiting to receive, an enabled generator not blocked by its border, or a movable
	/// element allowed there by the reversal, position weight and heavy-into-fill rules. Answers
	/// are memoised in checkedCells. overFlow counts down once per level of recursion, and at 9999
	/// levels deep the method logs an error and returns false.
	/// </summary>
	private bool WillAnyElementMoveTo(CellModel targetCell, CellModel startCell, Dictionary<CellModel, bool> checkedCells, int overFlow = 9999)
	{
		overFlow--;
		if (overFlow < 0)
		{
			MTDebug.LogError("WillAnyElementMove dead loop startCell:" + startCell.pos);
			return false;
		}
		bool canMoveTo;
		if (checkedCells.TryGetValue(targetCell, out canMoveTo))
		{
			return canMoveTo;
		}

		List<CellModel> possibleCells = GetAllPossibleDropOrSlideInCells(targetCell);
		// Filter cells that can not drop to target cell.
		for (int i = possibleCells.Count - 1; i >= 0; i--)
		{
			CellModel c = possibleCells[i];
			if (c.isBlockMove)
			{
				possibleCells.RemoveAt(i);
				continue;
			}
			// Possible target, we are done.
			if (c.isWaitReceive)
			{
				checkedCells.Add(targetCell, true);
				return true;
			}
			if (c.HasGenerator() && c.generatorEnable && !_grid.IsBorderBlock(c,false))
			{
				checkedCells.Add(targetCell, true);
				return true;
			}

			if (c.moveable && !c.isDropLocked)
			{
				if (c.Reverse)
				{
					possibleCells.RemoveAt(i);
					continue;
				}

				// A min position weight below the target's means the element may not move there;
				// -1 means no limit.
				int minPosWeights = c.element.GetMinPosWeight(targetCell);
				if (minPosWeights != -1 && minPosWeights < targetCell.posWeight )
				{
					possibleCells.RemoveAt(i);
					continue;
				}

				if (targetCell.isFill && c.HasElement() && c.element.isHeavy)
				{
					possibleCells.RemoveAt(i);
					continue;
				}
				checkedCells.Add(targetCell, true);
				return true;
			}
		}

		// Cells that cannot move themselves may still pass something through, so the same question
		// is asked of each of them.
		for (int i = possibleCells.Count -1; i > -1 ; i--)
		{
			if (WillAnyElementMoveTo(possibleCells[i], startCell, checkedCells, overFlow))
			{
				checkedCells.Add(targetCell, true);
				return true;
			}
		}

		checkedCells.Add(targetCell, false);

		return false;
	}

	/// <summary>
	/// Places a new element one step behind its generator, against the move direction, or one step
	/// behind the last element still travelling from that generator, so new elements do not
	/// overlap. For example, a generator at row 0, col 3 with direction (0, 1) starts the element
	/// at row -1, col 3.
	/// </summary>
	private Element CreateNewElementView(MoveElementInfo info)
	{
		// create a virtual moving ele at generator
		CellModel generatorCell = info.generatorCell;
		int dirX = (int)info.direction.x;
		int dirY = (int)info.direction.y;

		// avoid overlapping animation
		MoveElementCmd lastCmdOnGenerator = null;
		if (_newElems.ContainsKey(generatorCell))
		{
			List<MoveElementCmd> list = _newElems[generatorCell];
			if (list.Count > 0)
			{
				lastCmdOnGenerator = list[list.Count - 1];
			}
		}

		int virRow = (lastCmdOnGenerator == null ? generatorCell.row : lastCmdOnGenerator.currRow) - dirY;
		int virCol = (lastCmdOnGenerator == null ? generatorCell.col : lastCmdOnGenerator.currCol) - dirX;
		info.element.SetPosition(virRow, virCol);

		Element elementView = AssetUtility.CreateElement(info.element, true);
		if (lastCmdOnGenerator != null)
		{
			Vector3 p = lastCmdOnGenerator.currViewPos;
			elementView.transform.SetPositionXY(p.x - dirX, p.y - dirY, true);
		}

		currGridView.AddItem(elementView);
		return elementView;
	}

	public List<CellModel> GetBubbleWrappedCells(GridModel grid)
	{
		List<CellModel> results = new List<CellModel>();
		for (int i = grid.activeRange.minRow; i <= grid.activeRange.maxRow; i++)
		{
			for (int j = grid.activeRange.minCol; j <= grid.activeRange.maxCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell != null && cell.HasBubble)
				{
					results.Add(cell);
				}
			}
		}
		return results;
	}

	public List<CellModel> GetClimberCells(GridModel grid)
	{
		List<CellModel> results = new List<CellModel>();
		for (int i = grid.activeRange.minRow; i <= grid.activeRange.maxRow; i++)
		{
			for (int j = grid.activeRange.minCol; j <= grid.activeRange.maxCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell != null && cell.HasElement() && cell.element.type == ElementType.Climber && !cell.HasObstacle())
				{
					results.Add(cell);
				}
			}
		}
		return results;
	}

	/// <summary>
	/// Searches a 17x17 square centred on the jar. Jammable cells without an obstacle are always
	/// candidates, and cells with one only fill the shortfall up to the spawn number, picked at
	/// random. The list is then shuffled and trimmed from the front down to the spawn number. For
	/// example, spawn number 4 with 2 clear cells and 5 obstructed ones adds 2 obstructed cells,
	/// giving 4.
	/// </summary>
	List<CellModel> GetJamJarTargets(CellModel jamJar)
	{
		int range = 8;
		int row = jamJar.row;
		int col = jamJar.col;
		List<CellModel> candidates = new List<CellModel>();
		List<CellModel> lowWeighted = new List<CellModel>();
		int minRow = row - range;
		int minCol = col - range;
		int maxRow = row + range;
		int maxCol = col + range;
		for (int i = minRow; i <= maxRow; i++)
		{
			for (int j = minCol; j <= maxCol; j++)
			{
				if (i == row && j == col) { continue; }
				CellModel cell = _grid.GetCellAt(i, j);
				if (cell == null) { continue; }
				if (cell.CanJam)
				{
					if (cell.obstacle == null)
					{
						candidates.Add(cell);
					}
					else
					{
						lowWeighted.Add(cell);
					}
				}
			}
		}

		int spawnNumer = GameConfig.GetSpawnNumber(ElementType.JamJar);
		for (int i = spawnNumer - candidates.Count; i > 0; i--)
		{
			if (lowWeighted.Count == 0) { break; }
			int index = MTRandom.Next() % lowWeighted.Count;
			candidates.Add(lowWeighted[index]);
			lowWeighted.RemoveAt(index);
		}

		candidates.ShuffleList(0, int.MaxValue);
		while (candidates.Count > spawnNumer) { candidates.RemoveAt(0); }
		return candidates;
	}

	private CellModel[] GetBubbleNozzleTargets(CellModel nozzleCell)
	{
		int spawnNumer = GameConfig.GetSpawnNumber(ElementType.BubbleNozzle);
		CellModel[] cells = GetActiveCells(_grid, CellModel.VerifyBubbleWrapped, true, spawnNumer);
		return cells;
	}

	public List<CellModel> GetWaitingTriggerCells(ElementType elementType)
	{
		List<CellModel> results = new List<CellModel>();
		for (int i = grid.activeRange.minRow; i <= grid.activeRange.maxRow; i++)
		{
			for (int j = grid.activeRange.minCol; j <= grid.activeRange.maxCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell != null && cell.HasElement() && cell.element.type == elementType && cell.element.isReadyToTrigger)
				{
					results.Add(cell);
				}
			}
		}
		return results;
	}

	/// <summary>
	/// Scans from maxRow down to minRow, left to right, keeping the cells that pass the filter (all
	/// cells when the filter is null). It can shuffle, then returns at most amount cells. It
	/// returns null rather than an empty array when nothing qualifies, and callers test for that.
	/// </summary>
	public CellModel[] GetActiveCells(GridModel grid, CellFilter filter = null, bool randomOrder = false, int amount = int.MaxValue)
	{
		List<CellModel> results = new List<CellModel>();
		GridRange gridRange = grid.activeRange;
		int beginRow = gridRange.minRow;
		int beginCol = gridRange.minCol;
		int endRow = gridRange.maxRow;
		int endCol = gridRange.maxCol;
		for (int i = endRow; i >= beginRow; i--)
		{
			for (int j = beginCol; j <= endCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell == null)
				{
					continue;
				}

				if (filter == null || (filter != null && filter(cell)))
				{
					results.Add(cell);
				}
			}
		}

		int actualAmount = Mathf.Min(amount, results.Count);
		CellModel[] annoyingStuffs = new CellModel[actualAmount];

		if (results.Count > 0)
		{
			if (randomOrder)
			{
				DataUtil.ShuffleList<CellModel>(results, 0, int.MaxValue);
			}
			results.CopyTo(0, annoyingStuffs, 0, actualAmount);
		}
		return annoyingStuffs.Length > 0 ? annoyingStuffs : null;
	}

	/// <summary>
	/// Uses the same scan and return rules as the filter overload, keeping cells whose element has
	/// the type and, unless color is None, that color.
	/// </summary>
	public CellModel[] GetActiveCells(GridModel grid, ElementType type, ElementColor color = ElementColor.None, bool randomOrder = false, int amount = int.MaxValue)
	{
		List<CellModel> results = new List<CellModel>();
		GridRange gridRange = grid.activeRange;
		int beginRow = gridRange.minRow;
		int beginCol = gridRange.minCol;
		int endRow = gridRange.maxRow;
		int endCol = gridRange.maxCol;
		for (int i = endRow; i >= beginRow; i--)
		{
			for (int j = beginCol; j <= endCol; j++)
			{
				CellModel cell = grid.GetActiveCellAt(i, j);
				if (cell == null || cell.element == null || cell.element.type != type || (color != ElementColor.None && color != cell.element.color))
				{
					continue;
				}
				results.Add(cell);
			}
		}

		int actualAmount = Mathf.Min(amount, results.Count);
		CellModel[] annoyingStuffs = new CellModel[actualAmount];
		if (results.Count > 0)
		{
			if (randomOrder)
			{
				DataUtil.ShuffleList<CellModel>(results, 0, int.MaxValue);
			}
			results.CopyTo(0, annoyingStuffs, 0, actualAmount);
		}

		return annoyingStuffs.Length > 0  ? annoyingStuffs : null;
	}

	/// <summary>
	/// Looks through element views on the grid view instead of cells. It returns elements of the
	/// type and color that sit outside the active range, with the same null and amount rules.
	/// </summary>
	public ElementModel[] GetUnActiveCells(GridModel grid, ElementType type, ElementColor color = ElementColor.None, bool randomOrder = false, int amount = int.MaxValue)
	{
		List<ElementModel> results = new List<ElementModel>();
		GridRange gridRange = grid.activeRange;
		foreach (var item in currGridView.items)
		{
			ItemModel model = item.Key;
			Element view = item.Value as Element;
			if (view == null)
			{
				continue;
			}
			ElementModel element = view.element;
			if (element == null || element.type != type || (color != ElementColor.None && color != element.color))
			{
				continue;
			}
			if (element.row < gridRange.minRow || element.row > gridRange.maxRow || element.col < gridRange.minCol || element.col > gridRange.maxCol)
			{
				results.Add(element);
			}
		}

		int actualAmount = Mathf.Min(amount, results.Count);
		ElementModel[] annoyingStuffs = new ElementModel[actualAmount];
		if (results.Count > 0)
		{
			if (randomOrder)
			{
				DataUtil.ShuffleList<ElementModel>(results, 0, int.MaxValue);
			}
			results.CopyTo(0, annoyingStuffs, 0, actualAmount);
		}

		return annoyingStuffs.Length > 0 ? annoyingStuffs : null;
	}

	/// <summary>
	/// Only the cell directly behind (prev) is considered, and only when neither the target's
	/// border nor prev's border blocks the drop.
	/// </summary>
	private List<CellModel> GetAllPossibleDropOrSlideInCells(CellModel targetCell)
	{
		List<CellModel> possibleCells = new List<CellModel>();

		if (targetCell.prev != null)
		{
			if (!this._grid.IsBorderBlock(targetCell, false) && !_grid.IsBorderBlock(targetCell.prev, true))
			{
				possibleCells.Add(targetCell.prev);
			}
		}
		return possibleCells;
	}

	/// <summary>
	/// For a cell that is not filled, returns the next cell in its flow (or the filled cell
	/// straight ahead when there is no next), plus the two diagonal cells ahead that are not
	/// filled. For a filled cell, returns only the cell opposite its direction.
	/// </summary>
	public List<CellModel> GetNextCellsForMusicNote(CellModel targetCell)
	{
		List<CellModel>	possibleCells = new List<CellModel>();
		int dirX = (int)targetCell.direction.x;
		int dirY = (int)targetCell.direction.y;
		if (!targetCell.isFill)
		{
			if (targetCell.next != null)
			{
				possibleCells.Add(targetCell.next);
			}
			else
			{
				CellModel belowCell = _grid.GetActiveCellAt(targetCell.row + dirY, targetCell.col + dirX);
				if (belowCell != null && belowCell.isFill)
				{
					possibleCells.Add(belowCell);
				}
			}

			CellModel firstSideCell = null;
			CellModel secondSideCell = null;
			if (dirX == 0)
			{
				firstSideCell = _grid.GetActiveCellAt(targetCell.row + dirY, targetCell.col - 1);
				secondSideCell = _grid.GetActiveCellAt(targetCell.row + dirY, targetCell.col + 1);
			}
			else
			{
				firstSideCell = _grid.GetActiveCellAt(targetCell.row - 1, targetCell.col + dirX);
				secondSideCell = _grid.GetActiveCellAt(targetCell.row + 1, targetCell.col + dirX);
			}

			if (firstSideCell != null && !firstSideCell.isFill)
			{
				possibleCells.Add(firstSideCell);
			}

			if (secondSideCell != null && !secondSideCell.isFill)
			{
				possibleCells.Add(secondSideCell);
			}
		}
		else
		{
			dirX *= -1;
			dirY *= -1;
			CellModel nextCell = _grid.GetActiveCellAt(targetCell.row + dirY, targetCell.col + dirX);
			if (nextCell != null)
			{
				possibleCells.Add(nextCell);
			}
		}

		return possibleCells;
	}

	/// <summary>
	/// A diagonal slide needs a movable, unlocked source with no border in the way and a direction
	/// that drives toward the target. The source's own next cell must not be empty and reachable,
	/// since the element would then drop straight instead. A heavy element may not slide into a
	/// filled target.
	/// </summary>
	private bool IsSlideInCellValid(CellModel cell, CellModel targetCell)
	{
		if (!cell.moveable || cell.isDropLocked)
		{
			return false;
		}

		if (grid.IsBorderBlock(cell, targetCell))
		{
			return false;
		}

		if (cell.next != null && cell.next.isEmpty && !grid.IsBorderBlock(cell, cell.next))
		{
			return false;
		}

		// Not valid if the dir of this moveable cell does not provide any drive to target cell.
		if (!targetCell.HasValidDirectionTobeSlideBy(cell))
		{
			return false;
		}

		if (targetCell.isFill && cell.HasElement() && cell.element.isHeavy)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The two candidates sit diagonally behind the target, one on each side of its flow direction.
	/// With force the reversal and position weight tests are skipped.
	/// </summary>
	private List<CellModel> GetAllSideSlideInCells(CellModel targetCell, bool force = false)
	{
		List<CellModel> results = new List<CellModel>(2);
		int dirX = (int)targetCell.direction.x;
		int dirY = (int)targetCell.direction.y;

		CellModel leftUpCell = null;
		CellModel rightDownCell = null;
		if (dirX == 0)
		{
			leftUpCell = _grid.GetCellAt(targetCell.row - dirY, targetCell.col - 1);
			rightDownCell = _grid.GetCellAt(targetCell.row - dirY, targetCell.col + 1);
		}
		else
		{
			leftUpCell = _grid.GetCellAt(targetCell.row - 1, targetCell.col - dirX);
			rightDownCell = _grid.GetCellAt(targetCell.row + 1, targetCell.col - dirX);
		}

		GridModel currGridModel = LevelController.Current.level.currentGrid;
		bool targetIsActive = currGridModel.IsActiveCell(targetCell);
		bool leftUpActive = leftUpCell != null && currGridModel.IsActiveCell(leftUpCell);
		bool rightDownActive = rightDownCell != null && currGridModel.IsActiveCell(rightDownCell);
		// When exactly one candidate is active, the one whose active state matches the target's is
		// kept and the other is dropped. For example, an active target with an inactive left-up
		// cell keeps only the right-down cell.
		if (leftUpActive ^ rightDownActive)
		{
			if (leftUpActive != targetIsActive)
			{
				leftUpCell = null;
			}
			else
			{
				rightDownCell = null;
			}
		}

		if (leftUpCell != null && !IsSlideInCellValid(leftUpCell, targetCell))
		{
			leftUpCell = null;
		}

		if (rightDownCell != null && !IsSlideInCellValid(rightDownCell, targetCell))
		{
			rightDownCell = null;
		}

		if (!force)
		{
			if (leftUpCell != null && leftUpCell.Reverse)
			{
				leftUpCell = null;
			}
			if (rightDownCell != null && rightDownCell.Reverse)
			{
				rightDownCell = null;
			}

			if (leftUpCell != null)
			{
				int leftUpMinPos = leftUpCell.element.GetMinPosWeight(targetCell);
				if (leftUpMinPos != -1 && leftUpMinPos < targetCell.posWeight)
				{
					leftUpCell = null;
				}
			}
			if (rightDownCell != null)
			{
				int rightDownMinPos = rightDownCell.element.GetMinPosWeight(targetCell);
				if (rightDownMinPos != -1 && rightDownMinPos < targetCell.posWeight)
				{
					rightDownCell = null;
				}
			}
		}

		if (leftUpCell != null) results.Add(leftUpCell);
		if (rightDownCell != null) results.Add(rightDownCell);
		return results;
	}

	/// <summary>
	/// Keeps the cell's listed side predecessors that are movable, unlocked, not blocked by a
	/// border, not reversed, and allowed by position weight.
	/// </summary>
	private List<CellModel> GetValidSidePrevs(CellModel targetCell)
	{
		List<CellModel> validCells = new List<CellModel>();
		if (targetCell.sidePrevs != null)
		{
			for (int i = 0; i < targetCell.sidePrevs.Count; i++)
			{
				CellModel cell = targetCell.sidePrevs[i];

				if (!cell.moveable)
				{
					continue;
				}

				if (this.grid.IsBorderBlock(targetCell, cell) || cell.isDropLocked)
				{
					continue;
				}

				if (cell.Reverse)
				{
					continue;
				}

				int minPosWeights = cell.element.GetMinPosWeight(targetCell);
				if (minPosWeights != -1 && minPosWeights < targetCell.posWeight)
				{
					continue;
				}

				validCells.Add(cell);
			}
		}
		return validCells;
	}

	private CellModel GetMovableSidePrevCell(CellModel targetCell)
	{
		List<CellModel> sideCells = GetValidSidePrevs(targetCell);
		if (sideCells.Count > 0)
		{
			// With more than one valid cell, only the first two are considered, each with equal
			// chance.
			if (sideCells.Count > 1)
			{
				return UnityEngine.Random.Range(0, 1.0f) < 0.5f ? sideCells[0] : sideCells[1];
			}
			else
			{
				return sideCells[0];
			}
		}
		return null;
	}

	private CellModel GetSideSlideInCell(CellModel targetCell)
	{
		// Picks one of the two candidates with equal chance, or the only one.
		List<CellModel> sideCells = GetAllSideSlideInCells(targetCell);
		if (sideCells.Count == 2)
		{
			return UnityEngine.Random.Range(0, 1.0f) < 0.5f ? sideCells[0] : sideCells[1];
		}
		else if (sideCells.Count == 1)
		{
			return sideCells[0];
		}
		return null;
	}


	/// <summary>
	/// Builds a map from each source cell to the bubble cell it will move into, then turns the map
	/// into chains. First, every bubble whose prev is movable and unblocked is fed from prev, and
	/// climbers with no prev go to topClimbers. With includeSideMove, bubbles with exactly one side
	/// source take it, and bubbles with two sources compete using demand counts. Bubbles that got a
	/// source are removed from bubbleCells.
	/// </summary>
	private List<List<CellModel>> GetBubbleTargetChains(List<CellModel> bubbleCells, bool includeSideMove, ref List<CellModel> topClimbers)
	{
		Dictionary<CellModel, CellModel> cellMoveMap = new Dictionary<CellModel, CellModel>();
		Dictionary<CellModel, List<CellModel>> selectiveDownCellMap = new Dictionary<CellModel, List<CellModel>>();
		Dictionary<CellModel, int> targetMap = new Dictionary<CellModel, int>();
		for (int i = bubbleCells.Count - 1; i >= 0; i--)
		{
			CellModel bubble = bubbleCells[i];
			CellModel prev = bubble.prev;
			if (prev != null && prev.moveable && !_grid.IsBorderBlock(prev, bubble))
			{
				cellMoveMap.Add(prev, bubble);
				bubbleCells.RemoveAt(i);
			}
			else if (prev == null && bubble.element.type == ElementType.Climber)
			{
				topClimbers.Add(bubble);
			}
		}

		if (includeSideMove)
		{
			for (int i = bubbleCells.Count - 1; i >= 0; i--)
			{
				CellModel bubble = bubbleCells[i];
				List<CellModel> sideCells = GetAllSideSlideInCells(bubble, true);
				for (int j = sideCells.Count - 1; j >= 0; j--)
				{
					if (cellMoveMap.ContainsKey(sideCells[j]))
					{
						sideCells.RemoveAt(j);
					}
				}
				
				if (sideCells.Count == 2)
				{
					selectiveDownCellMap.Add(bubble, sideCells);

					// targetMap counts how many two-choice bubbles could use each side cell. A
					// count of 0 marks a cell already taken, and once 0 it stays 0.
					for (int j = sideCells.Count - 1; j >= 0; j--)
					{
						if (targetMap.ContainsKey(sideCells[j]))
						{
							if (targetMap[sideCells[j]] > 0)
							{
								targetMap[sideCells[j]] += 1;
							}
						}
						else
						{
							targetMap.Add(sideCells[j], 1);
						}
					}
				}
				else
				{
					if (sideCells.Count == 1)
					{
						cellMoveMap.Add(sideCells[0], bubble);
						if (targetMap.ContainsKey(sideCells[0]))
						{
							targetMap[sideCells[0]] = 0;
						}
					}
					bubbleCells.RemoveAt(i);
				}
			}

			for (int i = bubbleCells.Count - 1; i >= 0; i--)
			{
				CellModel bubble = bubbleCells[i];
				List<CellModel> targets = selectiveDownCellMap[bubble];
				int count0 = targetMap[targets[0]];
				int count1 = targetMap[targets[1]];
				// When both sources are already taken, this bubble gets no side source.
				if (count0 + count1 == 0)
				{
					continue;
				}
				else
				{
					// Prefers the less contested source if it is still free, otherwise the other
					// one; ties go to a coin flip. For example, counts 1 and 3 pick source 0,
					// while counts 0 and 2 pick source 1 because source 0 is taken.
					int selectIndex = -1;
					if (count0 < count1)
					{
						selectIndex = count0 > 0 ? 0 : 1;
					}
					else if (count1 < count0)
					{
						selectIndex = count1 > 0 ? 1 : 0;
					}
					else
					{
						selectIndex = UnityEngine.Random.Range(0, 1.0f) < 0.5f ? 0 : 1;
					}

					if (selectIndex == 0)
					{
						cellMoveMap.Add(targets[0], bubble);
						targetMap[targets[0]] = 0;
						targetMap[targets[1]] = Mathf.Max(0, count1 - 1);
					}
					else
					{
						cellMoveMap.Add(targets[1], bubble);
						targetMap[targets[1]] = 0;
						targetMap[targets[0]] = Mathf.Max(0, count0 - 1);
					}
				}
			}
		}

		// Each chain starts at a source that is neither a bubble nor a climber and follows the
		// map: the source, then the cell it moves into, and so on.
		List<List<CellModel>> eventualList = new List<List<CellModel>>();
		foreach (var entry in cellMoveMap)
		{
			CellModel tail = entry.Key;
			if (tail.HasBubble || tail.element.type == ElementType.Climber)
			{
				continue;
			}

			List<CellModel> list = new List<CellModel>();
			list.Add(tail);
			CellModel key = tail;
			while (cellMoveMap.ContainsKey(key))
			{
				key = cellMoveMap[key];
				list.Add(key);
			}
			eventualList.Add(list);
		}

		return eventualList;
	}

	public int matchCount
	{
		get
		{
			return _matchCount;
		}
	}

	public void AddScore(int score)
	{
		// Ignores zero and negative amounts; other amounts are added to the engine's total and to
		// the top bar.
		if (score <= 0)
		{
			return;
		}
		_scoreCount += score;
		LevelTopBar.Current.AddScore(score);
	}

	/// <summary>
	/// Collects active cells in the square of the given distance around (row, col), optionally
	/// leaving out the centre and the corners. When amount is positive and the count exceeds it, a
	/// random subset of amount cells is returned.
	/// </summary>
	public List<CellModel> GetAdjacentCells(int row, int col, int distance, int amount, CellFilter filter, bool includeSelf, bool includeCorner = true, int cornerSize = 1)
	{
		List<CellModel> results = new List<CellModel>();
		int startRow = row - distance;
		int endRow = row + distance;
		int startCol = col - distance;
		int endCol = col + distance;
		for (int r = startRow; r <= endRow; r++)
		{
			for (int c = startCol; c <= endCol; c++)
			{
				if(r == row && c == col && !includeSelf)
				{
					continue;
				}

				// Each cornerCheck is the Manhattan distance to one corner of the square, and
				// cells closer than cornerSize to any corner are excluded. For example, distance 2
				// with cornerSize 1 drops the four corners, leaving 21 of 25 cells; cornerSize 2
				// also drops the cells beside them, leaving 13.
				int cornerCheck1 = r - startRow + c - startCol;
				int cornerCheck2 = r - startRow + endCol - c;
				int cornerCheck3 = endRow - r + c - startCol;
				int cornerCheck4 = endRow - r + endCol - c;

				if (!includeCorner && (cornerCheck1 < cornerSize || cornerCheck2 < cornerSize || cornerCheck3 < cornerSize || cornerCheck4 < cornerSize))
				{
					continue;
				}

				CellModel cell = _grid.GetActiveCellAt(r, c);
				if (cell == null)
				{
					continue;
				}

				if (filter == null || (filter != null && filter(cell)))
				{
					results.Add(cell);
				}
			}
		}

		if (amount > 0 && results.Count > amount)
		{
			results.ShuffleList(0, int.MaxValue);
			List<CellModel> expects = new List<CellModel>(amount);
			for (int i = 0; i < amount; i++)
			{
				expects.Add(results[i]);
			}
			return expects;
		}

		return results;
	}

	/// <summary>
	/// Counts active-range cells by shown color, skipping colorless cells, elimination-locked
	/// elements and excepted colors, and returns the color with the highest count. A tie keeps
	/// whichever color the dictionary enumerates first, and None is returned when nothing counts.
	/// </summary>
	public ElementColor GetMajorColor(List<ElementColor> exceptColors)
	{
		// counting the cells match those color
		Dictionary<ElementColor, int> colorCounters = new Dictionary<ElementColor, int>();

		int startRow = _grid.activeRange.minRow;
		int endRow = _grid.activeRange.maxRow;
		int startCol = _grid.activeRange.minCol;
		int endCol = _grid.activeRange.maxCol;
		for (int i = startRow; i <= endRow; i++)
		{
			for (int j = startCol; j <= endCol; j++)
			{
				CellModel cell = _grid.GetCellAt(i, j);
				if (cell == null)	continue;
				
				ElementColor color = cell.showedColor;
				// no color element OR removable
				if (color == ElementColor.None || cell.element.isElimLocked)
				{
					continue;
				}

				// exception color
				if (exceptColors != null && exceptColors.Contains(color))
				{
					continue;
				}

				if (colorCounters.ContainsKey(color))
				{
					colorCounters[color]++;
				}
				else
				{
					colorCounters.Add(color, 1);
				}
			}
		}

		// find max priority color
		ElementColor mostColor = ElementColor.None;
		int maxValue = 0;

		foreach (ElementColor key in colorCounters.Keys)
		{
			if (colorCounters[key] > maxValue)
			{
				mostColor = key;
				maxValue = colorCounters[key];
			}
		}

		return mostColor;
	}

	/// <summary>
	/// Appends to targets (or to a new list) the elements a color bomb of targetColor would hit:
	/// bomb-eliminable cells showing that color and holding an unlocked match element. With
	/// isOtherComplex only plain jellies without an obstacle qualify. ElementColor.None returns the
	/// list untouched.
	/// </summary>
	public List<ElementModel> GetColorBombTargets(ElementColor targetColor, List<ElementModel> targets = null, bool isOtherComplex = false)
	{
		if (targets == null)
		{
			targets = new List<ElementModel>();
		}

		if (targetColor == ElementColor.None)
		{
			return targets;
		}

		int startRow = _grid.activeRange.minRow;
		int endRow = _grid.activeRange.maxRow;
		int startCol = _grid.activeRange.minCol;
		int endCol = _grid.activeRange.maxCol;
		for (int i = startRow; i <= endRow; i++)
		{
			for (int j = startCol; j <= endCol; j++)
			{
				CellModel cell = _grid.GetCellAt(i, j);
				if (cell == null || !cell.isElimByBomb)
				{
					continue;
				}
				if (cell.showedColor != targetColor)
				{
					continue;
				}

				if (cell.element == null || cell.element.isElimLocked || !cell.element.isMatchElement)
				{
					continue;
				}

				if (isOtherComplex && (cell.HasObstacle() || !cell.element.isJelly))
				{
					continue;
				}

				targets.Add(cell.element);
			}
		}
		return targets;
	}

	/// <summary>
	/// The new element inherits the old one's moving flag, elimination lock, position weights and
	/// position, and takes over its cell. A moving old element points to its replacement and hands
	/// over its move info, so the running move continues. Views are destroyed and created as the
	/// flags request, and the method always returns true.
	/// </summary>
	public bool ReplaceElement(ElementModel oldElem, ElementModel newElem, bool destoryOld = true, bool createNew = true)
	{
		CellModel cell = _grid.GetCellAt(oldElem.row, oldElem.col);
		newElem.isMoving = oldElem.isMoving;
		newElem.elimLocker = oldElem.elimLocker;

		// weights 产生交换后每个元素对应交换后的新posweight
		newElem.SwapMinPosWeights(oldElem);

		newElem.SetPosition(oldElem.row, oldElem.col);
		cell.element = newElem;

		if (oldElem.isMoving)
		{
			oldElem.alternateElement = newElem;
			newElem.moveInfo.Clone(oldElem.moveInfo);
		}

		if (destoryOld)
		{
			Element elemView = currGridView.GetElement(oldElem);
			currGridView.DestroyItem(elemView);
		}

		if (createNew)
		{
			Element elemView = AssetUtility.CreateElement(newElem, !GridCamera.current.viewport.IsIn(newElem.range));
			currGridView.AddItem(elemView);
		}

		return true;
	}

	public bool EliminateBorder(BorderModel border)
	{
		// Null or steady borders are left alone. Otherwise one hp is removed, the border is taken
		// out of the grid when it can be removed, and the hit animation is queued either way.
		if (border == null || border.IsSteady)
		{
			return false;
		}

		border.Hp -= 1;

		if (border.CanRemove)
		{
			grid.RemoveBorder(border.key1, border.key2);
		}

		_commander.AddCommand(new ElimBorderCmd(border));
		return true;
	}

	/// <summary>
	/// Returns the score gained. It spreads jam if a jammed source made a match, handles the
	/// obstacle, then the element or, when there is no element, the addition. An obstacle stops the
	/// hit from reaching the element unless the obstacle lets elimination pass, a color bomb meets
	/// a complex element, or a match hits a magic-mirror complex, which is then marked notElim so
	/// it survives.
	/// </summary>
	public int EliminateCell(CellModel cell, ElimSource source = ElimSource.Undefined, bool elimSilently = false, CellModel jamSourceCell = null, SideElimData sideElimData = null)
	{
		bool matchSource = source.Has(ElimSource.Match);
		bool explodeSource = source.Has(ElimSource.Bomb);
		bool colorComplexSource = source.Has(ElimSource.ColorBomb);
		bool isFromSide = source.Has(ElimSource.Side);

		// track element elim
		int elimTrack = _elimChecker.GetElimTrack(source);

		if (cell == null)
		{
			return 0;
		}

		int score = 0;
		int tmpScore = 0;

		// jam and elim at the same time
		if (jamSourceCell != null && jamSourceCell.hasJam && matchSource)
		{
			SprawlJam(cell, 0);
		}

		// Handle the obstacle
		if (cell.HasObstacle())
		{
			ObstacleModel obstacleModel = cell.obstacle;
			if (CanBreakObstacle(source, obstacleModel) && _elimChecker.PassMultipleHit(elimTrack, obstacleModel, cell.pos))
			{
				tmpScore = BreakObstacle(obstacleModel);
				AddScore(tmpScore);
				score += tmpScore;
			}

			if (obstacleModel.isPassElim || (colorComplexSource && cell.HasComplexElement()))
			{
				// Can pass elim, continue...
			}
			else if (cell.HasElement() && cell.element.isComplex && cell.element.color == ElementColor.MagicMirror
				&& matchSource)
			{
				// pass elim
				cell.element.notElim = true;
			}
			else
			{
				// Can not pass elim, return... >>>
				return score;
			}
		}

		// Handle the element
		if (cell.HasElement())
		{
			ElementModel itemModel = cell.element;
			if (itemModel.isElimLocked)
			{
				return score;
			}

			if (!CanEliminateElement(source, itemModel, sideElimData))
			{
				return score;
			}

			// A side hit on a color copier converts it to the source color when there is one, and
			// always stops the elimination there.
			if (isFromSide && itemModel.type == ElementType.ColorCopier)
			{
				{
					//橙色菜瓜身体被引爆
					if (sideElimData.color != ElementColor.None)
					{
						_commander.AddCommand(new ConvertColorCopierCmd(cell, sideElimData.color));
					}
					//不管怎样都要阻挡之后的引爆
					return score;		
				}
			}

			if (_elimChecker.PassMultipleHit(elimTrack, itemModel, cell.pos))
			{
				tmpScore = EliminateElement(itemModel, jamSourceCell, elimSilently, source, sideElimData);
				score += tmpScore;
			}
		
		}
		else if (cell.HasAddition())
		{
			// With no element on the cell, the addition is crushed unless the source is a bomb and
			// the addition resists bombs.
			if (!explodeSource || cell.addition.isElimByBomb)
			{
				tmpScore = CrushAddition(cell.addition);
				AddScore(tmpScore);
				score += tmpScore;
			}
		}

		return score;
	}

	public void StartSideEliminate()
	{
		// Notifies listeners, then eliminates each queued side cell with its paired color data.
		// Each cell's refill is delayed by 0.334 s and its score is shown using the color read
		// before elimination. Both lists are cleared afterwards.
		ModelBinder.OnPropChanged("OnStartSideEliminate", _sideElimCells);
		for (int i = 0; i < _sideElimCells.Count; i++)
		{
			CellModel cell = _sideElimCells[i];
			ElementColor showColor = cell.showedColor;
			SideElimData data = _sideElimSourceData[i];
			int amount = EliminateCell(cell, ElimSource.Side, false, null, data);
			const float recvDelayTime = 0.334f;
			SetCellRecvDelayTime(cell, recvDelayTime);

			EffectController.Current.ShowElimScore(
				cell.row, cell.col, amount, showColor
				, 1);

		}
		_sideElimCells.Clear();
		_sideElimSourceData.Clear();
	}

	/// <summary>
	/// Applies the delay to each position in the range; positions without a cell are skipped by the
	/// null check in the overload.
	/// </summary>
	public void SetCellRecvDelayTime(GridRange range, float delayTime)
	{
		for (int i = range.minRow; i <= range.maxRow; i++)
		{
			for (int j = range.minCol; j <= range.maxCol; j++)
			{
				SetCellRecvDelayTime(_grid.GetCellAt(i, j), delayTime);
			}
		}
	}

	public void SetCellRecvDelayTime(CellModel cell, float delayTime)
	{
		// Only cells that are empty or whose element is moving, and that currently forbid
		// receiving, get the delay.
		if (cell != null && (!cell.HasElement() || cell.element.isMoving))
		{
			if (cell.isForbidReceive)
			{
				_commander.SetCellRecvDelayTime(cell, delayTime);
			}
		}
	}

	public void SetCellAllowReceive(CellModel cell)
	{
		// Reopens an empty cell, or one whose element is moving, for receiving, unless an obstacle
		// sits on it.
		if (!cell.HasElement() || cell.element.isMoving)
		{
			if (cell.isForbidReceive && !cell.HasObstacle())
			{
				cell.AllowToReceive();
			}
		}
	}

	public void AddDelayBornElement(ElementModel elimElement, ElementModel bornElement)
	{
		// Dictionary.Add throws if the element already has a registered born element.
		_delayBornElems.Add(elimElement, bornElement);
	}

	public ElementModel GetDelayBornElement(ElementModel element)
	{
		// Returns the born element and forgets it, or returns null when none was registered.
		ElementModel bornElement = null;
		if (_delayBornElems.ContainsKey(element))
		{
			bornElement = _delayBornElems[element];
			_delayBornElems.Remove(element);
		}
		return bornElement;
	}

	/// <summary>
	/// Picks the elimination for the swap type. For bomb-with-normal and color swaps, the bomb cell
	/// is passed first whichever cell holds it. Two-special combinations pass the passive cell
	/// first. Dye swaps queue nothing here.
	/// </summary>
	private void EliminateSwap(SwapablePair pair)
	{
		switch (pair.type)
		{
			case SwapType.Normal:
				List<MatchInfo> matchInfos = new List<MatchInfo>();
				if (pair.activeMatchInfo != null)
				{
					matchInfos.Add(pair.activeMatchInfo);
				}
				if (pair.passiveMatchInfo != null)
				{
					matchInfos.Add(pair.passiveMatchInfo);
				}

				ModelBinder.OnPropChanged("OnSwitchMatch", matchInfos);
				EliminateMatches(matchInfos);
				break;

			case SwapType.Color:
			case SwapType.Color_Fish:
			case SwapType.Color_Square:
			case SwapType.Color_Striped:
			case SwapType.Color_Cross:
				if (pair.activeCell.element.isColorBomb)
				{
					EliminateColorAndOther(pair.activeCell, pair.passiveCell, pair);
				}
				else
				{
					// Element B can not be Color bomb
					EliminateColorAndOther(pair.passiveCell, pair.activeCell, pair);
				}
				break;

			case SwapType.Color_Color:
				EliminateColorAndColor(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Striped_Striped:
				EliminateStripedAndStriped(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Square_Striped:
				EliminateStripedAndStriped(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Square_Square:
				EliminateSquareAndSquare(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Cross_Cross:
				EliminateCrossAndCross(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Cross_Square:
				EliminateSquareAndStriped(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Cross_Striped:
				EliminateSquareAndStriped(pair.passiveCell, pair.activeCell);
				break;

			case SwapType.Striped_Normal:
				if (pair.activeCell.element.isStripedBomb)
				{
					EliminateStripedAndNormal(pair.activeCell, pair.passiveCell, pair);
				}
				else
				{
					EliminateStripedAndNormal(pair.passiveCell, pair.activeCell, pair);
				}
				break;

			case SwapType.Square_Normal:
				if (pair.activeCell.element.isSquareBomb)
				{
					EliminateSquareAndNormal(pair.activeCell, pair.passiveCell, pair);
				}
				else
				{
					EliminateSquareAndNormal(pair.passiveCell, pair.activeCell, pair);
				}
				break;

			case SwapType.Cross_Normal:
				if (pair.activeCell.element.isCrossBomb)
				{
					EliminateCrossAndNormal(pair.activeCell, pair.passiveCell, pair);
				}
				else
				{
					EliminateCrossAndNormal(pair.passiveCell, pair.activeCell, pair);
				}
				break;

			case SwapType.Fish_Fish:
			case SwapType.Striped_Fish:
			case SwapType.Square_Fish:
				if (pair.passiveCell.element.isFish)
				{
					EliminateFishAndOther(pair.passiveCell, pair.activeCell);
				}
				else
				{
					EliminateFishAndOther(pair.activeCell, pair.passiveCell);
				}
				break;
			
			case SwapType.Dye:
			case SwapType.Dye_Fish:
			case SwapType.Dye_Striped:
			case SwapType.Dye_Square:
			case SwapType.Dye_Color:
			case SwapType.Dye_Dye:
				break;

		}
	}

	/// <summary>
	/// Scores each match by its size (3 up to 7 or more) times the number of matches so far this
	/// round. For example, a 4-cell match that is the round's second scores baseElim4 * 2. The
	/// first match of a round plays a sound chosen by the first matched element's type, and later
	/// matches play a sound stepped by the count, capped at 9. Side eliminations and shakes
	/// gathered along the way start only after all matches are queued.
	/// </summary>
	private void EliminateMatches(List<MatchInfo> matchInfos)
	{
		for (int i = 0, n = matchInfos.Count; i < n; i++)
		{
			MatchInfo matchInfo = matchInfos[i];
			_matchCount++;
			_comboMatchCount++;

			// calculate the score and show
			int tmpScore = 0;
			int matchNum = matchInfo.matchCells.Count;
			if (matchNum == 3)
			{
				tmpScore = CommonConfig.baseElim3;
			}
			else if (matchNum == 4)
			{
				tmpScore = CommonConfig.baseElim4;
			}
			else if (matchNum == 5)
			{
				tmpScore = CommonConfig.baseElim5;
			}
			else if (matchNum == 6)
			{
				tmpScore = CommonConfig.baseElim6;
			}
			else if (matchNum >= 7)
			{
				tmpScore = CommonConfig.baseElim7;
			}

			// 根据当前combo获取连击倍数。
			tmpScore *= _matchCount;
			AddScore(tmpScore);

			if (_matchCount == 1 && matchNum >= 1)
			{
				switch (matchInfo.matchCells[0].element.type)
				{
					case ElementType.CupCake:
						SoundManager.Instance.ElimTeaCup();
						break;

					case ElementType.Waffle:
						SoundManager.Instance.ElimBook();
						break;

					case ElementType.MiceBox:
						SoundManager.Instance.ElimMiceBox();
						break;

					case ElementType.HoneyJar:
						SoundManager.Instance.BreakHoneyJar();
						break;

					default:
					   	SoundManager.Instance.ElimElement();
						break;
				}
				
			}
			else if (_matchCount >= 2)
			{
				SoundManager.Instance.ElimElement(Mathf.Clamp(_matchCount, 2, 9));
			}

			for (int j = 0; j < matchInfo.matchCells.Count; j++)
			{
				// The set marks this match's cells while its command is added, so side elimination
				// does not pick them.
				_currCheckMatchCells.Add(matchInfo.matchCells[j]);
				TryAddSideShake(matchInfo.matchCells[j].pos);
			}

			_commander.AddCommand(new MatchCmd(matchInfo, tmpScore));
			_currCheckMatchCells.Clear();
		}
		StartSideEliminate();
		StartSideShake();
	}

	/// <summary>
	/// The color that gets hit is the other element's color. Without any match, both cells are
	/// eliminated silently first and the color command gets both elements. With matches, one
	/// command targets that color from the color bomb's position and also carries the matches.
	/// </summary>
	private void EliminateColorAndOther(CellModel colorCell, CellModel otherCell, SwapablePair pair)
	{
		ElementColor color = otherCell.element.color;

		List<MatchInfo> matchInfos = new List<MatchInfo>();
		if (pair.activeMatchInfo != null)
		{
			matchInfos.Add(pair.activeMatchInfo);
		}
		if (pair.passiveMatchInfo != null)
		{
			matchInfos.Add(pair.passiveMatchInfo);
		}

		// Track the jam
		CellModel jamSourceCell = hasJamInCells(new CellModel[] { colorCell, otherCell });

		// Hack for throw exception:
		ElementModel colorModel = colorCell.element;
		ElementModel otherModel = otherCell.element;

		if (matchInfos.Count == 0)
		{
			// This case may occur more then once in a round, e.g. 2 cross complexes were removed from outside.
			// This may cause the other element to be removed before color complex element.
			EliminateCell(colorCell, ElimSource.ColorBomb, true, jamSourceCell);
			EliminateCell(otherCell, ElimSource.ColorBomb, true, jamSourceCell);

			_commander.AddCommand(new ElimColorCmd(colorModel, otherModel));
		}
		else
		{
			_commander.AddCommand(new ElimColorCmd(colorModel.row, colorModel.col, color, false, matchInfos));
		}
	}

	/// <summary>
	/// Both bombs are removed silently and the queued side eliminations run. The color-color effect
	/// is then queued and the achievement check runs.
	/// </summary>
	private void EliminateColorAndColor(CellModel colorCell1, CellModel colorCell2)
	{
		CellModel jamSourceCell = hasJamInCells(new CellModel[] { colorCell1, colorCell2 });

		// Hack for throw exception:
		ElementModel colorModel1 = colorCell1.element;
		ElementModel colorModel2 = colorCell2.element;

		EliminateCell(colorCell1, ElimSource.Undefined, true, jamSourceCell);
		EliminateCell(colorCell2, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();
		_commander.AddCommand(new ElimColorColorCmd(colorModel1, colorModel2));

		QuabeRex.Singleton<UnitySocial>.Instance.TryGotSwitchColorAndColorAchievement();
	}

	public void EliminateColorAndColorMagicMirror(MatchInfo info)
	{
		StartSideEliminate();
		_commander.AddCommand(new ElimColorColorCmd(info));
	}

	/// <summary>
	/// EliminateSwap also uses this for square-with-striped swaps. Both elements are captured
	/// before their cells are eliminated silently, and the combined effect is queued after the side
	/// eliminations.
	/// </summary>
	private void EliminateStripedAndStriped(CellModel cell1, CellModel cell2)
	{
		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		// Hack for throw exception:
		ElementModel em1 = cell1.element;
		ElementModel em2 = cell2.element;

		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);
		EliminateCell(cell2, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();
		_commander.AddCommand(new ElimStripedStripedCmd(em1, em2));
	}

	/// <summary>
	/// EliminateSwap also uses this for cross-with-striped swaps; the jam source cell is passed on
	/// to the effect.
	/// </summary>
	private void EliminateSquareAndStriped(CellModel cell1, CellModel cell2)
	{
		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		// Hack for throw exception:
		ElementModel em1 = cell1.element;
		ElementModel em2 = cell2.element;

		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);
		EliminateCell(cell2, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();
		_commander.AddCommand(new ElimSquareStripedCmd(em1, em2, jamSourceCell));
	}

	private void EliminateSquareAndSquare(CellModel cell1, CellModel cell2)
	{
		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		// Hack for throw exception:
		ElementModel em1 = cell1.element;
		ElementModel em2 = cell2.element;

		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);
		EliminateCell(cell2, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();
		// HOP_TYPE picks between ElimSquareSquareNoColorCmd (0) and ElimSquareSquareCmd (1).
		if (GameConfig.HOP_TYPE == 0)
		{
			_commander.AddCommand(new ElimSquareSquareNoColorCmd(em1, em2));
		}
		else if (GameConfig.HOP_TYPE == 1)
		{
			_commander.AddCommand(new ElimSquareSquareCmd(em1, em2));
		}
	}

	private void EliminateCrossAndCross(CellModel cell1, CellModel cell2)
	{
		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		// Hack for throw exception:
		ElementModel em1 = cell1.element;
		ElementModel em2 = cell2.element;

		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);
		EliminateCell(cell2, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();
		// Two crosses use the same command as a HOP_TYPE 0 square pair.
		_commander.AddCommand(new ElimSquareSquareNoColorCmd(em1, em2));
	}

	/// <summary>
	/// The normal element's matches are eliminated first. The square bomb cell (cell1) is then
	/// removed silently, and its explosion of power 1 is queued in the HOP_TYPE variant.
	/// </summary>
	private void EliminateSquareAndNormal(CellModel cell1, CellModel cell2, SwapablePair pair)
	{
		List<MatchInfo> matchInfos = new List<MatchInfo>();
		if (pair.activeMatchInfo != null)
		{
			matchInfos.Add(pair.activeMatchInfo);
		}
		if (pair.passiveMatchInfo != null)
		{
			matchInfos.Add(pair.passiveMatchInfo);
		}

		ModelBinder.OnPropChanged("OnSwitchMatch", matchInfos);
		EliminateMatches(matchInfos);

		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		// Hack for throw exception
		ElementModel em1 = cell1.element;

		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();

		if (GameConfig.HOP_TYPE == 0)
		{
			_commander.AddCommand(new ElimSquareNoColorCmd(em1, 1));
		}
		else if (GameConfig.HOP_TYPE == 1)
		{
			_commander.AddCommand(new ElimSquareCmd(em1, 1));
		}
	}

	/// <summary>
	/// Follows the same pattern as a square with a normal element; a striped command is queued for
	/// HOP_TYPE 0.
	/// </summary>
	private void EliminateStripedAndNormal(CellModel cell1, CellModel cell2, SwapablePair pair)
	{
		List<MatchInfo> matchInfos = new List<MatchInfo>();
		if (pair.activeMatchInfo != null)
		{
			matchInfos.Add(pair.activeMatchInfo);
		}
		if (pair.passiveMatchInfo != null)
		{
			matchInfos.Add(pair.passiveMatchInfo);
		}

		ModelBinder.OnPropChanged("OnSwitchMatch", matchInfos);
		EliminateMatches(matchInfos);

		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		ElementModel em1 = cell1.element;
		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);

		StartSideEliminate();
		if (GameConfig.HOP_TYPE == 0)
		{
			_commander.AddCommand(new ElimStripedCmd(em1));
		}
	}

	private void EliminateCrossAndNormal(CellModel cell1, CellModel cell2, SwapablePair pair)
	{
		List<MatchInfo> matchInfos = new List<MatchInfo>();
		if (pair.activeMatchInfo != null)
		{
			matchInfos.Add(pair.activeMatchInfo);
		}
		if (pair.passiveMatchInfo != null)
		{
			matchInfos.Add(pair.passiveMatchInfo);
		}

		ModelBinder.OnPropChanged("OnSwitchMatch", matchInfos);
		EliminateMatches(matchInfos);

		CellModel jamSourceCell = hasJamInCells(new CellModel[] { cell1, cell2 });

		// Hack for throw exception
		ElementModel em1 = cell1.element;
 
		EliminateCell(cell1, ElimSource.Undefined, true, jamSourceCell);
		
		StartSideEliminate();
		// A cross with a normal element gives a colorless square explosion of power 2.
		_commander.AddCommand(new ElimSquareNoColorCmd(em1, 2));
	}

	private void EliminateFishAndOther(CellModel fishCell, CellModel otherCell)
	{
	}

	public bool TriggerBombByClick(CellModel cell)
	{
		// Only square, cross, vertical and horizontal bombs can be set off by tapping.
		if (cell == null || !cell.HasElement() || !cell.element.isBomb)
		{
			return false;
		}

		if (!cell.element.isSquareBomb && !cell.element.isCrossBomb
		    && !cell.element.isVerticalBomb && !cell.element.isHorizontalBomb)
		{
			return false;
		}

		CellModel jamSourceCell = hasJamInCells(new CellModel[]{cell});

		ElementModel em1 = cell.element;
		BombType bombType = (BombType)em1.subType;
		// Not silent, so the bomb's own explosion command is queued. The tap then costs one move
		// and starts the round as a swap would.
		EliminateCell(cell, ElimSource.Undefined, false, jamSourceCell);

		StartSideEliminate();

		_level.moves--;
		_roundInfo.isSwapDoneThisRound = true;
		isStable = false;

		return true;
	}

	/// <summary>
	/// Removes the obstacle from the cell, sets its hp to 0 and queues its disappearance, with no
	/// score or target credit.
	/// </summary>
	private void ObstacleDisappear(CellModel cellModel)
	{
		if (cellModel == null)
		{
			return;
		}
		ObstacleModel item = cellModel.obstacle;
		cellModel.RemoveObstacle();
		if (item != null)
		{
			item.hp = 0;
			_commander.AddCommand(new ObstacleDisappearCmd(item));
		}
	}

	/// <summary>
	/// Removes the element from the cell, sets its hp to 0 and queues its elimination, with no
	/// score or target credit.
	/// </summary>
	public void ElementDisappear(CellModel cellModel)
	{
		if (cellModel == null)
		{
			return;
		}
		ElementModel item = cellModel.element;
		cellModel.RemoveElement();
		if (item != null)
		{
			item.hp = 0;
			_commander.AddCommand(new ElimElementCmd(item));
		}
	}

	/// <summary>
	/// Each source flag present adds a requirement: a match needs isElimByMatchElimDown, a bomb or
	/// firework needs isElimByBomb, and a side hit needs isSideElimByMatch. Sources without these
	/// flags always pass.
	/// </summary>
	private bool CanBreakObstacle(ElimSource source, ObstacleModel obstacleModel)
	{
		// match
		if (source.Has(ElimSource.Match))
		{
			if (!obstacleModel.isElimByMatchElimDown)
			{
				return false;
			}
		}

		// bomb
		if (source.Has(ElimSource.Bomb) || source.Has(ElimSource.FireWork))
		{
			if (!obstacleModel.isElimByBomb)
			{
				return false;
			}
		}

		// by side eliminate
		if (source.Has(ElimSource.Side))
		{
			if (!obstacleModel.isSideElimByMatch)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A dead obstacle scores 0 and nothing happens. Otherwise the cell breaks it, and a pretzel
	/// that dies on a road node lets the ship check the road. Targets are credited only while still
	/// needed (otherwise -1 is passed to the command), and the score is returned by obstacle type.
	/// </summary>
	private int BreakObstacle(ObstacleModel obstacle, bool isCollect = true)
	{
		CellModel itemCell = _grid.GetCellAt(obstacle.row, obstacle.col);

		// The obstacle may be removed by itself and not DEAD.
		if (obstacle.isDead)
		{
			return 0;
		}

		itemCell.BreakObstacle();

		if (itemCell.HasRoadNode() && obstacle.isDead && obstacle.type == ObstacleType.Pretzel)
		{
			CheckFairy();
		}

		int clearObstacleAmount = -1;
		// add targets
		if (isCollect && _level.CheckThenGetRemainNumOfTarget(ItemType.Obstacle, (int)obstacle.type, ElementColor.None) > 0)
		{
			clearObstacleAmount = _level.TryAddElimItemToTargets(ItemType.Obstacle, (int)obstacle.type, ElementColor.None);
		}
		_commander.AddCommand(new BreakObstacleCmd(obstacle, clearObstacleAmount));

		switch (obstacle.type)
		{
			case ObstacleType.Bubble:
				return CommonConfig.Bubble;
			case ObstacleType.Pretzel:
				return CommonConfig.Pretzel;
			default:
				return 0;
		}
	}

	private void CheckFairy()
	{
		ElementFairy ship = LevelController.Current.currGridView.GetShip();
		if (ship == null)
		{
			return;
		}
		ship.OnRoadCleaned();
	}

	/// <summary>
	/// Bomb and firework sources need a bomb-eliminable element. Side hits need a side-eliminable
	/// element, and a lock or umbrella must also match the side source's color.
	/// </summary>
	private bool CanEliminateElement(ElimSource source, ElementModel model, SideElimData data)
	{
		if (source.Has(ElimSource.Bomb) || source.Has(ElimSource.FireWork))
		{
			if (!model.isElimByBomb)
			{
				return false;
			}
		}

		if (source.Has(ElimSource.Side))
		{
			if (!model.isSideElimByMatch)
			{
				return false;
			}

			if (model.type == ElementType.Lock && model.color != data.color)
			{
				return false;
			}
			if (model.type == ElementType.Umbrella && !model.umbrellaColors.Contains(data.color))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Applies one hit, then reacts only when shouldCheckTrigger holds, that is, when the element
	/// died or is a square bomb. It walks every cell the element covers to update cells, spread
	/// jam, touch mice and gather covering additions and side neighbours. It then credits targets,
	/// queues the type-specific command unless silent, crushes additions, queues side eliminations
	/// and runs type-specific follow-ups. Returns the score from crushed additions.
	/// </summary>
	private int EliminateElement(ElementModel element, CellModel jamSourceCell, bool elimSilently, ElimSource source, SideElimData sideElimData)
	{
		bool matchSource = source.Has(ElimSource.Match);
		bool colorComplexSource = source.Has(ElimSource.ColorBomb);
		bool magicSpoonSource = source.Has(ElimSource.Spoon);

		// The element may be removed from by itself and not DEAD. It will be dead when cell updating.
		if (element.isDead)
		{
			return 0;
		}

		// HACK: rules like Cottoncandy/Lock/Swapable/Ice/Waffle/Clip, having more then one cell in range, will be eliminated silently in the same flow, but we need to know where it be eliminated first.
		if (!element.notElim)
		{
			element.Eliminate();
		}

		bool shouldCheckTrigger = (element.isDead || element.isSquareBomb);
		int score = 0;

		bool collectSilently = true;
		switch (element.type) 
		{
			case ElementType.Stone:
				element.isSideElimByMatch = true;
				break;

			// Buttons, alternaters, tables and fireworks count toward targets only when the hit
			// finishes them.
			case ElementType.Button:
			case ElementType.Alternater:
			case ElementType.Table:
			case ElementType.FireWork:
				collectSilently = shouldCheckTrigger;
				break;

			default:
				break;
		}

		if (!matchSource || (element.isFlyMob && shouldCheckTrigger))
		{
			AddScore(score);
			score = 0;
		}

		// got the 1x1 cell to update view and judge if pass elimination.
		HashSet<AdditionModel> coveringAdditions = new HashSet<AdditionModel>();
		HashSet<CellModel> sideElimCells = new HashSet<CellModel>();
		GridRange range = element.range;

		bool hasRoad = false;
		for (int r = range.minRow; r <= range.maxRow; r++)
		{
			for (int c = range.minCol; c <= range.maxCol; c++)
			{
				CellModel cell = _grid.GetCellAt(r, c);

				// A multi-cell element covers several cells; cells in its range that hold a
				// different element are skipped.
				if (element != cell.element)
				{
					continue;
				}

				cell.OnEliminateElement();
				hasRoad |= cell.HasRoadNode();

				if (shouldCheckTrigger)
				{
					//该元素对应的addition响应
					if (cell.HasAddition() && !coveringAdditions.Contains(cell.addition))
					{
						coveringAdditions.Add(cell.addition);
					}

					// jam and elim at the same time
					if (jamSourceCell != null && jamSourceCell.hasJam && element.isMatchElement && !cell.hasJam)
					{
						SprawlJam(cell, 0f);
					}
				}

				if (cell.HasCollection() && cell.collectionModel.type == CollectionType.Mice)
				{
					_miceHelper.MouseTouched(new MouseModel(cell.collectionModel, cell), magicSpoonSource);
				}

				// Only match elements and color bombs spread side eliminations, and only to side
				// neighbours outside the element's own range.
				if (element.isMatchElement || element.isColorBomb)
				{
					for (int i = 0, n = Engine.SIDE_DIRECTIONS.Length; i < n; i++)
					{
						int nextRow = (int)Engine.SIDE_DIRECTIONS[i].y + cell.row;
						int nextCol = (int)Engine.SIDE_DIRECTIONS[i].x + cell.col;
						if (!range.Contains(nextRow, nextCol))
						{
							CellModel sideCell = _grid.GetActiveCellAt(nextRow, nextCol);
							if (sideCell != null && !sideElimCells.Contains(sideCell))
							{
								sideElimCells.Add(sideCell);
							}
						}
					}
				}
			}
		}

		int clearElementAmount = -1;
		if (collectSilently && _level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)element.type, element.color) > 0)
		{
			//飞入特效在这
			clearElementAmount = _level.TryAddElimItemToTargets(ItemType.Element, (int)element.type, element.color);
			Element elementView = LevelController.Current.currGridView.GetElement(element);
			elementView.ShowCollectAnim(clearElementAmount);
		}

		if (!elimSilently)
		{
			float delay = 0f;
			BaseCommand comm = null;
			switch (element.type)
			{
				// Fairy
				case ElementType.Fairy:
					comm = SailingCmd.Check();
					break;

				// Lock
				case ElementType.Lock:
					comm = new ElimLockCmd(element, clearElementAmount);
					break;

				// Bomb
				case ElementType.Bomb:
					// For bombs the command depends on the subtype, and magic-mirror colored bombs
					// use the striped command. A 2x2 big bomb explodes only once its hp reaches 0;
					// before that its view is refreshed. Any bomb marks isAnyBombExploded for the
					// round log.
					BombType bombType = (BombType)element.subType;
					if (element.color == ElementColor.MagicMirror)
					{
						comm = new ElimStripedCmd(element);
					}
					else if (bombType == BombType.Horizontal || bombType == BombType.Vertical)
					{
						comm = new ElimStripedCmd(element);
					}
					else if (bombType == BombType.Square)
					{
						if (GameConfig.HOP_TYPE == 0)
						{
							comm = new ElimSquareNoColorCmd(element, 1);
						}
						else if (GameConfig.HOP_TYPE == 1)
						{
							comm = new ElimSquareCmd(element, 1);
						}
					}
					else if (bombType == BombType.Color)	
					{
						comm = new ElimColorCmd(element);
					}
					else if (bombType == BombType.Cross)
					{
						comm = new ElimSquareNoColorCmd(element, 2);
					}
					else if (bombType == BombType.BigBomb2x2)
					{
						if (element.hp == 0)
						{
							comm = new ElimColorColorCmd(element);
						}
						else
						{
							Element elemView = LevelController.Current.currGridView.GetElement(element);
							elemView.UpdateView();
						}
					}
					_roundInfo.isAnyBombExploded = true;
					break;

				// FireWork
				case ElementType.FireWork:
					comm = new ElimFireWorkCmd(element, clearElementAmount, _sharedFireWorkFinders);
					break;

				// Fish
				case ElementType.Fish:
					comm = new ElimFishCmd(element, _sharedFishFinders);
					break;

				case ElementType.AddStep:
					comm = new ElimAddStepElemCmd(element);
					break;

				case ElementType.Button:
					comm = new ElimButtonElemCmd(element, clearElementAmount);
					break;

				case ElementType.EndlessWell:
					comm = new ElimEndlessWallCmd(element);
					break;

				case ElementType.Alternater:
					comm = new ElimAlternatorCmd(element, clearElementAmount);
					break;

				case ElementType.Umbrella:
					comm=new ElimUmbrellaCmd(element, sideElimData.color);
					break;

				default:
					comm = new ElimElementCmd(element, clearElementAmount);
					break;
			}
			if (comm != null)
			{
				_commander.AddCommand(comm, delay);
			}
		}

		// A covering addition dies with the element when it is elimOnUpDead and the element is a
		// match element, a bomb, or side-eliminable with an addition that allows side elimination
		// from above.
		foreach (var adition in coveringAdditions)
		{
			if (adition.isElimOnUpDead)
			{
				if (element.isMatchElement || (element.isSideElimByMatch && adition.isElimBySideElimUp) || element.isBomb)
				{
					int additionScore = CrushAddition(adition);
					AddScore(additionScore);
					score += additionScore;
				}
			}
		}

		// side eliminate
		if (sideElimCells.Count > 0)
		{
			SideElimData data = new SideElimData(element.color);
			foreach (CellModel cell in sideElimCells)
			{
				bool isElimBySide = false;
				// Matches and color bombs use each neighbour's side-by-match rule, and other
				// sources use its side-by-point rule. Cells in the current match or already queued
				// are skipped.
				if (matchSource || colorComplexSource)
				{
					isElimBySide = cell.isSideElimByMatch;
				}
				else
				{
					isElimBySide = cell.isSideElimByPoint;
				}

				if (isElimBySide && !_currCheckMatchCells.Contains(cell) && !_sideElimCells.Contains(cell))
				{
					_sideElimCells.Add(cell);
					_sideElimSourceData.Add(data);
				}
			}
		}

		if (shouldCheckTrigger)
		{
			// During jamming time, a dying bomb flies its cash reward from its position scaled by
			// 1.14; otherwise the type-specific effects run.
			if (LevelController.Current.PlayStep == LevelPlayStep.JammingTime && element.type == ElementType.Bomb)
			{
				int reward = CommonConfig.GetBombReward(element.subType);
				_commander.AddCommand(new FlyingCashCmd(reward, 1.14f * new Vector3(element.col, element.row)));
			}
			// honey judge
			else if (element.type == ElementType.HoneyJar)
			{
				_commander.AddCommand(new SplashHoneyCmd(element));
			}
			else if (element.type == ElementType.CottonCandy)
			{
				_roundInfo.isCottonEliminated = true;
				LevelController.Current.currGridView.UpdateCornerItemViews(new GridRange(element.row, element.col, 1, 1));
			}
            else if (element.type == ElementType.WaterPot)
            {
                LevelController.Current.level.currentGrid.water.SetWaterOffset(-1);
            }
			else if (element.isJelly)
			{
				_comboElimCount++;
				LevelController.Current.currGridView.CollectNormalElement(element.color);
			}
			
			else if (element.isAntiqueBox)
			{
				CellModel cell = _grid.GetCellAt(element.row, element.col);
				if (cell.HasCollection() && cell.collectionModel.type == CollectionType.Antique)
				{
					cell.ReleaseCollection();
				}
			}

			if (hasRoad)
			{
				if (element.isCottonCandy || element.isWaffle)
				{
					CheckFairy();
				}
			}
		}
		return score;
	}

	/// <summary>
	/// Dead additions, and ice layers on a filled cell, are left alone and score 0. Otherwise the
	/// cell crushes the addition, and the ship checks the road if it died on a road node. Targets
	/// are credited when isCollect is set, the command is queued, and honey returns its score.
	/// </summary>
	private int CrushAddition(AdditionModel addition, bool isCollect = true)
	{
		CellModel itemCell = _grid.GetCellAt(addition.row, addition.col);

		// The addition may be removed from by itself and not DEAD.
		if (addition.isDead)
		{
			return 0;
		}

		// Prevent the poison can be eiminated while it filled.
		if (addition.isIceLayer && itemCell.isFill)
		{
			return 0;
		}

		itemCell.CrushAddition();
		if (itemCell.HasRoadNode() && addition.isDead)
		{
			CheckFairy();
		}

		int clearAdditionAmount = -1;
		if (isCollect)
		{
			clearAdditionAmount = _level.TryAddElimItemToTargets(ItemType.Addition, (int)addition.type, ElementColor.None);
		}

		_commander.AddCommand(new CrushAdditionCmd(addition, clearAdditionAmount));

		switch (addition.type)
		{
			case AdditionType.Honey:
				return CommonConfig.Honey;
			default:
				return 0;
		}
	}


	public void OnCleanCollectionModel(CollectionModel model)
	{
		_commander.AddCommand(new OnCollectionCleanedCmd(model), 0, true);
	}

	/// <summary>
	/// Registers a shake on each neighbour in sideDirs (the four sides by default), pushing away
	/// from startPos and then back.
	/// </summary>
	public void TryAddSideShake(GridPosition startPos, Vector2[] sideDirs = null, float magnitude = 0.1f, float time = 0.2f)
	{
		if (sideDirs == null)
		{
			sideDirs = SIDE_DIRECTIONS;
		}
		for (int i = 0, n = sideDirs.Length; i < n; i++)
		{
			var dir = sideDirs[i];
			CellModel cell = _grid.GetActiveCellAt(
				startPos.row + (int)dir.y,
				startPos.col + (int)dir.x);

			TryShakeElementOnCell(cell,
				new ElementShakeInfo(dir, time, magnitude),
				new ElementShakeInfo(-dir, time, -magnitude));
		}
	}

    public void TryShakeElementOnCell(CellModel cell, params ElementShakeInfo[] shakeInfos)
    {
        // Only cells that forbid receiving, have no obstacle and are not already registered in
        // this batch are added.
        if (cell != null && cell.isForbidReceive && !cell.HasObstacle() && !_sideShakeCells.ContainsKey(cell))
        {
            _sideShakeCells.Add(cell, shakeInfos);
        }
    }

	public void PlayShakeSquareEffect(GridPosition pos)
	{
		// Only one square shake command runs at a time.
		if (SquareElementShakeCmd.isCommandActive)
		{
			return;
		}

		_commander.AddCommand(new SquareElementShakeCmd(pos));
	}

	public void StartSideShake()
	{
		// Shakes elements that can move, are alive, are standing still and are not already
		// shaking, then clears the batch.
		foreach (var kvp in _sideShakeCells)
		{
			ElementModel elem = kvp.Key.element;
			if (elem != null && elem.isMovable && !elem.isDead && !elem.isMoving)
			{
				Element elemView = currGridView.GetElement(elem);
				if (!elemView.isElementShaking)
				{
					elemView.ShakeSlightly(kvp.Value);
				}
			}
		}
		_sideShakeCells.Clear();
	}

	/// <summary>
	/// Builds a description of every cell whose element's stored position differs from the cell's
	/// own position.
	/// </summary>
	public void PrintCellsWithBadElem()
	{
		string log = string.Empty;
		var cells = _grid.cells;
		for (int i = 0; i < cells.Count; i++)
		{
			var row = cells[i];
			for (int j = 0; j < row.Count; j++)
			{
				if (row[j] != null && row[j].element != null)
				{
					ElementModel elem = row[j].element;
					if (elem.position != row[j].pos)
					{
						log += string.Format("-> Cell({0}, {1}) with bad elem({2}, {3})", row[j].row, row[j].col, elem.row, elem.col);
					}
				}
			}
		}
		if (log.Length > 0)
		{
		}
	}

	/// <summary>
	/// First drops arrived commands from the front of each generator's list, so only in-flight ones
	/// remain. Then each tail cell is walked back along prev, and every cell that can receive gets
	/// an element from behind or from its generator. Cells that cannot be fed that way are
	/// collected and tried for a diagonal flank slide after all chains. Before each move is queued,
	/// the source cell is reopened and the target reserved.
	/// </summary>
	private void NewMoveElements()
	{
		var enumerator = _newElems.GetEnumerator();
		while (enumerator.MoveNext())
		{
			var kvp = enumerator.Current;
			CellModel cell = kvp.Key;
			var cmds = _newElems[cell];
			while (cmds.Count > 0)
			{
				if (cmds[0].isGenCellArrived)
				{
					cmds.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
		}

		// The counter is shared across all chains; more than 10000 steps logs an error and ends
		// the current chain.
		int softTimeoutCounter = 0;
		if (_cellsWaitingForFlank.Count > 0)
		{
			_cellsWaitingForFlank.Clear();
		}
		List<CellModel> tails = _grid.tails;
		for (int i = 0; i < tails.Count; i ++)
		{
			CellModel currCell = tails[i];
			CellModel prevCell = null;
			CellModel nextCell = null;

			// Fill from next
			if (currCell.isFill)
			{
				nextCell = _grid.GetActiveCellByDirection(currCell.row, currCell.col, currCell.direction);
			}

			for (; currCell != null && currCell.enable; currCell = prevCell)
			{
				if (softTimeoutCounter++ > 10000)
				{
					MTDebug.LogError("dead loop New Move Elements");
					break;
				}

				MoveElementInfo info = null;

				// Get next prev
				prevCell = currCell.prev;
				
				// If our model says the cell is empty...
				if (currCell.isAllowReceive)
				{
					if (info == null)
					{
						info = NewFindPrevMovableElement(currCell, prevCell);
					}

					if (info != null)
					{
						Element elementView = null;
						if (info.generatorCell != null)
						{
							elementView = CreateNewElementView(info);
						}
						else
						{
							CellModel prevCellModel = _grid.GetCellAt(info.element.row, info.element.col);
							prevCellModel.AllowToReceive();
							elementView = currGridView.GetElement(info.element);
						}
						info.targetCell.WaitToReceive();
						MoveElement(elementView, info);
					}
				}

				// Update the next cell
				nextCell = currCell;
			}
		}

		for (int i = 0; i < _cellsWaitingForFlank.Count; i++)
		{
			CellModel cell = _cellsWaitingForFlank[i];
			MoveElementInfo info = FindFlankElement(cell);
			if (info != null)
			{
				CellModel prevCellModel = _grid.GetCellAt(info.element.row, info.element.col);
				prevCellModel.AllowToReceive();
				Element elementView = currGridView.GetElement(info.element);
				info.targetCell.WaitToReceive();
				MoveElement(elementView, info);
			}
		}
	}

	/// <summary>
	/// With no prev, a generator not blocked by its border makes a new element, and a null from
	/// GenerateOneElement means no move. A cell without a usable generator waits for a flank slide.
	/// With a prev that is not already reserved, a blocking cell or border sends the target to the
	/// flank list, and a live, unlocked, movable element moves down. A reserved prev yields nothing
	/// this frame.
	/// </summary>
	private MoveElementInfo NewFindPrevMovableElement(CellModel targetCell, CellModel prevCell)
	{
		MoveElementInfo info = null;
		CellModel c = prevCell;
		if (c == null)
		{
			CellModel currCell = targetCell;
			if (currCell.HasGenerator() && !_grid.IsBorderBlock(currCell, false))
			{
				ElementModel generated = _level.GenerateOneElement(currCell);
				if (generated != null)
				{
					info = new MoveElementInfo(generated, targetCell, currCell.direction);
					info.generatorCell = currCell;
				}
			}
			else
			{
				_cellsWaitingForFlank.Add(currCell);
			}
		}
		else
		{
			// Not waitting, normally handle this case
			if (!c.isWaitReceive)
			{
				if (c.isBlockMove || _grid.IsBorderBlock(c, targetCell))
				{
					_cellsWaitingForFlank.Add(targetCell);
				}
				else if (c.moveable && !c.element.isDead && !c.isDropLocked)
				{
					info = new MoveElementInfo(c.element, targetCell, c.direction);
				}
			}
		}
		return info;
	}

	private MoveElementInfo NewFindNextMovableElement(CellModel targetCell, CellModel nextCell)
	{
		// A heavy, unlocked element in the next cell moves back into targetCell, against the flow.
		if (nextCell != null && nextCell.moveable && nextCell.element.isHeavy && !nextCell.isDropLocked)
		{
			MoveElementInfo info = new MoveElementInfo(nextCell.element, targetCell, targetCell.direction * -1);
			return info;
		}
		return null;
	}

	public void OnCameraMoveBegan()
	{
	}

	public void StartMouseMoveCmd(MouseModel mouse)
	{
		// A mouse whose from and to cells are the same gets the move-back command.
		if (mouse.fromCell == mouse.toCell)
		{
			_commander.AddCommand(new MouseMoveBackCmd(mouse, _miceHelper));
		}
		else
		{
			_commander.AddCommand(new MouseMoveCmd(mouse, _miceHelper));
		}
	}

	private void UpdateBeforeTemporaryStable()
	{
		// Mice
		if (_miceHelper != null)
		{
			// The mice update runs every frame of a round, before the stability checks.
			_miceHelper.Update();
		}
	}

	private void CheckRoadLight()
	{
		Grid viewLayer = LevelController.Current.currGridView;
		viewLayer.CheckRoadLight();
	}

	/// <summary>
	/// Predicate used by GetActiveCells and GetAdjacentCells; passing null there keeps every cell.
	/// </summary>
	public delegate bool CellFilter(CellModel cell);
}
