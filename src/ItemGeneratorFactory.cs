/*
 * Turns a level's generator config into a manager whose conditions decide which pieces drop. The
 * cap and reduction tables, the common weighted list and the counter are single objects handed to
 * every per-generator condition, so all of them read the same caps and counts. Each prototype used
 * anywhere is registered in the counter before a condition is built. The plain-jelly common
 * condition is built last, from the colours manager.GetAvailableElementColors reports once the
 * other conditions are in place.
 */
using System.Collections.Generic;

/// <summary>
/// Builds a level's ItemGeneratorManager from its config: one shared prototype set and counter,
/// the common drop table with its caps, a condition per generator that has its own pieces, and the
/// plain-jelly condition used once the common generator is switched on. A special piece that a
/// level target asks for and that has no reduction set stops dropping once that target is met.
/// </summary>
public class ItemGeneratorFactory
{
    public ItemGeneratorManager CreateItemGeneratorManager(ItemGeneratorManagerConfig conf, List<TargetModel> targets)
    {
        ElementPrototypeHelper helper = new ElementPrototypeHelper();
        ItemGenerateCounter counter = new ItemGenerateCounter();
        Dictionary<ElementPrototype, int> maxOnBoard = new Dictionary<ElementPrototype, int>();
        Dictionary<ElementPrototype, int> maxPerRound = new Dictionary<ElementPrototype, int>();
        Dictionary<ElementPrototype, int> maxTotal = new Dictionary<ElementPrototype, int>();
        Dictionary<ElementPrototype, float> reduction = new Dictionary<ElementPrototype, float>();
        WeightedItems weightedItems = new WeightedItems();

        for (int i = 0; i < conf.items.Count; i++)
        {
            ItemGeneratorManagerConfig.Item item = conf.items[i];
            ElementPrototype ep = GetPrototype(helper, counter, item);
            weightedItems.elemWeights.Add(new KeyValuePair<ElementPrototype, int>(ep, item.weight));
            // A negative cap in the config means no cap, so the piece simply has no entry in that
            // table.
            if (item.maxOnBoard >= 0)
            {
                maxOnBoard[ep] = item.maxOnBoard;
            }
            if (item.maxPerRound >= 0)
            {
                maxPerRound[ep] = item.maxPerRound;
            }
            if (item.maxTotal >= 0)
            {
                maxTotal[ep] = item.maxTotal;
            }
            // An explicit reduction of 0 or more always wins; only when none is given does a
            // non-jelly target piece get 0.
            if (item.reduction >= 0f)
            {
                reduction[ep] = item.reduction;
            }
            else if (item.type != ElementType.Jelly && IsTargetPiece(item, targets))
            {
                reduction[ep] = 0f;
            }
        }

        // Multi-drop is built only for a count above 1; otherwise every condition gets null.
        MultiDropMode multiDrop = conf.multiDropCount > 1 ? new MultiDropMode(conf.multiDropCount, conf.multiDropChance) : null;
        ItemGeneratorManager manager = new ItemGeneratorManager(counter, weightedItems, multiDrop);
        // Id -1 holds the common drop table with no generator-specific items.
        manager.AddCondition(-1, new GenerateConditionDefault(helper, maxOnBoard, maxPerRound, maxTotal, reduction, weightedItems, counter, multiDrop, null));

        for (int i = 0; i < conf.generators.Count; i++)
        {
            ItemGeneratorManagerConfig.Generator generator = conf.generators[i];
            GeneratorWeightedItems gwi = new GeneratorWeightedItems();
            gwi.mode = generator.mode;
            for (int j = 0; j < generator.items.Count; j++)
            {
                ElementPrototype ep = GetPrototype(helper, counter, generator.items[j]);
                gwi.elemWeights.Add(new KeyValuePair<ElementPrototype, int>(ep, generator.items[j].weight));
            }
            // Each generator gets its own weighted items and mode but the same caps, reduction,
            // common table and counter as the -1 condition.
            manager.AddCondition(generator.id, new GenerateConditionDefault(helper, maxOnBoard, maxPerRound, maxTotal, reduction, weightedItems, counter, multiDrop, gwi));
        }

        WeightedItems jellies = new WeightedItems();
        foreach (KeyValuePair<ElementColor, int> pair in manager.GetAvailableElementColors())
        {
            // Colours with a weight of 0 or less get no jelly; each jelly kept is registered so
            // the counter has entries for it.
            if (pair.Value > 0)
            {
                ElementPrototype ep = helper.GetPrototype(ElementType.Jelly, pair.Key, 0);
                counter.Register(ep);
                jellies.elemWeights.Add(new KeyValuePair<ElementPrototype, int>(ep, pair.Value));
            }
        }
        // One empty table serves as all three cap tables, and the common condition also gets an
        // empty reduction table, no multi-drop and no generator items.
        Dictionary<ElementPrototype, int> noCaps = new Dictionary<ElementPrototype, int>();
        manager.SetCommonCondition(new GenerateConditionDefault(helper, noCaps, noCaps, noCaps, new Dictionary<ElementPrototype, float>(), jellies, counter, null, null));
        return manager;
    }

    private static ElementPrototype GetPrototype(ElementPrototypeHelper helper, ItemGenerateCounter counter, ItemGeneratorManagerConfig.Item item)
    {
        ElementPrototype ep = helper.GetPrototype(item.type, item.color, item.subType);
        // Registering here, and for the countAs kind, gives the counter entries before any drop is
        // counted.
        counter.Register(ep);
        if (item.countAs != null)
        {
            ep.CountedEp = helper.GetPrototype(item.countAs.type, item.countAs.color, item.countAs.subType);
            counter.Register(ep.CountedEp);
        }
        return ep;
    }

    private static bool IsTargetPiece(ItemGeneratorManagerConfig.Item item, List<TargetModel> targets)
    {
        for (int i = 0; i < targets.Count; i++)
        {
            TargetModel target = targets[i];
            // A target matches when it is an element target whose subType equals the piece type as
            // an int; a None colour on either side matches any colour, so a colourless target
            // accepts a red piece.
            if (target.type == ItemType.Element && target.subType == (int)item.type
                && (target.color == ElementColor.None || item.color == ElementColor.None || target.color == item.color))
            {
                return true;
            }
        }
        return false;
    }
}
