/// <summary>
/// Eight values numbered 0 to 7, from NONE to DIY.
/// </summary>
public enum PopupEffectType
{
    NONE,
    SLIDE_UP,
    SLIDE_DOWN,
    SLIDE_LEFT,
    SLIDE_RIGHT,
    FADE,
    JELLY,
    DIY
}
