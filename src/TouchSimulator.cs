using System;
using UnityEngine;

/// <summary>
/// The touch source of a grid: follows the first finger that lands inside the grid's collider and
/// reports it to the registered handlers in the grid's local space (cell units): began, moved,
/// ended, and a long press once the finger has stayed down LONG_PRESS_TIME without moving.
/// </summary>
public class TouchSimulator : MonoBehaviour
{
    private const float LONG_PRESS_TIME = 0.5f;

    private Action<Vector2> _onTouchBegan;
    private Action<Vector2> _onTouchMoved;
    private Action<Vector2> _onTouchEnded;
    private Action<Vector2> _onLongPressed;

    private bool _isTouching;
    private bool _isLongPressed;
    private float _pressTime;

    public void RegisterEventHandler(Action<Vector2> onTouchBegan, Action<Vector2> onTouchMoved, Action<Vector2> onTouchEnded, Action<Vector2> onLongPressed)
    {
        _onTouchBegan = onTouchBegan;
        _onTouchMoved = onTouchMoved;
        _onTouchEnded = onTouchEnded;
        _onLongPressed = onLongPressed;
    }

    /// <summary>
    /// Drops the finger being followed: nothing more is reported for it.
    /// </summary>
    public void CancelTouch()
    {
        _isTouching = false;
    }

    private void Update()
    {
        if (Input.touchCount == 0)
        {
            _isTouching = false;
            return;
        }
        Touch touch = Input.GetTouch(0);
        Vector2 point = ToGridPoint(touch.position);
        switch (touch.phase)
        {
            case TouchPhase.Began:
                if (IsOnGrid(point))
                {
                    _isTouching = true;
                    _isLongPressed = false;
                    _pressTime = Time.time;
                    Raise(_onTouchBegan, point);
                }
                break;
            case TouchPhase.Moved:
                if (_isTouching)
                {
                    _isLongPressed = true;
                    Raise(_onTouchMoved, point);
                }
                break;
            case TouchPhase.Stationary:
                if (_isTouching && !_isLongPressed && Time.time - _pressTime >= LONG_PRESS_TIME)
                {
                    _isLongPressed = true;
                    Raise(_onLongPressed, point);
                }
                break;
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                if (_isTouching)
                {
                    _isTouching = false;
                    Raise(_onTouchEnded, point);
                }
                break;
        }
    }

    private static void Raise(Action<Vector2> handler, Vector2 point)
    {
        if (handler != null)
        {
            handler(point);
        }
    }

    private Vector2 ToGridPoint(Vector2 screenPoint)
    {
        Vector3 world = Camera.main.ScreenPointToRay(screenPoint).origin;
        return transform.InverseTransformPoint(world);
    }

    private bool IsOnGrid(Vector2 point)
    {
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        Vector2 d = point - box.offset;
        return Mathf.Abs(d.x) <= box.size.x * 0.5f && Mathf.Abs(d.y) <= box.size.y * 0.5f;
    }
}
