/// <summary>
/// Five values; Failed is 0, so it is the default.
/// </summary>
public enum LevelLogResult
{
    Failed,
    Succ,
    QuitLevel,
    QuitApp,
    QuitLevelWithoutSwap
}
