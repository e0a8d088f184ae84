/// <summary>
/// Nine keys numbered 0 to 8, from active to mMaxCount.
/// </summary>
public enum KeyMapPointConfigEnum
{
    active,
    unactive,
    type,
    order,
    mutexPoints,
    cutscene,
    sAction,
    mActions,
    mMaxCount
}
