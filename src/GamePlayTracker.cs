using System;
using System.IO;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Records how a level is played, in memory from StartTrackGamePlay on: every swap (and whether it
/// matched), every shuffle, and the board and moves left after each round. At the end the record
/// is uploaded through the Tracker and written to GamePlayTrack/ under the persistent data path.
/// Nothing is recorded while active is off (a level tested from the editor).
/// </summary>
public class GamePlayTracker
{
    private const string TrackFolder = "GamePlayTrack";

    private static readonly GamePlayTracker _instance = new GamePlayTracker();

    public bool active = true;

    private MTJSONObject _record;
    private MTJSONObject _operations;
    private float _startTime;

    public static GamePlayTracker Instance
    {
        get { return _instance; }
    }

    public void StartTrackGamePlay()
    {
        if (!active)
        {
            _record = null;
            return;
        }
        _record = MTJSONObject.CreateDict();
        _operations = MTJSONObject.CreateList();
        _record.Set("startTime", TimeUtil.GetUTCTimestamp());
        _record.Set("operations", _operations);
        _startTime = Time.time;
    }

    public void TrackExchangeOperation(int row1, int col1, int row2, int col2, bool matched)
    {
        MTJSONObject operation = AddOperation("swap");
        if (operation == null)
        {
            return;
        }
        operation.Set("from", row1 + "," + col1);
        operation.Set("to", row2 + "," + col2);
        operation.Set("matched", matched);
    }

    public void TrackShuffle()
    {
        AddOperation("shuffle");
    }

    /// <summary>
    /// The active part of the board, one string a row: each cell "type:color:subType" of its
    /// element, "-" for a cell without one.
    /// </summary>
    public void TrackGridState(GridModel grid, LevelModel level)
    {
        MTJSONObject operation = AddOperation("grid");
        if (operation == null)
        {
            return;
        }
        _record.Set("level", level.id);
        _record.Set("seed", level.seedId);
        operation.Set("moves", level.moves);
        GridRange range = grid.activeRange;
        MTJSONObject rows = MTJSONObject.CreateList();
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            string[] cells = new string[range.maxCol - range.minCol + 1];
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = grid.GetActiveCellAt(row, col);
                ElementModel element = cell == null ? null : cell.element;
                cells[col - range.minCol] = element == null
                    ? "-"
                    : (int)element.type + ":" + (int)element.color + ":" + element.subType;
            }
            rows.Add(string.Join(" ", cells));
        }
        operation.Set("cells", rows);
    }

    public void UploadGamePlayTrack(GameResult result)
    {
        if (_record == null)
        {
            return;
        }
        _record.Set("result", result.ToString());
        Tracker.Instance.TrackGamePlay(result, _record);
    }

    public void SaveGamePlayTrackToFile(GameResult result)
    {
        if (_record == null)
        {
            return;
        }
        _record.Set("result", result.ToString());
        string folder = Path.Combine(Application.persistentDataPath, TrackFolder);
        try
        {
            Directory.CreateDirectory(folder);
        }
        catch (Exception e)
        {
            MTDebug.LogError("GamePlayTracker.SaveGamePlayTrackToFile: " + e.Message);
            return;
        }
        string fileName = _record.GetInt("level", 0) + "_" + _record.GetLong("startTime", 0) + ".json";
        FileUtil.SafeWriteAllText(Path.Combine(folder, fileName), _record.ToString());
    }

    private MTJSONObject AddOperation(string type)
    {
        if (_record == null)
        {
            return null;
        }
        MTJSONObject operation = MTJSONObject.CreateDict();
        operation.Set("op", type);
        operation.Set("time", Math.Round(Time.time - _startTime, 3));
        _operations.Add(operation);
        return operation;
    }
}
