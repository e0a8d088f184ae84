using System.Collections.Generic;

/// <summary>
/// Hands out one ElementPrototype per kind of piece, so the generators' tables and counters all
/// hold the same instances.
/// </summary>
public class ElementPrototypeHelper
{
    private List<ElementPrototype> _prototypes = new List<ElementPrototype>();

    public ElementPrototype GetPrototype(ElementType type, ElementColor color, int subType)
    {
        for (int i = 0; i < _prototypes.Count; i++)
        {
            ElementPrototype ep = _prototypes[i];
            if (ep.Type == type && ep.Color == color && ep.SubType == subType)
            {
                return ep;
            }
        }
        ElementPrototype created = new ElementPrototype(type, color, subType);
        _prototypes.Add(created);
        return created;
    }
}
