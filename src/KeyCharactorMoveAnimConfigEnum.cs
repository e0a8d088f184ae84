/// <summary>
/// Five keys: id is 0, then walkSpeed, walkAnim, runSpeed and runAnim are 1 to 4.
/// </summary>
public enum KeyCharactorMoveAnimConfigEnum
{
    id,
    walkSpeed,
    walkAnim,
    runSpeed,
    runAnim
}
