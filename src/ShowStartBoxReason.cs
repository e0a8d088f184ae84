/// <summary>
/// keepSameReason is set to 7, leaving 5 and 6 unnamed after otherReason 4.
/// </summary>
public enum ShowStartBoxReason
{
    fromTask,
    fromMapButton,
    fromPriorLevel,
    fromCurrentFailedLevel,
    otherReason,
    keepSameReason = 7
}
