using System.Collections.Generic;
using System.Text;

/// <summary>
/// Lets a generator drop the same piece several times running: after a drop, with a chance of
/// chance percent, the next dropCount - 1 drops of that generator repeat it.
/// </summary>
public class MultiDropMode
{
    private int _dropCount;

    private int _chance;

    private Dictionary<IGenerateCondition, ElementPrototype> _current = new Dictionary<IGenerateCondition, ElementPrototype>();

    private Dictionary<IGenerateCondition, int> _left = new Dictionary<IGenerateCondition, int>();

    public MultiDropMode(int dropCount, int chance)
    {
        _dropCount = dropCount;
        _chance = chance;
    }

    /// <summary>
    /// The piece to repeat for this generator, or null when no repeat is due.
    /// </summary>
    public ElementPrototype TryGetElementPrototype(IGenerateCondition condition)
    {
        int left;
        if (!_left.TryGetValue(condition, out left) || left <= 0)
        {
            return null;
        }
        _left[condition] = left - 1;
        return _current[condition];
    }

    public void RegisterElementPrototype(IGenerateCondition condition, ElementPrototype ep)
    {
        if (UnityEngine.Random.Range(0, 100) < _chance)
        {
            _current[condition] = ep;
            _left[condition] = _dropCount - 1;
        }
    }

    public string GetDebugInfo()
    {
        StringBuilder info = new StringBuilder();
        info.AppendFormat("MultiDrop count:{0} chance:{1}%", _dropCount, _chance);
        int index = 0;
        foreach (KeyValuePair<IGenerateCondition, int> pair in _left)
        {
            info.AppendFormat("\n#{0} {1} left:{2}", index++, _current[pair.Key], pair.Value);
        }
        return info.ToString();
    }
}
