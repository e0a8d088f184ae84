using UnityEngine;

/// <summary>
/// Speeds the board up while a round keeps cascading: the game clock runs at the given factor of
/// its speed before the round, until the round ends.
/// </summary>
public class ElemMoveSpeedController
{
    private float _baseTimeScale = -1f;

    public void UpdateSpeed(float factor)
    {
        if (_baseTimeScale < 0f)
        {
            _baseTimeScale = Time.timeScale;
        }
        Time.timeScale = _baseTimeScale * factor;
    }

    public void Reset()
    {
        if (_baseTimeScale >= 0f)
        {
            Time.timeScale = _baseTimeScale;
            _baseTimeScale = -1f;
        }
    }
}
