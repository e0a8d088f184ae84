/*
 * Start gives the target cell to the piece at once, and Update then moves it a frame at a time
 * until it lands in Arrive or turns out to be dead. The speed lives in the piece's moveInfo rather
 * than in the command, which is how it carries over into the next drop. Landed pieces are recorded
 * with their direction in Engine.Instance.MoveDoneElements.
 */
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Drops a piece into its target cell. The piece belongs to the target cell from the start and is
/// marked moving; its view falls there, gathering speed, and keeps the speed for the next drop
/// until it lands. A new piece falls out of its generator, starting behind it. A piece replaced
/// while falling hands the drop over to its replacement; one destroyed on the way frees the cell.
/// </summary>
public class MoveElementCmd : BaseCommand
{
    /// <summary>
    /// Speeds are in cells per second: from rest a piece starts at 4 and gains 40 a second, so it
    /// reaches the cap of 14 after 0.25 s.
    /// </summary>
    private const float START_SPEED = 4f;
    private const float MAX_SPEED = 14f;
    private const float ACCELERATION = 40f;

    private ElementModel _element;
    private Vector2 _direction;
    private CellModel _targetCell;
    private CellModel _generatorCell;
    private Element _view;
    private Vector2 _pos;
    private Vector2 _target;
    private bool _isGenCellArrived;

    public MoveElementCmd(ElementModel element, Vector2 direction, CellModel targetCell, CellModel generatorCell)
    {
        _element = element;
        _direction = direction;
        _targetCell = targetCell;
        _generatorCell = generatorCell;
        // Without a generator the piece is already on the board, so there is nothing for it to
        // come out of.
        _isGenCellArrived = generatorCell == null;
    }

    public int currRow
    {
        // Rounds to the nearest cell: y 2.4 gives row 2, and y 2.5 gives row 3.
        get { return Mathf.FloorToInt(_pos.y + 0.5f); }
    }

    public int currCol
    {
        get { return Mathf.FloorToInt(_pos.x + 0.5f); }
    }

    public Vector3 currViewPos
    {
        get { return _view != null ? _view.transform.localPosition : new Vector3(_pos.x, _pos.y, 0f); }
    }

    public bool isGenCellArrived
    {
        get { return _isGenCellArrived; }
    }

    public override void Start()
    {
        base.Start();
        _pos = new Vector2(_element.col, _element.row);
        _target = new Vector2(_targetCell.col, _targetCell.row);
        CellModel fromCell = gridModel.GetCellAt(_element.row, _element.col);
        // Empties the old cell only while it still holds this piece, so a piece that has already
        // moved in is kept.
        if (fromCell != null && fromCell != _targetCell && fromCell.element == _element)
        {
            fromCell.element = null;
        }
        _targetCell.element = _element;
        _element.SetPosition(_targetCell.row, _targetCell.col);
        _element.UpdateMinPosWeight(_targetCell);
        _element.isMoving = true;
        // A speed under START_SPEED means the piece was at rest, so this is a new fall and its
        // falling animation starts; a piece still moving keeps its speed and the animation is not
        // replayed.
        if (_element.moveInfo.speed < START_SPEED)
        {
            _element.moveInfo.speed = START_SPEED;
            ShowFalling();
        }
        else
        {
            _view = gridView.GetElement(_element);
        }
        // Starting from the view's position lets a fall go on from mid-cell instead of jumping to
        // the model's cell.
        if (_view != null)
        {
            Vector3 p = _view.transform.localPosition;
            _pos = new Vector2(p.x, p.y);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        if (isDone)
        {
            return;
        }
        // Follows each replacement in turn; each one has its own view, which starts falling.
        while (_element.alternateElement != null)
        {
            _element = _element.alternateElement;
            ShowFalling();
        }
        if (_element.isDead)
        {
            // A destroyed piece never arrives, so an empty cell that was waiting for it is opened
            // to other pieces.
            if (_targetCell.isWaitReceive && _targetCell.element == null)
            {
                _targetCell.AllowToReceive();
            }
            _element.isMoving = false;
            Done();
            return;
        }

        MoveInfo move = _element.moveInfo;
        move.speed = Mathf.Min(MAX_SPEED, move.speed + ACCELERATION * deltaTime);
        _pos = Vector2.MoveTowards(_pos, _target, move.speed * deltaTime);
        // The piece has left its generator once it reaches or passes the generator cell along the
        // fall: falling (0,-1) from row 5, y 5.2 is not out yet, but y 4.9 is.
        if (!_isGenCellArrived && Vector2.Dot(new Vector2(_generatorCell.col, _generatorCell.row) - _pos, _direction) <= 0f)
        {
            _isGenCellArrived = true;
        }
        if (_view != null)
        {
            _view.transform.SetPositionXY(_pos.x, _pos.y, true);
        }
        // MoveTowards stops exactly on the target, so this equality holds.
        if (_pos == _target)
        {
            Arrive();
        }
    }

    private void Arrive()
    {
        _isGenCellArrived = true;
        _element.isMoving = false;
        if (_targetCell.element == _element && _targetCell.isWaitReceive)
        {
            _targetCell.ForbidToReceive();
        }
        if (_targetCell.hasSoundFlag)
        {
            _element.soundFlag = true;
            _targetCell.hasSoundFlag = false;
        }
        // Keyed by piece, so a later landing of the same piece overwrites its direction.
        Engine.Instance.MoveDoneElements[_element] = _direction;
        Done();
        gridView.ResetItemZOrder(_view);
    }

    private void ShowFalling()
    {
        _view = gridView.GetElement(_element);
        if (_view != null && _view.CanShowFallingOrDroppedAnim())
        {
            _view.ShowFallingAnim(_direction);
        }
    }
}
