using System.Collections.Generic;

/// <summary>
/// Drops the pieces of a level that has an item generator config. Each generator id may have its
/// own conditions, the others use the common ones (id -1); the condition of highest priority that
/// is met and yields a piece decides. Once the common generator is switched on (in the jamming
/// time at the end), every generator drops plain jellies.
/// </summary>
public class ItemGeneratorManager
{
    public MultiDropMode multiDropMode;

    private ItemGenerateCounter _counter;

    private WeightedItems _weightedItems;

    private Dictionary<int, List<IGenerateCondition>> _conditions = new Dictionary<int, List<IGenerateCondition>>();

    private IGenerateCondition _commonCondition;

    private bool _isCommonEnabled;

    public ItemGeneratorManager(ItemGenerateCounter counter, WeightedItems weightedItems, MultiDropMode multiDropMode)
    {
        _counter = counter;
        _weightedItems = weightedItems;
        this.multiDropMode = multiDropMode;
    }

    public void AddCondition(int generatorId, IGenerateCondition condition)
    {
        List<IGenerateCondition> list;
        if (!_conditions.TryGetValue(generatorId, out list))
        {
            list = new List<IGenerateCondition>();
            _conditions.Add(generatorId, list);
        }
        list.Add(condition);
        list.Sort((a, b) => b.GetPriority().CompareTo(a.GetPriority()));
    }

    public void SetCommonCondition(IGenerateCondition condition)
    {
        _commonCondition = condition;
    }

    public void EnableCommonGenerator()
    {
        _isCommonEnabled = true;
    }

    /// <summary>
    /// Called as each round starts: the round's drop counts restart, the board is counted again and
    /// the conditions are set up.
    /// </summary>
    public void Setup(bool swapDone, bool startDone)
    {
        _counter.ResetRound();
        if (LevelController.Current != null && LevelController.Current.level.currentGrid != null)
        {
            _counter.CountBoard(LevelController.Current.level.currentGrid);
        }
        foreach (List<IGenerateCondition> list in _conditions.Values)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Setup(startDone, swapDone);
            }
        }
        if (_commonCondition != null)
        {
            _commonCondition.Setup(startDone, swapDone);
        }
    }

    public ElementModel GenerateElementModel(int generatorId, GridPosition pos)
    {
        List<IGenerateCondition> conditions;
        if (_isCommonEnabled && _commonCondition != null)
        {
            conditions = new List<IGenerateCondition> { _commonCondition };
        }
        else if (!_conditions.TryGetValue(generatorId, out conditions) && !_conditions.TryGetValue(-1, out conditions))
        {
            return null;
        }
        for (int i = 0; i < conditions.Count; i++)
        {
            IGenerateCondition condition = conditions[i];
            if (!condition.IsConditionMet())
            {
                continue;
            }
            ElementPrototype ep = condition.GenerateElementPrototype(pos);
            if (ep != null)
            {
                _counter.CountGenerated(ep);
                return ep.CreateElementModel();
            }
        }
        return null;
    }

    /// <summary>
    /// The jelly colours of the common drop table with their summed weights.
    /// </summary>
    public Dictionary<ElementColor, int> GetAvailableElementColors()
    {
        Dictionary<ElementColor, int> colors = new Dictionary<ElementColor, int>();
        List<KeyValuePair<ElementPrototype, int>> weights = _weightedItems.elemWeights;
        for (int i = 0; i < weights.Count; i++)
        {
            ElementPrototype ep = weights[i].Key;
            if (ep.Type != ElementType.Jelly || ep.Color == ElementColor.None)
            {
                continue;
            }
            int weight;
            colors.TryGetValue(ep.Color, out weight);
            colors[ep.Color] = weight + weights[i].Value;
        }
        return colors;
    }

    public void OnDestroy()
    {
        foreach (List<IGenerateCondition> list in _conditions.Values)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnDestroy();
            }
        }
        if (_commonCondition != null)
        {
            _commonCondition.OnDestroy();
        }
    }
}
