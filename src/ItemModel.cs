using System;
using UnityEngine;

/// <summary>
/// What every board item has: its cell and span, its hp, its name and the flags that say how
/// matches, bombs, swaps and drops treat it. Subclasses set the flags once from their type.
/// </summary>
[Serializable]
public class ItemModel
{
    [SerializeField]
    protected int _row;
    [SerializeField]
    protected int _col;
    protected int _rowSpan = 1;
    protected int _colSpan = 1;
    [SerializeField]
    protected int _hp;
    protected int _lastHp;
    protected int _maxHp;
    protected string _name;

    protected bool _isSteady;
    protected bool _isExitable;
    protected bool _isSwappable;
    protected bool _isMovable;
    protected bool _isMatchElement;
    protected bool _isElimByMatch;
    protected bool _isSideElimByMatch;
    protected bool _isSideElimByPoint;
    protected bool _isElimByBomb;
    protected bool _isElimOnUpDead;
    protected bool _isElimBySideElimUp;
    protected bool _isElimByMatchElimDown;
    protected bool _isElimBySideElimDown;
    protected bool _isCoverColor;
    protected bool _isBlockStripedBomb;
    protected bool _isPassElim;
    protected bool _isReverse;
    protected bool _isInvincible;

    /// <summary>
    /// The colour bomb or other effect that has claimed this item; while set, nothing else
    /// eliminates it.
    /// </summary>
    public ElementModel elimLocker;

    public int row
    {
        get { return _row; }
    }

    public int col
    {
        get { return _col; }
    }

    public int rowSpan
    {
        get { return _rowSpan; }
    }

    public int colSpan
    {
        get { return _colSpan; }
    }

    public GridPosition position
    {
        get { return new GridPosition(_row, _col); }
    }

    public GridRange range
    {
        get { return new GridRange(_row, _col, _rowSpan, _colSpan); }
    }

    public void SetPosition(int row, int col)
    {
        _row = row;
        _col = col;
    }

    public string name
    {
        get { return _name; }
    }

    /// <summary>
    /// Kept between 0 and maxHp; lastHp keeps the value before the last change, so views can play
    /// the step from one to the other.
    /// </summary>
    public int hp
    {
        get { return _hp; }
        set
        {
            _lastHp = _hp;
            _hp = Mathf.Clamp(value, 0, _maxHp > 0 ? _maxHp : value);
        }
    }

    public int lastHp
    {
        get { return _lastHp; }
    }

    public int maxHp
    {
        get { return _maxHp; }
    }

    public bool isDead
    {
        get { return _hp <= 0; }
    }

    public bool isElimLocked
    {
        get { return elimLocker != null; }
    }

    public bool isSteady
    {
        get { return _isSteady; }
    }

    public bool isExitable
    {
        get { return _isExitable; }
    }

    public virtual bool isSwappable
    {
        get { return _isSwappable; }
    }

    public virtual bool isMovable
    {
        get { return _isMovable; }
    }

    public bool isMatchElement
    {
        get { return _isMatchElement; }
    }

    public virtual bool isElimByMatch
    {
        get { return _isElimByMatch; }
    }

    public virtual bool isSideElimByMatch
    {
        get { return _isSideElimByMatch; }
        set { _isSideElimByMatch = value; }
    }

    public bool isSideElimByPoint
    {
        get { return _isSideElimByPoint; }
    }

    public virtual bool isElimByBomb
    {
        get { return _isElimByBomb; }
    }

    public bool isElimOnUpDead
    {
        get { return _isElimOnUpDead; }
    }

    public bool isElimBySideElimUp
    {
        get { return _isElimBySideElimUp; }
    }

    public bool isElimByMatchElimDown
    {
        get { return _isElimByMatchElimDown; }
    }

    public bool isElimBySideElimDown
    {
        get { return _isElimBySideElimDown; }
    }

    public bool isCoverColor
    {
        get { return _isCoverColor; }
    }

    public bool isBlockStripedBomb
    {
        get { return _isBlockStripedBomb; }
    }

    public bool isPassElim
    {
        get { return _isPassElim; }
    }

    public bool isReverse
    {
        get { return _isReverse; }
    }

    public bool isInvincible
    {
        get { return _isInvincible; }
    }

    public virtual bool CanUseProp(PropsType propType)
    {
        return false;
    }
}
