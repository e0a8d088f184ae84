using System.Collections.Generic;

/// <summary>
/// The kinds of play a level holds, found from its targets and board.
/// </summary>
public class LevelModeInfo
{
    private HashSet<LevelModeType> _types = new HashSet<LevelModeType>();

    public void AddType(LevelModeType type)
    {
        _types.Add(type);
    }

    public bool HasType(LevelModeType type)
    {
        return _types.Contains(type);
    }
}
