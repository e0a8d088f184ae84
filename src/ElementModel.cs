/*
 * Models one board element: its type, subtype, color, hit points, span and the ability flags that
 * callers read to decide matching, swapping, moving and elimination. The constructor runs a fixed
 * chain. ValidateBaseProperties settles the subtype and color, InitProperties sets flags and max
 * HP from the final type and subtype, and ValidateProperties clamps HP and fills the trigger
 * countdown and umbrella colors. The name is built last from the result. Static Create helpers
 * wrap the constructor. The element also keeps per-root-cell position weights that callers update,
 * swap and query.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine;

[Serializable()]
public class ElementModel : ItemModel
{
    [SerializeField]
    private ElementType _type;
    /// <summary>
    /// Read per type: as BombType for bombs and fish, GiftType for gifts, MusicNoteType for notes,
    /// UmbrellaType for umbrellas and the id for buttons. For mushrooms a value above 0 makes a
    /// little mushroom. Unlike _type and _color it carries no SerializeField attribute.
    /// </summary>
    private int _subType;
    [SerializeField]
    private ElementColor _color;
    /// <summary>
    /// Together with _targetNum and _colorGroupId, set only by the constructor and exposed
    /// read-only.
    /// </summary>
    private ElementColor _targetColor;
    private int _targetNum;
    private int _colorGroupId;
    private bool _isHeavy;
    private bool _isTrigger;
    /// <summary>
    /// Filled by ResetTriggerCD from GameConfig, or decoded from a constructor hp of 100 or more in
    /// ValidateProperties.
    /// </summary>
    private int _triggerCD; // only for trigger elements
    public bool recoverHp;
    public bool soundFlag;
    public bool isMoving;
    /// <summary>
    /// Maps a root cell to that cell's posWeight. Stays null until InitMinPosWeights or
    /// UpdateMinPosWeight allocates it, and InitMinPosWeights never allocates it for immovable
    /// elements.
    /// </summary>
    private Dictionary<CellModel, int> _minPosWeights;
    private MoveInfo _moveInfo;
    public bool willElimGift;
    public bool isMadeByRainbow;
    private ElementModel _alternateElement;
    /// <summary>
    /// Non-null only for umbrellas; its count becomes the umbrella's starting hp.
    /// </summary>
    private HashSet<ElementColor> _umbrellaColors; // umbrella element colors
    public bool notElim;
    /// <summary>
    /// The call order matters. InitProperties reads _subType, which ValidateBaseProperties may
    /// randomize. ValidateProperties reads _isSteady and _isTrigger, which InitProperties sets.
    /// CreateName runs last so the name shows the final subtype and color. _hp is written directly
    /// here and passed through the hp property later.
    /// </summary>
    public ElementModel(ElementType type, int subType=0, ElementColor color=ElementColor.None, int hp=1,
                        int rowSpan=1, int colSpan=1, ElementColor targetColor=ElementColor.None, int targetNum=0,
                        int colorId=0)
    {
        _type = type;
        _subType = subType;
        _color = color;
        _hp = hp;
        _rowSpan = rowSpan;
        _colSpan = colSpan;
        _targetColor = targetColor;
        _targetNum = targetNum;
        _colorGroupId = colorId;
        _moveInfo = new MoveInfo();
        ValidateBaseProperties();
        InitProperties();
        ValidateProperties();
        _name = CreateName();
    }

    /// <summary>
    /// Forwards each config field, in order, to the main constructor.
    /// </summary>
    public ElementModel(ElementConfig conf) : this(
        conf.type, conf.subType, conf.color, conf.hp, conf.rowSpan, conf.colSpan, conf.targetColor,
        conf.targetNum, conf.colorGroupId)
    {
    }

    public bool isHeavy
    {
        get {return _isHeavy;}
    }

    public MoveInfo moveInfo
    {
        get {return _moveInfo;}
    }

    public ElementType type
    {
        get {return _type;}
        set {_type = value;}
    }

    public int subType {get{ return _subType; } set { _subType = value;}}

    public ElementModel alternateElement
    {
        get {return _alternateElement;}
        set {_alternateElement = value;}
    }

    public HashSet<ElementColor> umbrellaColors
    {
        get {return _umbrellaColors;}
    }

    public ElementColor color
    {
        get {return _color;}
        set {
            // Skips the name rebuild when the color does not change; any real change must rebuild
            // it because the name ends with the color.
            if(_color == value) return;
            _color = value;
            _name = CreateName();
        }
    }

    public bool IsGridUnMasked
    {
        get
        {
            return (type == ElementType.Fairy ||
                    type == ElementType.Lollipop ||
                    type == ElementType.FairyDestination);
        }
    }

    // bomb or other complex item
    public bool isComplex
    {
        get {
            return _type == ElementType.Bomb || _type == ElementType.Fish;
        }
    }

    public bool isTrigger
    {
        get { return _isTrigger;}
    }

    // for trigger elements, cd count
    public int triggerCD
    {
        get { return _triggerCD;}
        set
        {
            // Writes are ignored on non-trigger elements, so the decrement in Eliminate only
            // affects trigger elements.
            if(_isTrigger && _triggerCD != value)
            {
                _triggerCD = value;
            }
        }
    }

    // for a trigger element, is it ready to trigger
    public bool isReadyToTrigger
    {
        // Eliminate decrements without a floor, so the countdown can go below zero and still
        // counts as ready.
        get { return _isTrigger && _triggerCD <= 0;}
    }

    public override bool isElimByMatch
    {
        get {return _isElimByMatch && !isLittleMushroom;} //only mushroom type == 0 can be eliminated by match
    }

    // is able to be elimed by bomb
    public override bool isElimByBomb
    {
        get { return _isElimByBomb && !isLittleMushroom;}
    }

    // whether can be moved
    public override bool isMovable
    {
        get {return _isMovable && !isLittleMushroom;}
    }

    // whether can be eliminated if side eliminated
    public override bool isSideElimByMatch
    {
        // The getter also ORs in the side-by-point flag, while the setter only writes the match
        // flag. Setting false therefore leaves Treasure, JamJar, BubbleNozzle and Fairy reporting
        // true.
        get {return (_isSideElimByPoint || _isSideElimByMatch) &&! isLittleMushroom;}
        set {_isSideElimByMatch = value;}
    }

    // whether can be swapped
    public override bool isSwappable
    {
        get {return _isSwappable &&! isLittleMushroom;}
    }

    /// <summary>
    /// Invincible elements, such as Alternater subtype 0, lose nothing. Otherwise one hp goes
    /// through the base hp property and the trigger countdown drops by one.
    /// </summary>
    public void Eliminate()
    {
        if (isInvincible) return;
        hp--;
        triggerCD--;
    }

    public ElementColor targetColor
    {
        get {return _targetColor;}
    }

    public int targetNum
    {
        get {return _targetNum;}
    }

    public int colorGroupId
    {
        get {return _colorGroupId;}
    }

    private void ValidateBaseProperties()
    {
        //set color to default if this is a bomb
        if (_type == ElementType.Bomb && _subType == (int)BombType.None)
        {
            // A bomb given no subtype becomes a striped bomb on a coin flip from
            // UnityEngine.Random: below 0.5 gives Horizontal, otherwise Vertical.
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
            {
                _subType = (int)BombType.Horizontal;
            }
            else
            {
                _subType = (int)BombType.Vertical;
            }
        }

        switch (_type)
        {
            case ElementType.Bomb:
                // Color bombs are always colorless, whatever color was passed.
                if (_subType == (int)BombType.Color)
                {
                    _color = ElementColor.None;
                }

                // When HOP_TYPE is 0, square, cross and both striped subtypes are colorless too,
                // including a stripe chosen randomly above. With other settings they keep the
                // passed color.
                if (GameConfig.HOP_TYPE == 0)
                {
                    if (_subType == (int)BombType.Square || (BombType)_subType == BombType.Cross)
                    {
                        _color = ElementColor.None;
                    }
                    else if (_subType == (int)BombType.Vertical || _subType == (int)BombType.Horizontal)
                    {
                        _color = ElementColor.None;
                    }
                }
            break;
            case ElementType.Mushroom:
                _color = ElementColor.MushroomColor;
            break;
            case ElementType.Alternater:
                _color = ElementColor.None;
            break;
        }
    }

    /// <summary>
    /// Only ever sets flags to true and never clears them, which is why ResetProperties clears
    /// everything first. Types not listed get no flags. Public so that ResetProperties and callers
    /// can reapply it after a type or subtype change.
    /// </summary>
    public void InitProperties()
    {
        switch (_type)
        {
            case ElementType.Jelly:
            case ElementType.WaterPot:
            case ElementType.Climber:
            case ElementType.Clock:
            case ElementType.Fish:
                _isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.Bomb:
                _isSwappable = _isMovable = _isElimByBomb = true;
                if (_subType == (int)BombType.Color)
                {
                    // Whether a color bomb can itself be hit by a bomb depends on CommonConfig.
                    _isElimByBomb = CommonConfig.IsColorBombTirggerByBomb;
                }
            break;
            case ElementType.CupCake:
                _isSwappable = _isMovable = _isSideElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.Button:
                _isSideElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.Waffle:
                _isSideElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.MiceBox:
                _isSideElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.Treasure:
                _isSideElimByMatch = _isSideElimByPoint = _isElimByBomb = true;
                // This overrides any rowSpan and colSpan given to the constructor. Umbrella and
                // Table below are forced to 2 by 2 the same way.
                _rowSpan = _colSpan = 3;
            break;
            case ElementType.Umbrella:
                _isSideElimByMatch = true;
                _rowSpan = _colSpan = 2;
            break;
            case ElementType.Table:
                _isSideElimByMatch = _isElimByBomb = true;
                _rowSpan = _colSpan = 2;
            break;
            case ElementType.HoneyJar:
                _isSwappable = _isMovable = _isSideElimByMatch = _isElimByBomb = true;
                if (_subType == 0)
                {
                    // MTRandom picks a value from 0 to 99: an even value gives subtype 1, an odd
                    // value gives 2. A nonzero subtype is kept, so calling again through
                    // ResetProperties does not re-roll.
                    _subType = (MTRandom.GetRandomInt(0, 99) % 2 == 0) ? 1 : 2;
                }
            break;
            case ElementType.MusicNote:
                _isExitable = _isSwappable = _isMovable = true;
            break;
            case ElementType.JamJar:
                _isSteady = _isSideElimByMatch = _isSideElimByPoint = true;
                _isTrigger = true;
            break;
            case ElementType.PopcornBucket:
                _isSteady = _isSideElimByMatch = _isElimByBomb = true;
                _isTrigger = true;
            break;
            case ElementType.BubbleNozzle:
                _isSteady = _isSideElimByMatch = _isSideElimByPoint = true;
                _isTrigger = true;
            break;
            case ElementType.CottonCandy:
                _isSideElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.Gift:
                _isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = true;
            break;
            case ElementType.FlyMob:
                _isElimByMatch = _isSideElimByMatch = _isElimByBomb = _isSwappable = true;
            break;
            case ElementType.FireWork:
                _isSideElimByMatch = _isElimByBomb = _isSwappable = _isMovable = true;
            break;
            case ElementType.Fairy:
                _isSideElimByMatch = _isElimByBomb = _isSideElimByPoint = _isSteady = true;
            break;
            case ElementType.Lock:
                _isSideElimByMatch = _isElimByBomb = true;
                break;
            case ElementType.AntiqueBox:
                _isSideElimByMatch = _isElimByBomb = true;
                break;
            case ElementType.AddStep:
                _isMovable = _isSideElimByMatch = _isElimByBomb = _isSwappable = true;
                break;
            case ElementType.Stone:
                _isElimByBomb = true;
                // This uses the raw constructor hp, since it runs before ValidateProperties. A
                // stone created with hp 3 can only be removed by bombs.
                _isSideElimByMatch = _hp <= 1;
                break;
            case ElementType.ColorCopier:
                _isElimByBomb = _isSideElimByMatch = _isSwappable = _isMovable = true;
                break;
            case ElementType.Alternater:
                _isSideElimByMatch = _isElimByBomb = _isSwappable = _isMovable = true;
                _isInvincible = (subType == 0);
                break;
            case ElementType.Mushroom:
                _isMatchElement = _isSwappable = _isMovable = _isElimByMatch = _isElimByBomb = _isSideElimByMatch = true;
                break;
            case ElementType.EndlessWell:
                _isSteady = _isElimByBomb = _isSideElimByMatch = true;
                break;
        }

        // Steady types (JamJar, PopcornBucket, BubbleNozzle, Fairy, EndlessWell) have their max HP
        // forced to 1 whatever GameConfig says.
        _maxHp = GameConfig.GetMaxHP(_type, _subType);

        if (_isSteady)
            _maxHp = 1;
    }

    /// <summary>
    /// Clears every flag, then rebuilds them from the current _type and _subType. Spans, hp and
    /// trigger countdown are not reset.
    /// </summary>
    public void ResetProperties()
    {
        _isSteady = false;
        _isExitable = false;
        _isSwappable = false;
        _isMovable = false;
        _isMatchElement = false;
        _isElimByMatch = false;
        _isSideElimByMatch = false;
        _isSideElimByPoint = false;
        _isElimByBomb = false;
        _isElimOnUpDead = false;
        _isElimBySideElimUp = false;
        _isElimByMatchElimDown = false;
        _isElimBySideElimDown = false;
        _isCoverColor = false;
        _isBlockStripedBomb = false;
        _isPassElim = false;
        _isReverse = false;
        _isInvincible = false;
        _isTrigger = false;
        InitProperties();
    }

    private void ValidateProperties()
    {
        // Kept because _hp is overwritten below, and the trigger countdown is decoded from the
        // value passed in.
        var originalHp = _hp;

        if (isSquareBomb)
            _hp = 1;

        if (_isSteady)
            _hp = 1;

        // FlyMob always starts with 2 hp, whatever was requested.
        if(_type == ElementType.FlyMob)
            _hp = 2;


        // Sends the clamped value through the base hp property, not only the field.
        hp = _hp;

        if (_isTrigger)
        {
            ResetTriggerCD();
            // An hp of 100 or more encodes a starting countdown: hp 103 gives a countdown of 3.
            // Lower values keep the GameConfig countdown.
            if(originalHp >= 100)
            {
                _triggerCD = originalHp - 100;
            }
        }

        // Runs last because it replaces hp with the umbrella's color count.
        if (_type == ElementType.Umbrella)
        {
            InitUmbrella();
        }
    }

    /// <summary>
    /// Four base colors plus subtype extras, so hp is 5 for Default and TypeA, 6 for TypeB and
    /// TypeC, and 7 for TypeD. An unknown subtype leaves 4.
    /// </summary>
    private void InitUmbrella()
    {
        _umbrellaColors = new HashSet<ElementColor>();
        _umbrellaColors.Add(ElementColor.Red);
        _umbrellaColors.Add(ElementColor.Blue);
        _umbrellaColors.Add(ElementColor.Yellow);
        _umbrellaColors.Add(ElementColor.Green);

        switch (_subType)
        {
            case (int)UmbrellaType.Default: _umbrellaColors.Add(ElementColor.Purple); break;
            case (int)UmbrellaType.TypeA: _umbrellaColors.Add(ElementColor.Brown); break;
            case (int)UmbrellaType.TypeB: _umbrellaColors.Add(ElementColor.Brown);
                                  _umbrellaColors.Add(ElementColor.Purple); break;
            case (int)UmbrellaType.TypeC: _umbrellaColors.Add(ElementColor.Brown);
                                  _umbrellaColors.Add(ElementColor.Pink); break;
            case (int)UmbrellaType.TypeD: _umbrellaColors.Add(ElementColor.Purple);
                                  _umbrellaColors.Add(ElementColor.Brown);
                                  _umbrellaColors.Add(ElementColor.Pink); break;
        }

        _lastHp = _hp = _umbrellaColors.Count;
    }

    public bool isJelly
    {
        get {return _type == ElementType.Jelly;}
    }

    public bool isMusicNote
    {
        get { return _type == ElementType.MusicNote; }
    }

    public bool isWaffle
    {
        get { return _type == ElementType.Waffle; }
    }

    public bool isMiceHolder
    {
        get { return _type == ElementType.MiceBox; }
    }

    public bool isButton
    {
        get { return _type == ElementType.Button; }
    }

    public bool isBomb
    {
        get { return _type == ElementType.Bomb; }
    }

    public bool isCottonCandy
    {
        get { return _type == ElementType.CottonCandy; }
    }

    public bool isHoneyJar
    {
        get { return _type == ElementType.HoneyJar; }
    }

    public bool isHorizontalBomb
    {
        get { return _type == ElementType.Bomb && _subType == (int)BombType.Horizontal; }
    }

    public bool isVerticalBomb
    {
        get { return _type == ElementType.Bomb && _subType == (int)BombType.Vertical;}
    }

    public bool isStripedBomb
    {
        get { return isHorizontalBomb || isVerticalBomb; }
    }

    public bool isSquareBomb
    {
        get { return _type == ElementType.Bomb && _subType == (int)BombType.Square;}
    }

    public bool isCrossBomb
    {
        get { return _type == ElementType.Bomb && _subType == (int)BombType.Cross; }
    }

    public bool isGift
    {
        get { return _type == ElementType.Gift; }
    }

    public bool isColorBomb
    {
        get { return _type == ElementType.Bomb && _subType == (int)BombType.Color;}
    }

    public bool isDyeBomb
    {
        get { return _type == ElementType.Bomb && _subType == (int)BombType.Dye;}
    }

    public bool isFlyMob
    {
        get { return _type == ElementType.FlyMob; }
    }

    public bool isFish
    {
        get { return _type == ElementType.Fish; }
    }

    public bool isHorizontalFish
    {
        get { return _type == ElementType.Fish && _subType == (int)BombType.Horizontal;}
    }

    public bool isVerticalFish
    {
        get { return _type == ElementType.Fish && _subType == (int)BombType.Vertical;}
    }

    public bool isStripedFish
    {
        get { return isHorizontalFish || isVerticalFish; }
    }

    public bool isSquareFish
    {
        get { return _type == ElementType.Fish && _subType == (int)BombType.Square;}
    }

    public bool isElementLock
    {
        get { return _type == ElementType.Lock;}
    }

    public bool isBook
    {
        get { return _type == ElementType.Book; }
    }

    public bool isAntiqueBox
    {
        get {return _type == ElementType.AntiqueBox; }
    }

    public bool isLittleMushroom
    {
        get { return (_type == ElementType.Mushroom && _subType > 0); }
    }

    /// <summary>
    /// Match elements qualify only when their color lies above None and at most Pink in enum order.
    /// Every bomb qualifies; all other elements do not.
    /// </summary>
    public bool isSwappableWithColorBomb()
    {
        if (isMatchElement)
        {
            return (_color > ElementColor.None && _color <= ElementColor.Pink);
        }
        else if (_type == ElementType.Bomb)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The order of checks decides the result. Fish returns Normal before any bomb test. Color and
    /// dye bombs both give Color. FlyMob, which is swappable and eliminated by match, would reach
    /// Normal without its own Invalid check placed ahead of isElimByMatch.
    /// </summary>
    public ElementCombo combo
    {
        get
        {
            if (!_isSwappable) return ElementCombo.None;

            if (_type == ElementType.Fish) return ElementCombo.Normal;

            if (isStripedBomb) return ElementCombo.Striped;

            if (isSquareBomb) return ElementCombo.Square;

            if (isColorBomb) return ElementCombo.Color;

            if (isDyeBomb) return ElementCombo.Color;

            if (isFlyMob) return ElementCombo.Invalid;

            if (isCrossBomb) return ElementCombo.Cross;

            if (isElimByMatch) return ElementCombo.Normal;

            return ElementCombo.Invalid;
        }
    }

    /// <summary>
    /// Only the color name counts, so elements of different types with the same color give the same
    /// key.
    /// </summary>
    public string GetMatchKey()
    {
        return color.ToString();
    }

    public bool CanDyeing()
    {
        return isMatchElement;
    }

    public bool CanBubbleWrapped()
    {
        return _type == ElementType.Jelly ||
               _type == ElementType.Bomb ||
               _type == ElementType.Gift ||
               _type == ElementType.MusicNote ||
               _type == ElementType.Fish;
    }

    /// <summary>
    /// Returns without allocating for immovable elements. An existing map is cleared and reused.
    /// When an owner is given, it is seeded with the owner's root cell and posWeight.
    /// </summary>
    public void InitMinPosWeights(CellModel owner = null)
    {
        if (!_isMovable)    return;

        if (_minPosWeights == null)
            _minPosWeights = new Dictionary<CellModel, int>();
        else
            _minPosWeights.Clear();

        if (owner != null)
            _minPosWeights.Add(owner.root, owner.posWeight);
    }

    /// <summary>
    /// Exchanges the two map references, including null ones; no entries are copied.
    /// </summary>
    public void SwapMinPosWeights(ElementModel other)
    {
        Dictionary<CellModel, int> tempWeights = _minPosWeights;
        _minPosWeights = other._minPosWeights;
        other._minPosWeights = tempWeights;
    }

    public Dictionary<CellModel, int> MinPosWeight
    {
        get { return _minPosWeights; } set { _minPosWeights = value;}
    }

    /// <summary>
    /// Keys by owner.root, not by owner. When the map is null it goes through InitMinPosWeights, so
    /// an immovable element still ends with a null map.
    /// </summary>
    public void UpdateMinPosWeight(CellModel owner)
    {
        if (_minPosWeights == null)
        {
            InitMinPosWeights(owner);
        }
        else if(_minPosWeights.ContainsKey(owner.root))
        {
            _minPosWeights[owner.root] = owner.posWeight;
        }
        else
        {
            _minPosWeights.Add(owner.root, owner.posWeight);
        }
    }

    /// <summary>
    /// Normalizes a non-root cell to its root before the lookup. Returns -1 when the map is null or
    /// has no entry for that root.
    /// </summary>
    public int GetMinPosWeight(CellModel root)
    {
        if(root.root != root)
        {
            if(root.root == null)
            {
                MTDebug.LogError(root.pos);
            }
            root = root.root;
        }

        if(_minPosWeights != null && _minPosWeights.ContainsKey(root))
        {
            return _minPosWeights[root];
        }

        return -1;
    }

    public static ElementModel CreateJelly(ElementColor color)
    {
        ElementModel e = new ElementModel(ElementType.Jelly, 0, color);
        return e;
    }

    /// <summary>
    /// Produces a purple Jelly element.
    /// </summary>
    public static ElementModel CreatePopcorn()
    {
        ElementModel e = new ElementModel(ElementType.Jelly, 0, ElementColor.Purple);
        return e;
    }

    /// <summary>
    /// Passing BombType.None yields a random striped bomb, as decided in ValidateBaseProperties.
    /// </summary>
    public static ElementModel CreateBomb(BombType type, ElementColor color = ElementColor.None)
    {
        ElementModel e = new ElementModel(ElementType.Bomb, (int)type, color);
        return e;
    }

    public static ElementModel CreateFish(ElementColor color, BombType type=BombType.None)
    {
        ElementModel e = new ElementModel(ElementType.Fish, (int)type, color);
        return e;
    }

    public static ElementModel CreateWaffle(int hp)
    {
        ElementModel e = new ElementModel(ElementType.Waffle, 0, ElementColor.None, hp);
        return e;
    }

    public static ElementModel CreateMiceHolder(int hp)
    {
        ElementModel e = new ElementModel(ElementType.MiceBox, 0, ElementColor.None, hp);
        return e;
    }

    /// <summary>
    /// The button id is stored as the element's subtype.
    /// </summary>
    public static ElementModel CreateButtonElement(int hp, int id)
    {
        ElementModel e = new ElementModel(ElementType.Button, id, ElementColor.None, hp);
        return e;
    }

    public static ElementModel CreateAlternater(int subType)
    {
        ElementModel e = new ElementModel(ElementType.Alternater, subType);
        return e;
    }

    public static ElementModel CreateCottonCandy()
    {
        ElementModel e = new ElementModel(ElementType.CottonCandy);
        return e;
    }

    public static ElementModel CreateCupCake()
    {
        ElementModel e = new ElementModel(ElementType.CupCake);
        return e;
    }

    public static ElementModel CreateGift(ElementColor color, GiftType type, int hp)
    {
        ElementModel e = new ElementModel(ElementType.Gift, (int)type, color, hp);
        return e;
    }

    public static ElementModel CreateHoneyJar(HoneyJarType type)
    {
        ElementModel e = new ElementModel(ElementType.HoneyJar, (int)type);
        return e;
    }

    public static ElementModel CreateFlyMob(ElementColor color)
    {
        ElementModel e = new ElementModel(ElementType.FlyMob, 0, color);
        return e;
    }

    /// <summary>
    /// A FireWork starts with 2 hp unless another value is given.
    /// </summary>
    public static ElementModel CreateFireWork(int fireWorkHp = 2)
    {
        ElementModel e = new ElementModel(ElementType.FireWork, 0, ElementColor.None, fireWorkHp);
        return e;
    }

    /// <summary>
    /// Produces a red MusicNote with subtype 0.
    /// </summary>
    public static ElementModel CreateCannonBall()
    {
        ElementModel e = new ElementModel(ElementType.MusicNote, 0, ElementColor.Red);
        return e;
    }

    public static ElementModel CreateMushroom()
    {
        ElementModel e = new ElementModel(ElementType.Mushroom);
        return e;
    }

    /// <summary>
    /// Sets the countdown to GameConfig's max HP for subtype 0 of the three trigger types. Other
    /// types keep their countdown.
    /// </summary>
    public void ResetTriggerCD()
    {
        switch(_type)
        {
            case ElementType.JamJar:
                    _triggerCD = GameConfig.GetMaxHP(ElementType.JamJar, 0);
                break;
            case ElementType.PopcornBucket:
                    _triggerCD = GameConfig.GetMaxHP(ElementType.PopcornBucket, 0);
                break;
            case ElementType.BubbleNozzle:
                    _triggerCD = GameConfig.GetMaxHP(ElementType.BubbleNozzle, 0);
                break;
        }
    }

    /// <summary>
    /// Joins the type name, the subtype name for bombs and gifts (unless None) and for music notes
    /// (always), and the color name unless None. A red horizontal bomb gives "BombHorizontalRed";
    /// under HOP_TYPE 0 it is colorless and gives "BombHorizontal".
    /// </summary>
    private string CreateName()
    {
        string name = _type.ToString();

        switch (_type)
        {
            case ElementType.Bomb:
                var subType2 = (BombType)_subType;
                if (subType2 != BombType.None) name += subType2.ToString();
                break;
            case ElementType.MusicNote:
                var subType3 = (MusicNoteType)_subType;
                name += subType3.ToString();
                break;
            case ElementType.Gift:
                var subType4 = (GiftType)_subType;
                if (subType4 != GiftType.None) name += subType4.ToString();
                break;
        }

        if (_color != ElementColor.None)
            name += _color.ToString();

        return name;
    }

    /// <summary>
    /// Only the Spoon prop is ever allowed. The checks apply in order: special types, then trigger
    /// elements still counting down, then anything a bomb can hit that is neither steady nor
    /// invincible.
    /// </summary>
    public override bool CanUseProp(PropsType propType)
    {
        if (propType == PropsType.Spoon)
        {
            if(isColorBomb || type == ElementType.EndlessWell
                           || type == ElementType.MusicNote
                           || type == ElementType.Alternater)
            {
                return true;
            }

            if(_isTrigger && !isReadyToTrigger)
            {
                return true;
            }

            if(isElimByBomb && !isSteady && !isInvincible)
            {
                return true;
            }
        }
        return false;
    }

    public override string ToString()
    {
        // For a red jelly at row 3, column 4 this gives "JellyRed: [3_4],[1_1]".
        return _name + ": [" + _row +"_" + _col +"]," + "[" + _rowSpan + "_" + _colSpan + "]";
    }
}
