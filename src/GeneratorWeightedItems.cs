using System.Collections.Generic;

/// <summary>
/// The pieces one generator drops with their weights. In mode 0 they replace the level's pieces;
/// in mode 1 they are added to them, winning where both name the same piece.
/// </summary>
public class GeneratorWeightedItems
{
    public int mode;

    public List<KeyValuePair<ElementPrototype, int>> elemWeights = new List<KeyValuePair<ElementPrototype, int>>();
}
