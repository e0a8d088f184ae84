/// <summary>
/// Win aliases Pass at 0, then Fail is 1 and Quit is 2.
/// </summary>
public enum GameResult
{
    Pass,
    Win = Pass,
    Fail,
    Quit
}
