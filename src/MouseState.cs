/// <summary>
/// Empty is 0 and the default; MouseMoving is 1.
/// </summary>
public enum MouseState
{
    Empty,
    MouseMoving
}
