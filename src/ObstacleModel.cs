/// <summary>
/// Builds an obstacle's rule model: its type sets the base-class flags that decide which board
/// interactions apply, and its maximum hit points come from game config. The constructor must run
/// InitProperties before ValidateProperties, so the hit points pass through the hp property only
/// once the maximum is known. The name and color are set last.
/// </summary>
public class ObstacleModel : ItemModel
{
    ObstacleType _type;
    ElementColor _color;

    public ObstacleModel(ObstacleType type, int hp, int rowSpan = 1, int colSpan = 1, ElementColor color = ElementColor.None)
    {
        _type = type;
        _hp = hp;
        _rowSpan = rowSpan;
        _colSpan = colSpan;

        ValidateBaseProperties();
        InitProperties();
        ValidateProperties();

        _name = _type.ToString();
        _color = color;
    }

    /// <summary>
    /// An obstacle built from config always spans one row and one column.
    /// </summary>
    public ObstacleModel(ObstacleConfig conf) : this(conf.type, conf.hp, 1, 1, conf.color)
    {

    }

    public ObstacleType type
    {
        get
        {
            return _type;
        }
    }

    public ElementColor color
    {
        get { return _color; }
    }

    void ValidateBaseProperties()
    {

    }

    /// <summary>
    /// Types not listed here set no flags; only the maximum hp is filled in for them.
    /// </summary>
    void InitProperties()
    {
        switch (_type)
        {
            case ObstacleType.Pretzel:
                _isElimByBomb = _isElimByMatchElimDown = true;
                break;
            case ObstacleType.Bubble:
                _isSwappable = _isMovable = _isElimByBomb = _isElimByMatchElimDown = _isPassElim = _isReverse = true;
                break;
            case ObstacleType.Chain:
                _isInvincible = _isCoverColor = true;
                break;
            case ObstacleType.Container:
                _isElimByBomb = _isSideElimByMatch = _isCoverColor = true;
                break;
            case ObstacleType.IceBlock:
                _isElimByBomb = _isElimByMatchElimDown = true;
                break;
        }

        _maxHp = GameConfig.GetMaxHP(_type);
    }

    /// <summary>
    /// 碰撞之后是否需要跟随元素一起移动
    /// </summary>
    /// <returns></returns>
    public bool MoveWithElement()
    {
        if (_type == ObstacleType.IceBlock)
        {
            return true;
        }

        return false;
    }

    void ValidateProperties()
    {
        hp = _hp;
    }

    /// <summary>
    /// Only the spoon applies, and only to obstacles that bombs can remove and that are neither
    /// steady nor invincible; a chain is invincible, so it never qualifies.
    /// </summary>
    public override bool CanUseProp(PropsType propType)
    {
        if (propType == PropsType.Spoon && isElimByBomb && !isSteady && !_isInvincible)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A bubble at row 3, column 4 prints "Bubble:3_4".
    /// </summary>
    public override string ToString()
    {
        return _name + ":" + _row + "_" + _col;
    }

    #region 外部工具
    /// <summary>
    /// Both helpers make a one-hit, single-cell obstacle with no color.
    /// </summary>
    public static ObstacleModel CreateBubble()
    {
        ObstacleModel obstacleModel = new ObstacleModel(ObstacleType.Bubble, 1);
        return obstacleModel;
    }

    public static ObstacleModel CreatePretzel()
    {
        ObstacleModel obstacleModel = new ObstacleModel(ObstacleType.Pretzel, 1);
        return obstacleModel;
    }
    #endregion
}
