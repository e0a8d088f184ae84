/// <summary>
/// What took stars away from the player.
/// </summary>
public enum UseStarSourceType
{
    Cheat,
    Task
}
