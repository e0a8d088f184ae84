/*
 * Holds the state of one play of a level built from a LevelConfig: moves, stars, score, targets,
 * and the grids and generators of one chosen seed. The constructor picks the seed, builds grids
 * and generators, adjusts dynamic targets to what the grids hold, and queues fly-mob colours. The
 * moves, stars and score setters report each change through ModelBinder. The target methods match
 * an item to a target by type, subType and colour. SetCurrentGrid must be called before
 * GenerateElement, which reads cells from the current grid, and _currGrid stays null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class LevelModel
{
	public int id;

	public int seedId;

	public bool isShowDirection;

	public bool keepBombsToNextBoard;

	public List<TargetModel> targets;

	public Dictionary<ElementColor, int> confUnmatchColors;

	public List<GridModel> grids;

	public List<PropsType> _propsInLvList;

	public const string MOVES_LESSTHAN_CLOCK = "Moves_Lessthan_Clock";

	/// <summary>
	/// At -1, moves can never fall below it, so Moves_Lessthan_Clock stays silent until a higher
	/// value is set. GenerateOneElement also writes it into the subType of each generated clock.
	/// </summary>
	public int maxClockCountDownNumber = -1;

	private int _moves;

	private int _stars;

	private int _score;

	/// <summary>
	/// Latches once moves first drop below maxClockCountDownNumber, so the event fires at most once
	/// for the model.
	/// </summary>
	private bool _movesLessThanMaxClockCount;

	private GridModel _currGrid;

	private List<GeneratorModel> generators;

	private GeneratorModel giftGenerator;

	public LevelGenerateWeightModel levelGeneratorModels;

	private ItemGeneratorManager _itemGeneratorManager;

	public FishTargetFinderModel fishTargetModel;

	/// <summary>
	/// Colours queued by the constructor and taken from the front by CreateFlyMob.
	/// </summary>
	private List<ElementColor> flyMobCreateList;

	private int _originalMoves;

	public ItemGeneratorManager ItemGeneratorManager
	{
		get
		{
			return _itemGeneratorManager;
		}
	}

	/// <summary>
	/// Hands out the queued colours one at a time, removing each one. Once the queue is empty it
	/// returns None.
	/// </summary>
	public ElementColor CreateFlyMob()
	{
		ElementColor result = ElementColor.None;
		if (flyMobCreateList != null && flyMobCreateList.Count > 0)
		{
			result = flyMobCreateList[0];
			flyMobCreateList.RemoveAt(0);
		}
		return result;
	}

	public int moves
	{
		get
		{
			return _moves;
		}
		set
		{
			// Values above 99 are stored as 99. For example, 120 becomes 99.
			int num = Mathf.Min(value, 99);
			if (_moves != num)
			{
				int moves = _moves;
				_moves = num;
				// The instant view event goes out only when moves go down, such as 10 to 9. A rise
				// from 9 to 14 sends only the ModelBinder change.
				if (moves > _moves)
				{
					EventManager.ExecuteEvent(LevelTopBar.LEVEL_MOVES_VIEW_UPDATE_INSTANT, _moves);
				}
				ModelBinder.OnPropChanged(ModelPropKey.LevelMoves.ToString(), _moves);
				// For example, with maxClockCountDownNumber 5, going from 5 to 4 raises the event,
				// and later drops do not raise it again.
				if (_moves < maxClockCountDownNumber && !_movesLessThanMaxClockCount)
				{
					_movesLessThanMaxClockCount = true;
					EventManager.ExecuteEvent("Moves_Lessthan_Clock");
				}
			}
		}
	}

	public int originalMoves
	{
		get
		{
			return _originalMoves;
		}
	}

	public int costMoves
	{
		get
		{
			// For example, 30 original and 22 left gives 8. Moves added above the start give a
			// negative value, so 30 and 35 gives -5.
			return _originalMoves - _moves;
		}
	}

	public int stars
	{
		get
		{
			return _stars;
		}
		set
		{
			if (_stars != value)
			{
				_stars = value;
				ModelBinder.OnPropChanged(ModelPropKey.LevelStars.ToString(), _stars);
			}
		}
	}

	public int score
	{
		get
		{
			return _score;
		}
		set
		{
			if (_score != value)
			{
				_score = value;
				ModelBinder.OnPropChanged(ModelPropKey.LevelScore.ToString(), _score);
			}
		}
	}

	public GridModel currentGrid
	{
		get
		{
			return _currGrid;
		}
	}

	public bool isComplete
	{
		get
		{
			for (int i = 0; i < targets.Count; i++)
			{
				if (!targets[i].isComplete)
				{
					return false;
				}
			}
			// A level with no targets never counts as complete.
			return targets.Count > 0;
		}
	}

	public LevelModel(LevelConfig conf, int seedId = 0)
	{
		id = conf.id;
		// Sets the field directly, so construction neither clamps to 99 nor raises events.
		_moves = conf.moves;
		_originalMoves = moves;
		_stars = 0;
		_score = 0;
		isShowDirection = conf.isShowDirection;
		keepBombsToNextBoard = conf.keepBombsToNextBoard;
		targets = new List<TargetModel>(conf.targets.Count);
		for (int i = 0; i < conf.targets.Count; i++)
		{
			// Targets whose type is 0 are dropped, so indices into targets can differ from those
			// in conf.targets.
			if (conf.targets[i].type != 0)
			{
				targets.Add(new TargetModel(conf.targets[i]));
			}
		}
		_propsInLvList = conf._propInLvList;
		SeedConfig seedConfig = null;
		// The last seed whose id matches wins. If none matches, the first seed is used, and seedId
		// records the seed actually taken.
		for (int j = 0; j < conf.seeds.Count; j++)
		{
			if (conf.seeds[j].seedId == seedId)
			{
				seedConfig = conf.seeds[j];
			}
		}
		if (seedConfig == null)
		{
			seedConfig = conf.seeds[0];
		}
		this.seedId = seedConfig.seedId;
		List<GridConfig> grids = seedConfig.grids;
		this.grids = new List<GridModel>(grids.Count);
		// The same weight model is also handed to the AI singleton.
		if (seedConfig.levelGenerator != null)
		{
			levelGeneratorModels = new LevelGenerateWeightModel(seedConfig.levelGenerator);
			QuabeRex.Singleton<AI>.Instance.SetLevelGenerate(levelGeneratorModels);
		}
		for (int k = 0; k < grids.Count; k++)
		{
			GridModel gridModel = GridModel.Create(grids[k]);
			gridModel.SetRandomCollection(seedConfig.collR);
			gridModel.ResetCellCollections();
			this.grids.Add(gridModel);
		}
		if (seedConfig.fishTargetFinder != null)
		{
			fishTargetModel = new FishTargetFinderModel(seedConfig.fishTargetFinder);
		}
		if (seedConfig.itemGeneratorManager != null)
		{
			ItemGeneratorFactory itemGeneratorFactory = new ItemGeneratorFactory();
			_itemGeneratorManager = itemGeneratorFactory.CreateItemGeneratorManager(seedConfig.itemGeneratorManager, targets);
		}
		// confUnmatchColors stays null unless the seed's weights are non-empty.
		if (seedConfig.initUnmatchConf != null && seedConfig.initUnmatchConf.colorWeights.Count > 0)
		{
			confUnmatchColors = seedConfig.initUnmatchConf.colorWeights;
		}
		if (seedConfig.generators != null)
		{
			generators = new List<GeneratorModel>();
			for (int l = 0; l < seedConfig.generators.Count; l++)
			{
				GeneratorModel generatorModel = new GeneratorModel(seedConfig.generators[l]);
				generators.Add(generatorModel);
				// If several generators report isGift, the last one becomes giftGenerator.
				if (generatorModel.isGift())
				{
					giftGenerator = generatorModel;
				}
			}
		}
		flyMobCreateList = new List<ElementColor>();
		for (int m = 0; m < targets.Count; m++)
		{
			TargetModel targetModel = targets[m];
			// Dynamic targets add the matching items already in every grid to their requirement.
			if (targetModel.isDynamic)
			{
				for (int n = 0; n < this.grids.Count; n++)
				{
					targetModel.AddNumReq(CountTargetInGrid(targetModel, this.grids[n]));
				}
			}
			// For element targets of subType 105, the pieces already on the grids are subtracted
			// from numReq, which already includes any dynamic increase. The rest are queued as
			// fly-mob colours. For example, numReq 5 with 2 and 1 pieces in two grids queues 2
			// entries. A board holding more than numReq leaves num negative, so nothing is queued.
			if (targetModel.type == ItemType.Element && targetModel.subType == 105)
			{
				int num = targetModel.numReq;
				for (int num2 = 0; num2 < this.grids.Count; num2++)
				{
					num -= CountTargetInGrid(targetModel, this.grids[num2]);
					if (num == 0)
					{
						break;
					}
				}
				for (int num3 = 0; num3 < num; num3++)
				{
					flyMobCreateList.Add(targetModel.color);
				}
			}
		}
		// The list goes through RandomShuffle before CreateFlyMob starts taking from its front.
		flyMobCreateList.RandomShuffle();
	}

	public void CheatWin()
	{
		for (int i = 0; i < targets.Count; i++)
		{
			targets[i].SetCheatWin();
		}
	}

	public string GetRemainTargetStr()
	{
		string text = string.Empty;
		for (int i = 0; i < targets.Count; i++)
		{
			TargetModel targetModel = targets[i];
			// Each target's GetRemain value is followed by a comma, including after the last one.
			// For example, remains of 3 and 0 give "3,0,".
			text = text + targetModel.GetRemain() + ",";
		}
		return text;
	}

	public int GetRemainTargetClimberNum()
	{
		int num = 0;
		for (int i = 0; i < targets.Count; i++)
		{
			TargetModel targetModel = targets[i];
			// Sums the remaining counts of element targets with subType 23 only.
			if (targetModel.type == ItemType.Element && targetModel.subType == 23)
			{
				num += targetModel.GetRemainNum();
			}
		}
		return num;
	}

	public void AddExtraColors()
	{
		for (int i = 0; i < generators.Count; i++)
		{
			GeneratorModel generatorModel = generators[i];
			generatorModel.AddExtraCorlor();
		}
	}

	public void AverageColors()
	{
		for (int i = 0; i < generators.Count; i++)
		{
			GeneratorModel generatorModel = generators[i];
			generatorModel.AverageJellyColor();
		}
	}

	public void SetCurrentGrid(int index)
	{
		// An index out of range leaves the current grid unchanged.
		if (index >= 0 && index < grids.Count)
		{
			_currGrid = grids[index];
		}
	}

	public int GetTargetIndexByItem(ItemType type, int subType, ElementColor color = ElementColor.None)
	{
		for (int i = 0; i < targets.Count; i++)
		{
			TargetModel targetModel = targets[i];
			// The first matching target wins, and -1 means there is no match.
			if (targetModel.EqualItem(type, subType, color))
			{
				return i;
			}
		}
		return -1;
	}

	public TargetModel GetTargetModelByItem(ItemType type, int subType, ElementColor color = ElementColor.None)
	{
		int targetIndexByItem = GetTargetIndexByItem(type, subType, color);
		if (targetIndexByItem < 0)
		{
			return null;
		}
		return targets[targetIndexByItem];
	}

	public int CheckThenGetRemainNumOfTarget(ItemType type, int subType, ElementColor color = ElementColor.None)
	{
		int num = GetTargetIndexByItem(type, subType, color);
		// Element subTypes 2, 101 and 102 with no target of their own fall back to the subType 1
		// target of the same colour. The method returns -1 when neither exists.
		if (num == -1 && type == ItemType.Element && (subType == 2 || subType == 101 || subType == 102))
		{
			num = GetTargetIndexByItem(ItemType.Element, 1, color);
		}
		if (num > -1)
		{
			return targets[num].GetRemainNum();
		}
		return -1;
	}

	public int TryAddElimItemToTargets(ItemType type, int subType, ElementColor color = ElementColor.None)
	{
		int num = GetTargetIndexByItem(type, subType, color);
		// Uses the same fallback as CheckThenGetRemainNumOfTarget and counts one elimination on
		// the target found. It returns that target's index, or -1.
		if (num == -1 && type == ItemType.Element && (subType == 2 || subType == 101 || subType == 102))
		{
			num = GetTargetIndexByItem(ItemType.Element, 1, color);
		}
		if (num != -1)
		{
			targets[num].AddNumElim(1);
		}
		return num;
	}

	public bool TryAddReqItemToTargets(ItemType type, int subType, ElementColor color = ElementColor.None)
	{
		int targetIndexByItem = GetTargetIndexByItem(type, subType, color);
		// Only dynamic targets have their requirement raised. A static or missing target returns
		// false.
		if (targetIndexByItem != -1 && targets[targetIndexByItem].isDynamic)
		{
			targets[targetIndexByItem].AddNumReq(1);
			return true;
		}
		return false;
	}

	public bool TryReduceReqItemToTargets(ItemType type, int subType, ElementColor color = ElementColor.None)
	{
		int targetIndexByItem = GetTargetIndexByItem(type, subType, color);
		if (targetIndexByItem != -1 && targets[targetIndexByItem].isDynamic)
		{
			targets[targetIndexByItem].AddNumReq(-1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The cell at bornPos in the current grid needs an enabled generator. Its generatorId is
	/// matched by a linear search over the generators. A missing id logs an error, and the method
	/// then returns null.
	/// </summary>
	public ElementModel GenerateElement(GridPosition bornPos)
	{
		int row = bornPos.row;
		int col = bornPos.col;
		CellModel cellAt = _currGrid.GetCellAt(row, col);
		if (cellAt != null && cellAt.HasGenerator() && cellAt.generatorEnable)
		{
			int generatorId = cellAt.generatorId;
			GeneratorModel generatorModel = null;
			if (generators != null)
			{
				for (int i = 0; i < generators.Count; i++)
				{
					if (generators[i].generatorId == generatorId)
					{
						generatorModel = generators[i];
						break;
					}
				}
			}
			if (generatorModel != null)
			{
				return generatorModel.GenerateElement();
			}
			MTDebug.LogError(string.Format("Generate error. gid:{0}, row:{1}, col:{2}", generatorId, row, col));
		}
		return null;
	}

	public ElementModel GenerateOneElement(CellModel gCell)
	{
		if (_itemGeneratorManager != null)
		{
			// When an item generator manager exists, a disabled cell gives null without falling
			// back to GenerateElement.
			if (gCell.generatorEnable)
			{
				ElementModel elementModel = _itemGeneratorManager.GenerateElementModel(gCell.generatorId, gCell.pos);
				if (elementModel != null && elementModel.type == ElementType.Clock)
				{
					elementModel.subType = maxClockCountDownNumber;
				}
				return elementModel;
			}
			return null;
		}
		return GenerateElement(gCell.pos);
	}

	public void SetupGenerators(bool swapDone, bool startDone)
	{
		if (_itemGeneratorManager != null)
		{
			_itemGeneratorManager.Setup(swapDone, startDone);
		}
	}

	public ElementModel GenerateGiftElement()
	{
		if (giftGenerator == null)
		{
			MTDebug.LogError("The gift generator is NULL. Lv: " + id);
		}
		return giftGenerator.GenerateElement();
	}

	private void CheckColorForCells(GridModel grid)
	{
		GridRange range = grid.range;
		for (int i = range.minRow; i <= range.maxRow; i++)
		{
			for (int j = range.minCol; j <= range.maxCol; j++)
			{
				CellModel cellAt = grid.GetCellAt(i, j);
				// Only available cells whose element can be dyed and has colour 0 get a colour.
				// When every weight is 0, CreateRandomColor gives None, and the element stays
				// colourless.
				if (cellAt == null || !cellAt.available || cellAt.element == null || !cellAt.element.CanDyeing() || cellAt.element.color != 0)
				{
					continue;
				}
				ElementColor color = levelGeneratorModels.CreateRandomColor();
				cellAt.element.color = color;
			}
		}
	}

	private int CountTargetInGrid(TargetModel target, GridModel grid)
	{
		int num = 0;
		// A collection target counts every collection in the grid, whatever its subType. An
		// OutElement target counts 0.
		if (target.type == ItemType.Collection)
		{
			List<CollectionModel> list = grid.collections;
			for (int i = 0; i < list.Count; i++)
			{
				num++;
			}
		}
		else if (target.type != ItemType.OutElement)
		{
			// Cells are scanned from row 0 and column 0 across rowSpan by colSpan. A cell counts
			// when its addition, its element (matching type and colour), or its obstacle matches
			// the target. For a Jam target, a cell counts when CanJam is true.
			for (int j = 0; j < grid.rowSpan; j++)
			{
				for (int k = 0; k < grid.colSpan; k++)
				{
					CellModel cellAt = grid.GetCellAt(j, k);
					if (cellAt != null && (target.type == ItemType.Addition && cellAt.addition != null && target.subType == (int)cellAt.addition.type || (target.type == ItemType.Element && cellAt.element != null && target.subType == (int)cellAt.element.type && target.color == cellAt.element.color) || (target.type == ItemType.Obstacle && cellAt.obstacle != null && target.subType == (int)cellAt.obstacle.type) || (target.type == ItemType.Jam && cellAt.CanJam)))
					{
						num++;
					}
				}
			}
		}
		return num;
	}

	public void OnDestroy()
	{
		// Passes destruction on to the item generator manager when one was built.
		if (_itemGeneratorManager != null)
		{
			_itemGeneratorManager.OnDestroy();
		}
	}
}
