/// <summary>
/// None is 0, so Win is 1 here, unlike GameResult, where Win is 0.
/// </summary>
public enum LevelResult
{
    None,
    Win,
    Failed,
    Quit
}
