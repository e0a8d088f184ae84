/// <summary>
/// Five keys: obj 0, anim 1, next 2, obj2 3 and anim2 4.
/// </summary>
public enum KeyCloseupEnum
{
    obj,
    anim,
    next,
    obj2,
    anim2
}
