using UnityEngine;

/// <summary>
/// One leg of a piece's shake: the way it moves, for how long and how far.
/// </summary>
public class ElementShakeInfo
{
    public Vector2 direction;

    public float time;

    public float magnitude;

    public ElementShakeInfo(Vector2 direction, float time, float magnitude)
    {
        this.direction = direction;
        this.time = time;
        this.magnitude = magnitude;
    }
}
