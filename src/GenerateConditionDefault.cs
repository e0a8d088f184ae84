/*
 * Chooses the prototype for a newly generated element at a grid position by weighted random
 * choice. Weights start from the level's WeightedItems, which optional generator weights replace
 * or extend. Candidates past a per-round, total or on-board limit, their own or their CountedEp's,
 * are skipped. Reduction rates scale weights once a target-satisfied or clock event activates
 * them. A per-position ContinuedDropLimiter cuts a color's weight to 1 once it hits its limit. A
 * MultiDropMode, when present, may supply the result first and is told each choice. The
 * constructor subscribes to a model property and an event that OnDestroy removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class GenerateConditionDefault : IGenerateCondition
{
    const int MAX_COLOR_COUNT_PER_ROUND = 4;

    Dictionary<ElementPrototype, int> _maxCountsOnBoard;
    Dictionary<ElementPrototype, int> _maxGenerateCountsPerRound;
    Dictionary<ElementPrototype, int> _maxGenerateCountsTotal;
    /// <summary>
    /// Holds the configured rates; a rate only takes effect once OnLevelTargetSatisfied copies it
    /// into _activeReductionRate.
    /// </summary>
    Dictionary<ElementPrototype, float> _elemReductionRate;
    ItemGenerateCounter _itemCounter;
    MultiDropMode _multiDropMode;
    List<ElementPrototype> _validElements;
    List<int> _validElementsWeight;
    Dictionary<ElementPrototype, float> _activeReductionRate;
    ElementPrototypeHelper _epHelper;
    List<KeyValuePair<ElementPrototype, int>> _selfElementWeights;

    /// <summary>
    /// One limiter per position, created on first use and kept for the condition's lifetime.
    /// </summary>
    Dictionary<GridPosition, ContinuedDropLimiter> _colorLimiter;

    public GenerateConditionDefault(
        ElementPrototypeHelper epHelper,
        Dictionary<ElementPrototype, int> mCountsOnBoard,
        Dictionary<ElementPrototype, int> mgCountsPerBoard,
        Dictionary<ElementPrototype, int> mgCountsTotal,
        Dictionary<ElementPrototype, float> reductionRate,
        WeightedItems wItems,
        ItemGenerateCounter generateCounter,
        MultiDropMode mDropMode,
        GeneratorWeightedItems gwi)
    {
        _maxCountsOnBoard = mCountsOnBoard;
        _maxGenerateCountsPerRound = mgCountsPerBoard;
        _maxGenerateCountsTotal = mgCountsTotal;
        _elemReductionRate = reductionRate;
        _epHelper = epHelper;
        _itemCounter = generateCounter;
        _multiDropMode = mDropMode;
        _validElements = new List<ElementPrototype>();
        _validElementsWeight = new List<int>();
        _activeReductionRate = new Dictionary<ElementPrototype, float>();
        _colorLimiter =new Dictionary<GridPosition, ContinuedDropLimiter>();
        InitSelfElementWeights(wItems, gwi);

        // Both subscriptions stay until OnDestroy runs, so OnDestroy must be called when the
        // condition is discarded.
        ModelBinder.BindProp(ModelPropKey.LevelTargetSatisfied.ToString(), OnLevelTargetSatisfied);
        EventManager.RegisterEvent("Moves_Lessthan_Clock", HandleMovesLessThanClockCount);
    }

    public bool Setup(bool startDone, bool basedOnSwap)
    {
        return true;
    }

    /// <summary>
    /// With no generator weights the level list is used as is, by reference. Mode 0 uses the
    /// generator list instead. Mode 1 copies the generator entries, then appends each level entry
    /// no generator entry ShallowMatches on type, color and subtype. Generator red jelly 10 with
    /// level red jelly 30 and blue jelly 30 gives red 10 and blue 30. Any other mode leaves an
    /// empty list, so generation returns null.
    /// </summary>
    void InitSelfElementWeights(WeightedItems wi, GeneratorWeightedItems gwi)
    {
        if (gwi == null)
        {
            _selfElementWeights = wi.elemWeights;
        }
        else
        {
            _selfElementWeights = new List<KeyValuePair<ElementPrototype, int>>();
            if (gwi.mode == 0)
            {
                _selfElementWeights = gwi.elemWeights;
            }
            else if (gwi.mode == 1)
            {
                _selfElementWeights = new List<KeyValuePair<ElementPrototype, int>>();
                for (int i = 0; i < gwi.elemWeights.Count; ++i)
                {
                    _selfElementWeights.Add(new KeyValuePair<ElementPrototype, int>(gwi.elemWeights[i].Key,gwi.elemWeights[i].Value));
                }

                for (int i = 0; i < wi.elemWeights.Count; ++i)
                {
                    bool found = false;
                    ElementPrototype ep = wi.elemWeights[i].Key;
                    // The loop runs only to the generator count, so it compares against the copied
                    // generator entries and not level entries appended earlier.
                    for (int j = 0; j < gwi.elemWeights.Count; ++j)
                    {
                        if (_selfElementWeights[j].Key.ShallowMatches(ep.Type, ep.Color, ep.SubType))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                        continue;

                    _selfElementWeights.Add(new KeyValuePair<ElementPrototype, int>(ep, wi.elemWeights[i].Value));
                }
            }
        }
    }

    public ElementPrototype GenerateElementPrototype(GridPosition pos)
    {
        if (_selfElementWeights.Count == 0)
            return null;

        if (_multiDropMode != null)
        {
            ElementPrototype ep = _multiDropMode.TryGetElementPrototype(this);
            if (ep != null)
                return ep;
        }

        // These lists are reused for every call, so each call clears them first.
        _validElements.Clear();
        _validElementsWeight.Clear();

        ContinuedDropLimiter limiter;
        if (!_colorLimiter.TryGetValue(pos, out limiter))
        {
            limiter = new ContinuedDropLimiter();
            _colorLimiter.Add(pos, limiter);
        }
        for (int i = 0; i < _selfElementWeights.Count; ++i)
        {
            var ep = _selfElementWeights[i].Key;

            if (ReachGenerateLimit(ep))
                continue;

            if (ep.CountedEp != null && ReachGenerateLimit(ep.CountedEp))
                continue;

            _validElements.Add(ep);
            var weight = GetActualWeight(ep, _selfElementWeights[i].Value);
            // A color at its limit keeps a weight of 1 rather than 0, so it stays possible but
            // rare.
            if (limiter.ReachLimit(ep.Color))
                weight = 1;
            _validElementsWeight.Add(weight);
        }

        if (_validElementsWeight.Count == 0)
            return null;

        var randomIdx = GetRandomElementModelByWeights(_validElementsWeight);
        if (randomIdx < 0)
            return null;

        if(_multiDropMode != null)
            _multiDropMode.RegisterElementPrototype(this, _validElements[randomIdx]);

        var result = _validElements[randomIdx];
        // Only colors picked here are counted on the limiter; a prototype returned by
        // MultiDropMode above is not.
        limiter.CountColor(result.Color);
        return result;
    }

    /// <summary>
    /// An exact-key rate wins over a CountedEp rate. The result is truncated: weight 7 at rate 0.5
    /// gives 3, and rate 0 removes the candidate entirely.
    /// </summary>
    int GetActualWeight(ElementPrototype ep, int weight)
    {
        if (_activeReductionRate.Count > 0)
        {
            float rate;
            if (_activeReductionRate.TryGetValue(ep, out rate))
            {
                weight = (int)(weight * rate);
            }
            else if (ep.CountedEp != null && _activeReductionRate.TryGetValue(ep.CountedEp, out rate))
            {
                weight = (int)(weight * rate);
            }
        }
        return weight;
    }

    /// <summary>
    /// Any one of the three configured limits is enough. Limits not configured for the prototype
    /// are not checked.
    /// </summary>
    bool ReachGenerateLimit(ElementPrototype prototype)
    {
        int maxGenerateCount;
        if (_maxGenerateCountsPerRound.TryGetValue(prototype, out maxGenerateCount))
        {
            if (_itemCounter.roundGeneCount[prototype] >= maxGenerateCount)
                return true;
        }

        if (_maxGenerateCountsTotal.TryGetValue(prototype, out maxGenerateCount))
        {
            if (_itemCounter.totalGeneCount[prototype] >= maxGenerateCount)
                return true;
        }

        if (_maxCountsOnBoard.TryGetValue(prototype, out maxGenerateCount))
        {
            if (_itemCounter.countsOnBoard[prototype] >= maxGenerateCount)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Ignores anything that is not an element target, then activates the configured rate of every
    /// prototype the target matches.
    /// </summary>
    void OnLevelTargetSatisfied(object obj)
    {
        TargetModel target = (TargetModel)obj;

        if(target == null || target.type != ItemType.Element)
            return;

        Dictionary<ElementPrototype, float>.Enumerator enumerator = _elemReductionRate.GetEnumerator();
        while(enumerator.MoveNext())
        {
            var key = enumerator.Current.Key;
            if (TargetMatch(key, target))
            {
                // A rate already active for the key, for example when two targets match the
                // same prototype, is kept.
                if (!_activeReductionRate.ContainsKey(enumerator.Current.Key))
                    _activeReductionRate.Add(enumerator.Current.Key, enumerator.Current.Value);
            }
        }
    }

    /// <summary>
    /// The target's subtype holds the element type. Music notes match on type alone; other types
    /// must ShallowMatch type and color with subtype 0.
    /// </summary>
    private bool TargetMatch(ElementPrototype ep, TargetModel tModel)
    {
        ElementType type = (ElementType)tModel.subType;
        ElementColor color = tModel.color;

        if (type == ElementType.MusicNote)
            return ep.Type == type;

        return ep.ShallowMatches(type, color, 0);
    }

    // get priority of this condition
    public int GetPriority()
    {
        return 100;
    }

    public bool IsConditionMet()
    {
        return true;
    }

    /// <summary>
    /// Walks cumulative weights. For [5, 0, 3] the total is 8: draws 0 to 4 give index 0, and draws
    /// 5 to 7 leave 0 to 2 after index 0, skip the zero weight and land on index 2. When every
    /// weight is zero no entry passes, so -1 is returned.
    /// </summary>
    int GetRandomElementModelByWeights(List<int> weights)
    {
        int totalWeight = 0;
        for(int i=0; i<weights.Count; ++i)
            totalWeight += weights[i];

        int randomWeight = UnityEngine.Random.Range(0, totalWeight);
        for(int i=0; i < weights.Count; ++i)
        {
            if(randomWeight < weights[i])
                return i;
            else randomWeight -= weights[i];
        }

        MTDebug.LogError("should never be there? GetRandomElementModelByWeights");
        return -1;
    }

    /// <summary>
    /// Forces the rate of every Clock prototype to 0, replacing any active rate, so clocks get zero
    /// weight from then on.
    /// </summary>
    private void HandleMovesLessThanClockCount()
    {
        for (int i = 0; i < _selfElementWeights.Count; ++i)
        {
            ElementPrototype ep = _selfElementWeights[i].Key;
            if(ep.Type == ElementType.Clock)
            {
                if(!_activeReductionRate.ContainsKey(ep))
                {
                    _activeReductionRate.Add(ep, 0.0f);
                }
                else
                {
                    _activeReductionRate[ep] = 0.0f;
                }
            }
        }
    }

    public void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.LevelTargetSatisfied.ToString(), OnLevelTargetSatisfied);
        EventManager.UnregisterEvent("Moves_Lessthan_Clock", HandleMovesLessThanClockCount);
    }
}
