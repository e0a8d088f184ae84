/// <summary>
/// A kind of piece a generator can drop: its type, colour and sub-type. CountedEp is the kind whose
/// caps it also counts towards (for example every colour of a piece counted as one), or null.
/// ElementPrototypeHelper hands out one instance per kind, so prototypes compare by reference.
/// </summary>
public class ElementPrototype
{
    private ElementType _type;

    private ElementColor _color;

    private int _subType;

    public ElementPrototype CountedEp;

    public ElementPrototype(ElementType type, ElementColor color, int subType)
    {
        _type = type;
        _color = color;
        _subType = subType;
    }

    public ElementType Type
    {
        get { return _type; }
    }

    public ElementColor Color
    {
        get { return _color; }
    }

    public int SubType
    {
        get { return _subType; }
    }

    /// <summary>
    /// Same type, and the same colour and sub-type unless the arguments leave them open (no colour,
    /// sub-type 0).
    /// </summary>
    public bool ShallowMatches(ElementType type, ElementColor color, int subType)
    {
        return _type == type && (color == ElementColor.None || _color == color) && (subType == 0 || _subType == subType);
    }

    /// <summary>
    /// Whether a piece on the board is of this kind; a prototype with no colour or sub-type 0
    /// takes any.
    /// </summary>
    public bool Matches(ElementModel element)
    {
        return element.type == _type && (_color == ElementColor.None || element.color == _color) && (_subType == 0 || element.subType == _subType);
    }

    /// <summary>
    /// A new piece of this kind; fireworks and sub-type 3 bombs start with 2 hp, as the level
    /// generators drop them.
    /// </summary>
    public ElementModel CreateElementModel()
    {
        int hp = (_type == ElementType.FireWork || (_type == ElementType.Bomb && _subType == 3)) ? 2 : 1;
        return new ElementModel(_type, _subType, _color, hp);
    }

    public override string ToString()
    {
        return _type + (_color != ElementColor.None ? "_" + _color : "") + (_subType != 0 ? "_" + _subType : "");
    }
}
