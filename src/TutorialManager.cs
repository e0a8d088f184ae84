/*
 * Runs tutorial prefabs and reacts to game events. TutorialManager indexes TutorialTrigger and
 * TutorialId components under two holder objects by their event key, turns each subscribed global
 * event (cutscene finish, environment controller init or status, UI view show start or finish) and
 * its own tutorial starts and finishes into the same kind of key, and lets matching triggers fire
 * and matching ids complete. Play instantiates a prefab from Tutorials/ under the manager;
 * Tutorial.Play reports back through StartATutorial, and Tutorial.Stop through FinishATutorial,
 * which destroys the instance, broadcasts the finish and plays the chained readyTutorialName.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;

/// <summary>
/// Controlls the process of tutorial.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public GameObject tutorialIdsHolder;
    public GameObject tutorialTriggersHolder;

    /// <summary>
    /// The tutorial currently running, set by StartATutorial and cleared when that same tutorial is
    /// removed.
    /// </summary>
    private Tutorial _tutorial;
    private string _lastTutorialId;
    /// <summary>
    /// Both maps group components by the key of their event info; several components may share a
    /// key and keep the order GetComponentsInChildren returned.
    /// </summary>
    private Dictionary<string, List<TutorialTrigger>> _tutorialTriggers = new Dictionary<string, List<TutorialTrigger>>();
    private Dictionary<string, List<TutorialId>> _tutorialIds = new Dictionary<string, List<TutorialId>>();

    public static string TutorialStartEvent = "TutorialManagerTutorialStartEvent";
    public static string TutorialFinishEvent = "TutorialManagerTutorialFinishEvent";

    public static TutorialManager Current { get { return SingleObject.Get<TutorialManager>(); } }

    #region MonoBehaviour Callbacks
    private void Awake()
    {
        TutorialId[] tutorialIds = tutorialIdsHolder.GetComponentsInChildren<TutorialId>();
        foreach (TutorialId tutorialId in tutorialIds)
        {
            // Ids whose completion event type is None are never indexed, so they can't be
            // completed through this manager.
            if (tutorialId.completeEventInfo.eventType != TutorialManagerTiggerEventType.None)
            {
                List<TutorialId> ids;
                string key = tutorialId.completeEventInfo.Key();
                if (!_tutorialIds.TryGetValue(key, out ids))
                {
                    ids = new List<TutorialId>();
                    _tutorialIds.Add(key, ids);
                }
                ids.Add(tutorialId);
            }
        }

        TutorialTrigger[] tutorialTriggers = tutorialTriggersHolder.GetComponentsInChildren<TutorialTrigger>();
        foreach (TutorialTrigger tutorialTrigger in tutorialTriggers)
        {
            if (tutorialTrigger.triggerEventInfo.eventType != TutorialManagerTiggerEventType.None)
            {
                string key = tutorialTrigger.triggerEventInfo.Key();
                List<TutorialTrigger> triggers;
                if (!_tutorialTriggers.TryGetValue(key, out triggers))
                {
                    triggers = new List<TutorialTrigger>();
                    _tutorialTriggers.Add(key, triggers);
                }
                triggers.Add(tutorialTrigger);
            }
        }

        // Each registration is undone in OnDestroy with the same event name and handler.
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.RegisterEvent(HopEnvController.InitFinishedEvent, OnHopEnvControllerInitFinished);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.RegisterEvent<string>("UI_VIEW_SHOW_FINISHED", OnUIShowFinished);
        EventManager.RegisterEvent<string>("UI_VIEW_SHOW_START", OnUIShowStart);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.UnregisterEvent(HopEnvController.InitFinishedEvent, OnHopEnvControllerInitFinished);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.UnregisterEvent<string>("UI_VIEW_SHOW_FINISHED", OnUIShowFinished);
        EventManager.UnregisterEvent<string>("UI_VIEW_SHOW_START", OnUIShowStart);
    }
    #endregion

    public Tutorial Tutorial { get { return _tutorial; } }

    /// <summary>
    /// Last finished tutorial's id.
    /// </summary>
    public string LastTutorialId { get { return _lastTutorialId; } }

    public void StartATutorial(Tutorial tutorial)
    {
        // A null tutorial is reported with an empty id.
        string tutorialId = tutorial == null ? string.Empty : tutorial.gameObject.name;
        _tutorial = tutorial;
        // Listeners hear the start broadcast before triggers and ids keyed on this start are
        // processed.
        EventManager.ExecuteEvent<string>(TutorialStartEvent, tutorialId);
        UpdateTutorialIds(TutorialManagerTiggerEventType.TutorialStart, tutorialId);
    }

    public void FinishATutorial(Tutorial tutorial)
    {
        string tutorialId = string.Empty;
        string nextTutorialName = string.Empty;
        // Name and follow-up are read before RemoveTutorial destroys the object.
        if (tutorial != null)
        {
            tutorialId = tutorial.gameObject.name;
            nextTutorialName = tutorial.readyTutorialName;
        }

        RemoveTutorial(tutorial);
        EventManager.ExecuteEvent<string>(TutorialFinishEvent, tutorialId);
        UpdateTutorialIds(TutorialManagerTiggerEventType.TutorialFinishd, tutorialId);
        // An empty readyTutorialName makes Play return null, ending the chain.
        Play(nextTutorialName);
    }

    public Tutorial Play(string tutorialName)
    {
        // Returns null for an empty name, a prefab that fails to load or one without a Tutorial
        // component.
        if (!string.IsNullOrEmpty(tutorialName))
        {
            GameObject go = AssetUtility.InstantiatePrefab("Tutorials/" + tutorialName, true, true);
            if (go != null)
            {
                Tutorial tutorial = go.GetComponent<Tutorial>();
                if (tutorial != null)
                {
                    // Passing false keeps the prefab's local layout instead of its world position
                    // under the manager.
                    go.transform.SetParent(this.transform, false);
                    tutorial.Play();
                    return tutorial;
                }
            }
        }

        return null;
    }

    private void RemoveTutorial(Tutorial tutorial)
    {
        if (tutorial != null)
        {
            // Only the current tutorial updates LastTutorialId; any other one passed in is just
            // destroyed.
            if (tutorial == _tutorial)
            {
                _lastTutorialId = _tutorial.name;
                _tutorial = null;
            }
            Destroy(tutorial.gameObject);
        }
    }

    private void UpdateTutorialIds(TutorialManagerTiggerEventType type, string stringParam)
    {
        // The key is built the same way as each component's Key(), so, say, a CutsceneFinished
        // event for a cutscene name reaches components configured with that type and name.
        string key = TutorialManagerEventInfo.Key(type, stringParam);
        if (_tutorialTriggers.ContainsKey(key))
        {
            foreach (TutorialTrigger trigger in _tutorialTriggers[key])
            {
                // Triggers are tried in order and the first one that fires stops the loop, so at
                // most one trigger fires per event.
                if (trigger.TryTrigger())
                {
                    break;
                }
            }
        }

        if (_tutorialIds.ContainsKey(key))
        {
            foreach (TutorialId tutorialId in _tutorialIds[key])
            {
                // Every id with the key is offered completion, independent of the trigger result.
                tutorialId.TryComplete();
            }
        }
    }

    #region Event callback

    public void OnCutsceneFinished(global::CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        UpdateTutorialIds(TutorialManagerTiggerEventType.CutsceneFinished, cutscene.name);
    }

    public void OnUIShowStart(string key)
    {
        UpdateTutorialIds(TutorialManagerTiggerEventType.UIViewShowStart, key);
    }

    public void OnUIShowFinished(string key)
    {
        UpdateTutorialIds(TutorialManagerTiggerEventType.UIViewShowDone, key);
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // The status's enum name is the string part of the key.
        UpdateTutorialIds(TutorialManagerTiggerEventType.HopEvnControllerUpdated, status.ToString());
    }

    public void OnHopEnvControllerInitFinished()
    {
        UpdateTutorialIds(TutorialManagerTiggerEventType.HopEnvControllerInitFinish, string.Empty);
    }

    #endregion
}


/// <summary>
/// Single tutorial. One game object have only one tutorial component.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public static string StartProjectEvents = "StartProjectEvents";
    public static string FinishProjectEvents = "FinishProjectEvents";
    public static string ArrowImage = "ArrowImage";
    public static string DialogView = "DialogView";

    [Tooltip("Path of the target will keep visible when tutorial started. When this is specified, the Target under it will be ignored.")]
    [SerializeField]
    private string _targetPath;

    private TutorialedObj _tutorialedObj;

    [SerializeField]
    private string[] _unvisibleTargetPaths;

    [SerializeField]
    [Tooltip("Path of the target to click with, after clicking the tutorial will be ended. When this is specified, the Click Target under it will be ignored.")]
    private string _clickTargetPath;

    [Tooltip("GameObject path, Arrow will be set at this object position.")]
    [SerializeField]
    private string _arrowPostionObjPath;

    public string readyTutorialName;
    public float clickDelayTime;

    private GameObject _target;
    private Transform _targetParentBak;
    private GameObject _clickTarget;
    private GameObject _arrowPostionObj;
    /// <summary>
    /// Direct children by name, filled in Awake; looked up for StartProjectEvents,
    /// FinishProjectEvents and ArrowImage.
    /// </summary>
    private Dictionary<string, Transform> _children = new Dictionary<string, Transform>();
    private RectTransform _contentTrans;
    /// <summary>
    /// Objects this tutorial hid, reactivated in Stop.
    /// </summary>
    private List<GameObject> _unvisibleTargetPathGameObjects = new List<GameObject>();

    /// <summary>
    /// Positive values make Play schedule Stop after this delay; the default -1 disables it.
    /// </summary>
    public float autoFinishTimeLength = -1.0f;

    public int Id
    {
        get
        {
            return ExtractId(gameObject.name);
        }
    }

    public static int ExtractId(string name)
    {
        // Uses the text before the first dot, e.g. "12.ShowShop" gives 12; int.Parse throws if
        // that part is not a number.
        return int.Parse(name.Split('.')[0]);
    }

    public void Play()
    {
        gameObject.SetActive(true);

        // Start Events.
        if (_children.ContainsKey(StartProjectEvents))
        {
            ProjectBaseEvent[] startEvents = _children[StartProjectEvents].GetComponents<ProjectBaseEvent>();
            for (int i = 0; i < startEvents.Length; ++i)
            {
                startEvents[i].Execute();
            }
        }

        // GameObject.Find sees only active objects, so target, click target and arrow paths must
        // point at active ones when Play runs.
        if (_targetPath != string.Empty)
        {
            _target = GameObject.Find(_targetPath);
        }
        _tutorialedObj = null;
        if (_target != null)
        {
            _tutorialedObj = _target.GetComponent<TutorialedObj>();
        }
        // With a TutorialedObj the target stays in place and the tutorial's own children move into
        // a full-stretch Content container placed first.
        if (_tutorialedObj != null)
        {
            GameObject contentObj = new GameObject("Content");
            _contentTrans = contentObj.AddComponent<RectTransform>();
            _contentTrans.SetParent(transform);
            _contentTrans.anchorMin = Vector2.zero;
            _contentTrans.anchorMax = Vector2.one;
            _contentTrans.pivot = Vector2.one * 0.5f;
            _contentTrans.sizeDelta = Vector2.zero;
            _contentTrans.localScale = Vector3.one;
            _contentTrans.localRotation = Quaternion.identity;
            _contentTrans.SetAsFirstSibling();

            int count = transform.childCount;
            // Going down from the last index keeps the remaining indices valid, and stopping above
            // 0 leaves out Content, which sits at index 0.
            for (int i = count - 1; i > 0; i--)
            {
                transform.GetChild(i).SetParent(_contentTrans);
            }
        }

        if (string.IsNullOrEmpty(_clickTargetPath))
        {
            // Without a click target path, a click anywhere on the tutorial object ends it.
            _clickTarget = gameObject;
        }
        else
        {
            _clickTarget = GameObject.Find(_clickTargetPath);
        }

        _arrowPostionObj = GameObject.Find(_arrowPostionObjPath);

        StartCoroutine(MoveTargetAboveTutorialNextFrame());
        if (_clickTarget != null)
        {
            EventTriggerListener listener = EventTriggerListener.Get(_clickTarget);
            listener.onClick += OnClickTarget;
        }

        TutorialManager.Current.StartATutorial(this);

        Tracker.Instance.TrackTutor(Id, 0, 1);

        if(autoFinishTimeLength>0)
        {
            gameObject.RunActions(new MTDelayTime(autoFinishTimeLength), new MTCallFunc(()=>{ Stop(); }));
        }
    }

    public void Stop()
    {
        // Stop undoes Play in reverse: hide, restore hidden objects, release or return the target,
        // unsubscribe the click, run finish events, then report to the manager, which destroys
        // this object.
        gameObject.SetActive(false);
        for (int i = 0; i < _unvisibleTargetPathGameObjects.Count; ++i)
        {
            _unvisibleTargetPathGameObjects[i].SetActive(true);
        }

        if (_tutorialedObj != null)
        {
            _tutorialedObj.End();
        }
        else if (_target != null)
        {
            _target.transform.SetParent(_targetParentBak);
        }
        if (_clickTarget != null)
        {
            EventTriggerListener listener = EventTriggerListener.Get(_clickTarget);
            listener.onClick -= OnClickTarget;
        }

        // Finish Events.
        if (_children.ContainsKey(FinishProjectEvents))
        {
            ProjectBaseEvent[] finishEvents = _children[FinishProjectEvents].GetComponents<ProjectBaseEvent>();
            for (int i = 0; i < finishEvents.Length; ++i)
            {
                finishEvents[i].Execute();
            }
        }

        TutorialManager.Current.FinishATutorial(this);

        Tracker.Instance.TrackTutor(Id, 1, 1);
    }

   
    private void Awake()
    {
        // Instantiated copies carry a "(Clone)" suffix; removing it keeps Id parsing and the names
        // broadcast by the manager equal to the prefab name.
        gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            // Dictionary.Add throws on two children with the same name.
            _children.Add(child.name, child);
        }
    }

    private System.Collections.IEnumerator Start()
    {
        // Waits one frame; then, if Play built a Content container, it gets an overriding Canvas
        // on the Tutor layer at order 10.
        yield return null;

        if (_contentTrans != null)
        {
            Canvas contentCanvas = _contentTrans.gameObject.AddComponent<Canvas>();
            contentCanvas.overrideSorting = true;
            contentCanvas.sortingLayerName = "Tutor";
            contentCanvas.sortingOrder = 10;
        }
    }

    private void OnClickTarget(GameObject obj)
    {
        // Clicks are ignored until Update has counted clickDelayTime down to 0 or below; with 1.5
        // the first 1.5 seconds of clicks do nothing.
        if (clickDelayTime > 0)
            return;

        Stop();
    }

    private System.Collections.IEnumerator MoveTargetAboveTutorialNextFrame()
    {
        if (_children.ContainsKey(ArrowImage) && _arrowPostionObj != null)
        {
            // The arrow stays hidden for the first frame and is shown again only when an arrow
            // position object exists.
            _children[ArrowImage].gameObject.SetActive(false);
        }

        yield return null;

        if (_children.ContainsKey(ArrowImage) && _arrowPostionObj != null)
        {
            _children[ArrowImage].gameObject.SetActive(true);
        }

        if (_target != null)
        {
            MoveTargetAboveTutorial();
        }
    }

    private void MoveTargetAboveTutorial()
    {
        // Make unvisible targets hidden.
        for (int i = 0; i < _unvisibleTargetPaths.Length; ++i)
        {
            // Paths that find nothing are skipped and not recorded, so Stop only reactivates
            // objects actually hidden here.
            GameObject target = GameObject.Find(_unvisibleTargetPaths[i]);
            if (target != null)
            {
                target.SetActive(false);
                _unvisibleTargetPathGameObjects.Add(target);
            }
        }

        if (_tutorialedObj != null)
        {
            _tutorialedObj.Begin();
        }
        else
        {
            // Move target in front of all UIs.
            _targetParentBak = _target.transform.parent;
            // The old parent was saved so Stop can put the target back; as the tutorial's first
            // child it is drawn before, so under, the tutorial's other children.
            _target.transform.SetParent(this.transform);
            _target.transform.SetAsFirstSibling();
        }

        UpdateArrowImagePos();
    }

    public void Update()
    {
        UpdateArrowImagePos();
        clickDelayTime -= Time.deltaTime;
    }

    private void UpdateArrowImagePos()
    {
        if (_children.ContainsKey(ArrowImage) && _arrowPostionObj != null)
        {
            // Runs every frame from Update, so the arrow follows its anchor object as it moves.
            _children[ArrowImage].position = _arrowPostionObj.transform.position;
        }
    }
}
