using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Shows a part of the board: it sits under the board and holds the grids, the mask and the
/// borders, and slides them so the centre of its viewport is at the board's origin. A move goes
/// through one or more camera points, waiting CommonConfig.cameraWaitTime at each point before the
/// last; MoveStartEvent, MovingEvent (each frame) and MoveCompleteEvent report it with the
/// camera's world position.
/// </summary>
public class GridCamera : MonoBehaviour
{
    private const float MOVE_SPEED = 6f;

    private static GridCamera _current;

    public event Action<Vector3> MoveStartEvent;
    public event Action<Vector3> MovingEvent;
    public event Action<Vector3> MoveCompleteEvent;

    private GridModel _grid;
    private float _boardScale = 1f;
    private GridViewport _viewport;
    private bool _isLevelBeginSequenceOver;

    private Queue<Vector2> _path = new Queue<Vector2>();
    private Vector2 _from;
    private Vector2 _to;
    private float _legTime;
    private float _legDuration;
    private float _waitTime;
    private bool _isMoving;
    private bool _isBeginSequence;

    public static GridCamera current
    {
        get { return _current; }
    }

    public GridViewport viewport
    {
        get { return _viewport; }
    }

    /// <summary>
    /// False while the level's opening preview of its camera points runs.
    /// </summary>
    public bool isLevelBeginSequenceOver
    {
        get { return _isLevelBeginSequenceOver; }
    }

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void Init(GridModel grid, float boardScale)
    {
        _grid = grid;
        _boardScale = boardScale;
        _viewport = new GridViewport(grid);
    }

    /// <summary>
    /// Jumps to the board's first camera point (its corner when it has none).
    /// </summary>
    public void LookAtGridInitPoint(GridModel grid)
    {
        if (grid != _grid)
        {
            Init(grid, _boardScale);
        }
        _path.Clear();
        _isMoving = false;
        _isLevelBeginSequenceOver = !grid.cameraInfo.HasPreview;
        GridCameraPointConfig[] points = grid.cameraInfo.cameraSequenceLevelBegin;
        Place(points.Length > 0 ? ToOffset(points[0]) : new Vector2(grid.range.minCol, grid.range.minRow));
        if (MoveCompleteEvent != null)
        {
            MoveCompleteEvent(transform.position);
        }
    }

    /// <summary>
    /// The opening preview: from the first point, through the others and back to the first.
    /// </summary>
    public void LookAtSequenceExceptFirst(GridCameraPointConfig[] points)
    {
        List<GridCameraPointConfig> sequence = new List<GridCameraPointConfig>();
        for (int i = 1; i < points.Length; i++)
        {
            sequence.Add(points[i]);
        }
        if (points.Length > 0)
        {
            sequence.Add(points[0]);
        }
        _isBeginSequence = true;
        LookAtSequence(sequence.ToArray());
    }

    public void LookAtSequence(GridCameraPointConfig[] points)
    {
        _path.Clear();
        for (int i = 0; i < points.Length; i++)
        {
            _path.Enqueue(ToOffset(points[i]));
        }
        _isMoving = true;
        _waitTime = 0f;
        if (MoveStartEvent != null)
        {
            MoveStartEvent(transform.position);
        }
        NextLeg();
    }

    private void Update()
    {
        if (!_isMoving)
        {
            return;
        }
        if (_waitTime > 0f)
        {
            _waitTime -= Time.deltaTime;
            if (_waitTime <= 0f)
            {
                NextLeg();
            }
            return;
        }
        _legTime += Time.deltaTime;
        float t = _legDuration > 0f ? Mathf.Clamp01(_legTime / _legDuration) : 1f;
        Place(Vector2.Lerp(_from, _to, t));
        if (MovingEvent != null)
        {
            MovingEvent(transform.position);
        }
        if (t >= 1f)
        {
            _waitTime = _path.Count > 0 ? Mathf.Max(CommonConfig.cameraWaitTime, Time.deltaTime) : 0f;
            if (_waitTime <= 0f)
            {
                NextLeg();
            }
        }
    }

    private void NextLeg()
    {
        if (_path.Count == 0)
        {
            _isMoving = false;
            if (_isBeginSequence)
            {
                _isBeginSequence = false;
                _isLevelBeginSequenceOver = true;
            }
            if (MoveCompleteEvent != null)
            {
                MoveCompleteEvent(transform.position);
            }
            return;
        }
        _from = new Vector2(_viewport.offsetX, _viewport.offsetY);
        _to = _path.Dequeue();
        _legTime = 0f;
        _legDuration = Vector2.Distance(_from, _to) * _boardScale / MOVE_SPEED;
    }

    private Vector2 ToOffset(GridCameraPointConfig point)
    {
        return new Vector2(point.col, point.row);
    }

    private void Place(Vector2 offset)
    {
        _viewport.SetOffset(offset.x, offset.y);
        transform.SetPositionXY(-_viewport.centerX, -_viewport.centerY, true);
    }
}
