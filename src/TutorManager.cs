using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The level and start box tutorials, from the tutoConf config: each row is a step shown once (by
/// its "id", remembered in the user's passed tutorials) in the scene named "actScene" (as the
/// scene registered its objects: "start", "level"), on level "actLv", when the scene asks with
/// its "trigger" and, for move-driven checks, when "tiggermove" moves have been used (-1: at the
/// level's first check). While a step shows, the board only lets its control cells move
/// ("ctrlCells"), "isBlock" stops the board, "useProp" 1 lets props be used and 2 makes them the
/// only move. Ending a step goes on to "nextIndex" when it names one. tutoinswitchscenconf holds
/// the pictures shown between scenes, checked with the tutorial pictures by CheckTutorImage.
/// </summary>
public class TutorManager : Singleton<TutorManager>
{
    private const string TUTO_CONF = "tutoConf";
    private const string SWITCH_SCENE_CONF = "tutoinswitchscenconf";
    private const string LEVEL_SCENE = "level";

    private static int _currentSceneTutor;

    public bool active = true;

    private List<MTJSONObject> _tutors = new List<MTJSONObject>();
    private List<MTJSONObject> _switchSceneTutors = new List<MTJSONObject>();
    private Dictionary<string, TutorObj> _scenes = new Dictionary<string, TutorObj>();
    private MTJSONObject _current;
    private TutorLayer _layer;
    private bool _isInLevel;
    private List<GridPosition> _highlightCells = new List<GridPosition>();
    private List<GridPosition> _ctrlCells = new List<GridPosition>();

    /// <summary>
    /// The id of the step showing in this scene, 0 for none.
    /// </summary>
    public static int CurrentSceneTutor
    {
        get { return _currentSceneTutor; }
        set { _currentSceneTutor = value; }
    }

    public static bool isTutorAct()
    {
        return _currentSceneTutor != 0;
    }

    public static void UnRegist(string name)
    {
        TutorManager manager = Instance;
        manager._scenes.Remove(name);
        if (manager._current != null && Str(manager._current, KeytutoConfEnum.actScene) == name)
        {
            manager.Close();
        }
    }

    public void Init()
    {
        _tutors = ReadRows(TUTO_CONF);
        _switchSceneTutors = ReadRows(SWITCH_SCENE_CONF);
    }

    public void Register(string name, TutorObj tutorObj)
    {
        _scenes[name] = tutorObj;
    }

    /// <summary>
    /// Starts the step due now, if any, showing it after delay seconds; true when one starts.
    /// costMoves below 0 asks for steps that don't wait for moves.
    /// </summary>
    public bool CheckActive(int trigger, float delay, int levelId, int costMoves, bool firstTime = false)
    {
        if (isTutorAct() || !active || !CommonConfig.OpenTutor || !GameConfig.Instance.enableTutor)
        {
            return false;
        }
        for (int i = 0; i < _tutors.Count; i++)
        {
            MTJSONObject conf = _tutors[i];
            if (!IsDue(conf, trigger, levelId))
            {
                continue;
            }
            if (costMoves >= 0)
            {
                int moves = Int(conf, KeytutoConfEnum.tiggermove, -1);
                if (moves < 0 ? !firstTime : moves != costMoves)
                {
                    continue;
                }
            }
            Activate(conf, delay);
            return true;
        }
        return false;
    }

    public bool CheckHasNextTutorial(int trigger, int levelId)
    {
        for (int i = 0; i < _tutors.Count; i++)
        {
            if (_tutors[i] != _current && IsDue(_tutors[i], trigger, levelId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ends the step showing: it counts as passed (unless "isShowOnce" is 0) and the step it names
    /// next starts; a level step that leads nowhere hands the board back to the level.
    /// </summary>
    public void TutoDone()
    {
        MTJSONObject done = _current;
        if (done == null)
        {
            return;
        }
        if (Int(done, KeytutoConfEnum.isShowOnce, 1) == 1)
        {
            GameManager.Instance.User.SetTutorPassed(Int(done, KeytutoConfEnum.id));
        }
        Close();
        int nextId = Int(done, KeytutoConfEnum.nextIndex);
        for (int i = 0; nextId > 0 && i < _tutors.Count; i++)
        {
            if (Int(_tutors[i], KeytutoConfEnum.id) == nextId && _scenes.ContainsKey(Str(_tutors[i], KeytutoConfEnum.actScene)))
            {
                Activate(_tutors[i], 0f);
                return;
            }
        }
        if (Str(done, KeytutoConfEnum.actScene) == LEVEL_SCENE && LevelController.Current != null)
        {
            LevelController.Current.OnTutorFinished(Int(done, KeytutoConfEnum.useProp) == 0);
        }
    }

    /// <summary>
    /// Whether a cell may be moved: any cell when no step shows or the step has no control cells.
    /// </summary>
    public bool IsAllowMove(CellModel cell)
    {
        if (!isTutorAct() || _ctrlCells.Count == 0)
        {
            return true;
        }
        return cell != null && _ctrlCells.Contains(new GridPosition(cell.row, cell.col));
    }

    public bool CheckCellClickable(List<CellModel> cells)
    {
        if (_ctrlCells.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < cells.Count; i++)
        {
            if (_ctrlCells.Contains(new GridPosition(cells[i].row, cells[i].col)))
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckCellHighlight(CellModel cell)
    {
        return cell != null && _highlightCells.Contains(new GridPosition(cell.row, cell.col));
    }

    /// <summary>
    /// Checks that every picture the tutorials name is in Resources/Tutorial; info lists the
    /// missing ones.
    /// </summary>
    public bool CheckTutorImage(out string info)
    {
        List<string> missing = new List<string>();
        List<MTJSONObject> rows = new List<MTJSONObject>(_tutors);
        rows.AddRange(_switchSceneTutors);
        for (int i = 0; i < rows.Count; i++)
        {
            string img = rows[i].GetString(KeytutoConfEnum.img.ToString());
            if (!string.IsNullOrEmpty(img) && !missing.Contains(img) && AssetUtility.CreateTutorImage(img) == null)
            {
                missing.Add(img);
            }
        }
        info = missing.Count == 0 ? "Tutor images OK" : "Tutor images missing: " + string.Join(", ", missing.ToArray());
        return missing.Count == 0;
    }

    internal static int Int(MTJSONObject conf, KeytutoConfEnum key, int defaultValue = 0)
    {
        return conf.GetInt(key.ToString(), defaultValue);
    }

    internal static string Str(MTJSONObject conf, KeytutoConfEnum key)
    {
        return conf.GetString(key.ToString());
    }

    /// <summary>
    /// A list of cells written as [row, col] pairs.
    /// </summary>
    internal static List<GridPosition> Cells(MTJSONObject conf, KeytutoConfEnum key)
    {
        List<GridPosition> cells = new List<GridPosition>();
        MTJSONObject list = conf[key.ToString()];
        for (int i = 0; list != null && i < list.count; i++)
        {
            cells.Add(new GridPosition(list[i][0].i, list[i][1].i));
        }
        return cells;
    }

    private static List<MTJSONObject> ReadRows(string name)
    {
        List<MTJSONObject> rows = new List<MTJSONObject>();
        MTJSONObject config = GameConfig.Instance.GetConfig(name, true);
        if (config == null || config.count == 0)
        {
            MTDebug.LogError("TutorManager::Init: Config " + name + " is null.");
            return rows;
        }
        var enumerator = config.dict.GetEnumerator();
        enumerator.MoveNext();
        rows.AddRange(enumerator.Current.Value.dict.Values);
        return rows;
    }

    private bool IsDue(MTJSONObject conf, int trigger, int levelId)
    {
        return Int(conf, KeytutoConfEnum.actLv) == levelId
            && Int(conf, KeytutoConfEnum.trigger) == trigger
            && _scenes.ContainsKey(Str(conf, KeytutoConfEnum.actScene))
            && (GameConfig.Instance.debugTutor || !GameManager.Instance.User.IsTutorPassed(Int(conf, KeytutoConfEnum.id)));
    }

    private void Activate(MTJSONObject conf, float delay)
    {
        _current = conf;
        _currentSceneTutor = Int(conf, KeytutoConfEnum.id);
        _highlightCells = Cells(conf, KeytutoConfEnum.hightCells);
        _ctrlCells = Cells(conf, KeytutoConfEnum.ctrlCells);
        LevelController level = LevelController.Current;
        _isInLevel = Str(conf, KeytutoConfEnum.actScene) == LEVEL_SCENE && level != null;
        if (_isInLevel)
        {
            int useProp = Int(conf, KeytutoConfEnum.useProp);
            level.IsShowTutor = Int(conf, KeytutoConfEnum.isBlock) == 1;
            level.CanUsePropWhenShowTutor = useProp > 0;
            level.MustUsePropWhenShowTutor = useProp > 1;
            level.TutorReferenceCount++;
        }
        StartCoroutine(ShowLayer(conf, delay));
    }

    private IEnumerator ShowLayer(MTJSONObject conf, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (_current != conf)
        {
            yield break;
        }
        GameObject go = new GameObject("TutorLayer", typeof(RectTransform));
        Singleton<UIManager>.Instance.AddToHolder(UIHolderType.Effect, go.transform);
        _layer = go.AddComponent<TutorLayer>();
        _layer.Show(conf, _scenes[Str(conf, KeytutoConfEnum.actScene)]);
    }

    private void Close()
    {
        if (_layer != null)
        {
            Destroy(_layer.gameObject);
            _layer = null;
        }
        LevelController level = LevelController.Current;
        if (_isInLevel && level != null)
        {
            level.IsShowTutor = false;
            level.CanUsePropWhenShowTutor = false;
            level.MustUsePropWhenShowTutor = false;
            level.TutorReferenceCount--;
        }
        _isInLevel = false;
        _current = null;
        _currentSceneTutor = 0;
        _highlightCells.Clear();
        _ctrlCells.Clear();
    }
}
