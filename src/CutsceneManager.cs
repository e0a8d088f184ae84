/*
 * Starts cutscenes and tracks each running one with its start type until it finishes. Play loads a
 * cutscene by name and first stops a running block cutscene or skips a running feedback one. For
 * block types it also enters the cutscene environment state, shows the black bars and resets the
 * camera size. OnCutsceneFinished undoes those steps, drops the entry, raises the finish event and
 * destroys the cutscene's object. Both start and finish go out through EventManager with the
 * cutscene and its start type.
 */
using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using UnityEngine;

public class CutsceneManager : MonoBehaviour
{
    public static string CutsceneStartEvent = "CutsceneManagerCutsceneStart";
    public static string CutsceneFinishEvent = "CutsceneManagerCutsceneFinish";

    [SerializeField] private MapCamera _camera;


    private Cutscene _currBlockCutscene;
    private Cutscene _currFeedbackCutscene;

    private Dictionary<Cutscene, CutsceneStartType> _cutscenes = new Dictionary<Cutscene, CutsceneStartType>();

    /// <summary>
    /// Static: filled by AddTaskCutsceneNamePathMap and read by GetPath, independently of any
    /// manager instance.
    /// </summary>
    private static Dictionary<string, string> _cutsceneNamePathMap = new Dictionary<string, string>();

    /// <summary>
    /// 添加按关卡分类的动画路径
    /// </summary>
    public static void AddTaskCutsceneNamePathMap(string name, string area)
    {
        // Dictionary.Add throws if the same name is registered twice.
        _cutsceneNamePathMap.Add(name, string.Format("Assets/Art/AbResources/Cutscence/{0}/{1}.prefab", area, name));
    }

    /// <summary>
    /// 如果找不到指定的路径，则返回默认路径
    /// </summary>
    public static string GetPath(string name)
    {
        if (_cutsceneNamePathMap.ContainsKey(name))
        {
            return _cutsceneNamePathMap[name];
        }
        // A name with no registered area falls back to a path under Cutscenes/, so "intro" gives
        // "Cutscenes/intro".
        return string.Format("Cutscenes/{0}", name);
    }

    public static CutsceneManager Current
    {
        get { return SingleObject.Get<CutsceneManager>(); }
    }

    public Cutscene Play(string cutsceneName, CutsceneStartType startType, bool trackable = false)
    {
        if (string.IsNullOrEmpty(cutsceneName))
            return null;

        // Block is tested with Has, so it can match more than one start type; feedback needs an
        // exact match.
        var block = CutsceneStartType.Block.Has(startType);
        var feedback = startType == CutsceneStartType.Feedback;
        if (block)
        {
            if (startType == CutsceneStartType.Task && MapManager.Current != null)
            {
                MapManager.Current.UpdateViews();
            }
            if (_currBlockCutscene != null)
            {
                _currBlockCutscene.Stop();
            }
        }

        if (feedback && _currFeedbackCutscene != null)
        {
            _currFeedbackCutscene.Skip();
        }

        var cutscene = AssetUtility.GetCutscene(cutsceneName);
        // A cutscene that is already tracked is returned as it is and not replayed.
        if (_cutscenes.ContainsKey(cutscene))
        {
            return cutscene;
        }

        // Subscribed once per tracked cutscene; OnCutsceneFinished unsubscribes.
        cutscene.CutsceneFinished += OnCutsceneFinished;
        if (block)
        {
            _currBlockCutscene = cutscene;

            HopEnvController.Current.Status = HopEnvStatus.Cutscene;
            ContentUIBase<BlackBar>.Current.Show();
            _camera.SetOrthographicSizeToDefault();
        }

        if (feedback)
        {
            _currFeedbackCutscene = cutscene;
        }

        // Entries whose cutscene object was destroyed compare equal to null and are purged. The
        // keys are copied first because a dictionary cannot be changed while it is being iterated.
        var keys = new List<Cutscene>(_cutscenes.Keys);
        foreach (var c in keys)
        {
            if (c == null)
                _cutscenes.Remove(c);
        }

        cutscene.trackable = trackable;
        _cutscenes.Add(cutscene, startType);
        EventManager.ExecuteEvent(CutsceneStartEvent, cutscene, startType);
        cutscene.Play();

        if (trackable)
        {
            Tracker.Instance.Track("startCutscene", cutsceneName);
        }

        return cutscene;
    }

    public bool Has(string cutsceneName)
    {
        return Get(cutsceneName) != null;
    }

    public bool Has(CutsceneStartType startType)
    {
        return Get(startType) != null;
    }

    public Cutscene Get(string cutsceneName)
    {
        foreach (var pair in _cutscenes)
        {
            if (pair.Key != null)
            {
                // Names match case-insensitively, and the first match in dictionary order wins.
                if (string.Equals(pair.Key.name, cutsceneName, System.StringComparison.OrdinalIgnoreCase))
                    return pair.Key;
            }
        }

        return null;
    }

    public Cutscene Get(CutsceneStartType startType)
    {
        // Block and Feedback return their current slot directly. Other types search the tracked
        // entries for one whose stored type is covered by startType.
        if (startType == CutsceneStartType.Block)
            return _currBlockCutscene;

        if (startType == CutsceneStartType.Feedback)
            return _currFeedbackCutscene;

        foreach (var pair in _cutscenes)
        {
            if (pair.Key != null)
            {
                if (startType.Has(pair.Value))
                    return pair.Key;
            }
        }

        return null;
    }

    private void OnCutsceneFinished(System.Object sender, CutsceneEventArgs e)
    {
        var cutscene = (Cutscene) sender;
        cutscene.CutsceneFinished -= OnCutsceneFinished;

        // The indexer throws if the sender is no longer tracked.
        var startType = _cutscenes[cutscene];

        if (startType == CutsceneStartType.Feedback)
        {
            _currFeedbackCutscene = null;
        }

        if (CutsceneStartType.Block.Has(startType))
        {
            _currBlockCutscene = null;

            _camera.SetOrthographicSizeToDefault();
            // The status is reset only if it is still Cutscene, so a status set elsewhere during
            // the cutscene is kept.
            if (HopEnvController.Current.Status == HopEnvStatus.Cutscene)
                HopEnvController.Current.Status = HopEnvStatus.Normal;
            ContentUIBase<BlackBar>.Current.Hide();
        }

        // Removed before the finish event, so handlers that call Has or Get no longer see the
        // cutscene.
        _cutscenes.Remove(cutscene);
        EventManager.ExecuteEvent(CutsceneFinishEvent, cutscene, startType);
        Destroy(cutscene.gameObject);
    }
}
