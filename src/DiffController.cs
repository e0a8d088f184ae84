/*
 * Picks a board seed for each level from difficulty buckets described in a config string.
 * LevelDiffInfo parses the string into upper bounds and seed lists. UpdateCurrSegment chooses the
 * bucket for a difficulty factor, and currSeed hands out that bucket's seeds in shuffled order.
 * DiffController caches one LevelDiffInfo per level and calls the two in that order.
 */
using QuabeRex.Utils;
using System;
using System.Collections.Generic;

class LevelDiffInfo
{
    int[] _segmentRange;
    int[][] _segmentSeeds;
    int _currSegment = -1;
    int _currSeed = -1;

    /// <summary>
    /// Format, traced: "10:1,2,3;20:4,5;6,7" gives bounds [10,20] and seeds [[1,2,3],[4,5],[6,7]].
    /// The last segment has no ':' (pos is -1), so Substring(0) takes it whole. A null or empty
    /// string leaves both arrays null, and every seed is then 0.
    /// </summary>
    public LevelDiffInfo(string conf)
    {
        if (string.IsNullOrEmpty(conf)) return;
        var segments = conf.Split(';');
        _segmentRange = new int[segments.Length - 1];
        _segmentSeeds = new int[segments.Length][];
        
        for (int i = 0, len = segments.Length; i < len; i++)
        {
            var seg = segments[i];
            if (string.IsNullOrEmpty(seg)) continue;
            var pos = seg.IndexOf(':');
            if (pos != -1)
            {
                _segmentRange[i] = int.Parse(seg.Substring(0, pos));
            }
            var seedsStr = seg.Substring(pos + 1).Split(',');
            _segmentSeeds[i] = new int[seedsStr.Length];
            for (int j = 0, jlen = seedsStr.Length; j < jlen; j++)
            {
                _segmentSeeds[i][j] = int.Parse(seedsStr[j]);
            }
        }
    }

    /// <summary>
    /// Requires UpdateCurrSegment to have run first, since _currSegment starts at -1. Each read
    /// advances the position; after the last seed it restarts at 0 on a reshuffled array, so each
    /// seed is returned once per pass.
    /// </summary>
    public int currSeed
    {
        get
        {
            if (_segmentRange == null) return 0;
            ++_currSeed;
            if (_currSeed == _segmentSeeds[_currSegment].Length)
            {
                _currSeed = 0;
                DataUtil.ShuffleArray(_segmentSeeds[_currSegment], 0, 0xffffff);
            }
            return _segmentSeeds[_currSegment][_currSeed];
        }
    }

    /// <summary>
    /// With bounds [10,20], a factor of 15 selects segment 1 (first bound it is below), and 25
    /// selects segment 2, the one past all bounds. The seeds are reshuffled and the position reset
    /// only when the segment actually changes.
    /// </summary>
    public void UpdateCurrSegment(int diffFactor)
    {
        if (_segmentRange == null) return;
        int newSegment = -1;
        for (int i = 0, len = _segmentRange.Length; i < len; i++)
        {
            if (diffFactor < _segmentRange[i])
            {
                newSegment = i;
                break;
            }
        }
        if (newSegment == -1) newSegment = _segmentRange.Length;
        if (_currSegment != newSegment)
        {
            _currSegment = newSegment;
            _currSeed = -1;
            DataUtil.ShuffleArray(_segmentSeeds[_currSegment], 0, 0xffffff);
        }
    }
}


public class DiffController
{
    Dictionary<int, LevelDiffInfo> _lvDiffInfos;
    /// <summary>
    /// Any value of 0 or more overrides the computed seed for every level.
    /// </summary>
    public int debugSeed = -1;

    public DiffController()
    {
        _lvDiffInfos = new Dictionary<int, LevelDiffInfo>();
    }

    public int GetLevelSeed(int level, int diffFactor, string diffConf)
    {
        if (debugSeed > -1) return debugSeed;
        // The config string is parsed only on the first call for a level; a different diffConf for
        // that level on later calls is ignored.
        if (!_lvDiffInfos.ContainsKey(level)) _lvDiffInfos.Add(level, new LevelDiffInfo(diffConf));
        _lvDiffInfos[level].UpdateCurrSegment(diffFactor);
        return _lvDiffInfos[level].currSeed;
    }

}
