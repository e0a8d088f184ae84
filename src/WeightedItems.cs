using System.Collections.Generic;

/// <summary>
/// The element prototypes a generator may drop, each with its drop weight.
/// </summary>
public class WeightedItems
{
    public List<KeyValuePair<ElementPrototype, int>> elemWeights = new List<KeyValuePair<ElementPrototype, int>>();
}
