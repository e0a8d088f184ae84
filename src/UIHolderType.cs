/// <summary>
/// The UI layers under the canvas, named as their holder objects.
/// </summary>
public enum UIHolderType
{
    None,
    HUD,
    Box,
    Info,
    Effect
}
