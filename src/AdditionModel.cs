/// <summary>
/// A layer on a cell (tiles, ice, honey or cloud). Tiles, ice and honey are crushed when the piece
/// above them is eliminated; tiles and honey also when that piece goes by a side elimination.
/// Every kind is crushed by bombs and takes the spoon.
/// </summary>
public class AdditionModel : ItemModel
{
    private AdditionType _type;

    public CellModel cellModel;

    public AdditionModel(AdditionConfig conf) : this(conf.type, conf.hp, 1, 1)
    {
    }

    public AdditionModel(AdditionType type, int hp, int rowSpan, int colSpan)
    {
        _type = type;
        _rowSpan = rowSpan;
        _colSpan = colSpan;
        _isElimByBomb = true;
        switch (type)
        {
            case AdditionType.Tiles:
            case AdditionType.Honey:
                _isElimOnUpDead = _isElimBySideElimUp = true;
                break;
            case AdditionType.IceLayer:
                _isElimOnUpDead = true;
                break;
        }
        _maxHp = GameConfig.GetMaxHP(type);
        _hp = hp;
        this.hp = hp;
        _name = type.ToString();
    }

    public AdditionType type
    {
        get { return _type; }
    }

    public bool isHoney
    {
        get { return _type == AdditionType.Honey; }
    }

    public bool isIceLayer
    {
        get { return _type == AdditionType.IceLayer; }
    }

    public override bool CanUseProp(PropsType propType)
    {
        return propType == PropsType.Spoon && isElimByBomb;
    }

    public override string ToString()
    {
        return _name + ":" + _row + "_" + _col;
    }
}
