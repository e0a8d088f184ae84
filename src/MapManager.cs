/*
 * Keeps one MapManager per scene and holds the map's objects, characters, environments, points and
 * areas in id-keyed dictionaries. LoadResouce fills them from the default prefabs and the area
 * config, and Init then runs once: it puts characters on idle points, replays build cutscenes and
 * queues the enter-map cutscene. Update does nothing until Init has run. After that, each frame it
 * applies a pending pause, steps objects and points, plays queued cutscenes and points, and moves
 * free characters. Handlers for cutscene start and finish events, registered in Awake, keep
 * characters in block cutscenes out of pausing and track each character's current cutscene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class MapManager : MonoBehaviour
{
    /// <summary>
    /// LoadResouce instantiates each name from the HopEnv prefab folder and gives the instance that
    /// name.
    /// </summary>
    public static string[] defualtResouces = new string[] {
        "Charactors",
    };

    public MapCamera mapCamera;

    /// <summary>
    /// Key into Charactors for the character that MoveCharactorTo moves.
    /// </summary>
    public string currControlCharactorId = "C1";

    public Transform defaultRotation;
    public MapAnimalArea bonusLevelMapAnimalArea;
    public MapCameraViewPoint visitMapCameraViewPoint;

    /// <summary>
    /// Filled by LoadResouce, one MapArea component per area config item, keyed by area id.
    /// </summary>
    public Dictionary<string, MapArea> mapArea = new Dictionary<string, MapArea>();
    public Dictionary<string, MapPoint> MapPoints = new Dictionary<string, MapPoint>();
    public Dictionary<string, MapObject> MapObjects = new Dictionary<string, MapObject>();
    /// <summary>
    /// Charactors and Environments only hold entries that LoadDataOfGameObject has also put in
    /// MapObjects under the same id.
    /// </summary>
    public Dictionary<string, MapCharactorObject> Charactors = new Dictionary<string, MapCharactorObject>();
    public Dictionary<string, MapEnviromentObject> Environments = new Dictionary<string, MapEnviromentObject>();
    /// <summary>
    /// Points that Update offers a chance to trigger each frame. The list is emptied when
    /// NextPoints triggers or a block cutscene starts.
    /// </summary>
    List<MapPoint> _lockMapPoints = new List<MapPoint>();

    /// <summary>
    /// Seconds left in the current click sequence; -1 means no sequence is running. ClickObject
    /// sets it to 3 when a different object is clicked.
    /// </summary>
    float _clickObjectCooldown = -1f;
    string _clickObjectId = string.Empty;
    string _clickCutSceneId = string.Empty;
    List<ClickFeedbackItem> _clickFeedbackItems = new List<ClickFeedbackItem>();

    /// <summary>
    /// Ids of characters acting in a running block cutscene. UpdateObjectsPauseOrResume leaves them
    /// alone, so they keep playing while the rest of the map is paused.
    /// </summary>
    HashSet<string> _pasusExceptKeys = new HashSet<string>();

    /// <summary>
    /// Set by the first Awake. A later MapManager destroys its own GameObject instead.
    /// </summary>
    private static MapManager _instance;
    public static MapManager Current { get { return _instance; } }
    private UserModel _user;

    public UserModel User
    {
        // Creates a local UserModel on first read when none was assigned.
        get
        {
            if (_user == null)
            {
                _user = UserModel.Create(false, null, UserDataDeserializeType.Local);
            }
            return _user;
        }
        set
        {
            // Assigning a different user redraws the areas, skins and animal areas and refreshes
            // the wishing tree. Assigning the same user does nothing.
            if (_user != value)
            {
                _user = value;
                UpdateViews();
                RefreshMapWishingTree();
            }
        }
    }

    void RefreshMapWishingTree()
    {
        if(MapWishingTree.instance != null)
        {
            MapWishingTree.instance.Refresh();
        }
    }

    public bool IsSelfMap()
    {
        return User == GameManager.Instance.User;
    }

    /// <summary>
    /// Returns null for an unknown id. A null id throws, as Dictionary.TryGetValue rejects null
    /// keys.
    /// </summary>
    public MapPoint GetPoint(string id)
    {
        MapPoint point = null;
        MapPoints.TryGetValue(id, out point);
        return point;
    }

    /// <summary>
    /// A point queued to trigger. Update triggers it once CanAction(false) allows, and it takes
    /// priority over the locked points.
    /// </summary>
    public MapPoint NextPoints { get; set; }
    /// <summary>
    /// A cutscene queued for the next unpaused, unblocked frame. Update clears it whether or not
    /// feedback allows it to play.
    /// </summary>
    public string NextCutsceneId { get; set; }

    /// <summary>
    /// Replaces the locked set with the given ids. Ids without a registered point are dropped.
    /// </summary>
    public void LockMapPoints(List<string> mapPointIds)
    {
        ResetLockMapPoints();
        for (int i = 0; i < mapPointIds.Count; ++i)
        {
            MapPoint point = MapManager.Current.GetPoint(mapPointIds[i]);
            if (point != null)
            {
                _lockMapPoints.Add(point);
            }
        }
    }

    public void ResetLockMapPoints()
    {
        _lockMapPoints.Clear();
    }

    /// <summary>
    /// Must run before Init, because Init reads the dictionaries filled here. A second call throws
    /// at the first area id, since Dictionary.Add rejects duplicates.
    /// </summary>
    public void LoadResouce()
    {
        #region Default Map Objects
        for (int i = 0; i < defualtResouces.Length; ++i)
        {
            GameObject go = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/" + defualtResouces[i] + ".prefab");
            if (go != null)
            {
                go.name = defualtResouces[i];
                QuabeRex.Utils.TransformUtil.AddChild(this.transform, go.transform);
                LoadDataOfGameObject(go);
            }
        }
        #endregion

        #region Area
        AreaConfig areaCfg = AreaConfig.Current;
        foreach (var area in areaCfg.items)
        {
            MapArea mapArea = this.gameObject.AddComponent<MapArea>();
            mapArea.Init(area, this);
            this.mapArea.Add(area.id, mapArea);
        }
        #endregion

    }

    /// <summary>
    /// Stops at the first area that is active but not unlocked and returns false. If asset bundles
    /// are missing it shows the download box; otherwise it reloads the map scene with an alert.
    /// Returns true when no area is in that state.
    /// </summary>
    public bool AreaResouceIsOK()
    {
        foreach (var item in mapArea)
        {
            if (item.Value.IsActive && !item.Value.IsUnlock)
            {
                if (AssetBundleManager.Instance.HasMissingAssets(false))
                {
                    PopupPanelManager.Current.ShowResourcesDownloadBox();
                }
                else
                {
                    GameManager.Instance.ReloadingMapSceneWithAlert(PopupPanelType.Alert_DownloadFinishReloadMapScene, LangConfig.Current.GetLangByKey("ab.notice.reloadmap"));
                }

                return false;
            }
        }
        return true;
    }

    MapAnimalArea[] _mapAnimalArea;
    void Awake()
    {
        if (Current != null && Current != this)
        {
            MTDebug.LogError("[MapManager] Awake Curr has exist!");
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
        // Only animal areas present under this object at Awake are paused, resumed or updated
        // later.
        _mapAnimalArea = this.gameObject.GetComponentsInChildren<MapAnimalArea>();
        QuabeRex.EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStarted);
        QuabeRex.EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStarted);
        QuabeRex.EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
    }

    void Update()
    {
        // Nothing runs before Init, not even the object steps.
        if (!_init)
        {
            return;
        }

        // A pause change waits while a block cutscene runs, so its actors are not paused
        // mid-scene.
        if (_pauseDirty && !CutsceneManager.Current.Has(CutsceneStartType.Block))
        {
            UpdateObjectsPauseOrResume(_pause);
        }

        // Map objects step even while paused or blocked. Everything after the next check does not.
        Dictionary<string, MapObject>.Enumerator ie = MapObjects.GetEnumerator();
        while (ie.MoveNext())
        {
            if (ie.Current.Value.gameObject.activeSelf)
            {
                ie.Current.Value.Step();
            }
        }

        if (_pause || CutsceneManager.Current.Has(CutsceneStartType.Block))
        {
            return;
        }

        // The click cooldown only counts down while the map is live. When it expires, the click
        // count for the next click starts again from zero.
        if (_clickObjectCooldown > 0f)
        {
            _clickObjectCooldown -= Time.deltaTime;
            if (_clickObjectCooldown <= 0f)
            {
                ResetClickInfo();
            }
        }

        if (!string.IsNullOrEmpty(NextCutsceneId))
        {
            if (FeedbackConfig.Current.CanPlayFeedback())
            {
                CutsceneManager.Current.Play(NextCutsceneId, CutsceneStartType.MapNext);
            }
            NextCutsceneId = string.Empty;
        }

        // The queued point triggers only when CanAction(false) allows it. Until then it stays
        // queued and is retried each frame.
        if (NextPoints != null && NextPoints.CanAction(false))
        {
            ResetLockMapPoints();
            NextPoints.TriggerAction(true);
            NextPoints = null;
        }

        // The list is reordered with RandomShuffle before the loop, so the iteration order of
        // locked points can differ from frame to frame.
        _lockMapPoints.RandomShuffle();
        for (int i = 0; i < _lockMapPoints.Count; ++i)
        {
            MapPoint point = _lockMapPoints[i];
            if (!point.IsAction() && point.CanAction(true))
            {
                point.TriggerAction(false);
            }
        }

        Dictionary<string, MapPoint>.Enumerator enumerator = MapPoints.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.IsActive())
            {
                enumerator.Current.Value.Step();
            }
        }

        // Each character that is free sends itself on to another map point.
        Dictionary<string, MapCharactorObject>.Enumerator ie2 = Charactors.GetEnumerator();
        while (ie2.MoveNext())
        {
            if (ie2.Current.Value.IsFreeStatus(true, true))
            {
                ie2.Current.Value.ChangeMapPoint();
            }
        }

    }

    /// <summary>
    /// Registers every MapObject and MapPoint under go by id. For duplicate ids the first one
    /// registered wins; the later one is logged and skipped.
    /// </summary>
    public void LoadDataOfGameObject(GameObject go)
    {
        MapObject[] objs = go.GetComponentsInChildren<MapObject>();
        for (int i = 0; i < objs.Length; ++i)
        {
            MapObject obj = objs[i];
            if (MapObjects.ContainsKey(obj.id))
            {
                MTDebug.LogError("[MapManager]LoadDataOfGameObject: more than one MapObject = " + obj.id + ", go.name = " + go.name);
                continue;
            }

            MapObjects.Add(obj.id, obj);

            MapCharactorObject charactorObj = obj as MapCharactorObject;
            if (charactorObj != null)
            {
                Charactors.Add(obj.id, charactorObj);
            }

            MapEnviromentObject enviromentObject = obj as MapEnviromentObject;
            if (enviromentObject != null)
            {
                Environments.Add(obj.id, enviromentObject);
            }

            // Skins are reapplied as each object is registered. UpdateViews does the same for all
            // objects later.
            obj.RecoverSkin();
        }

        MapPoint[] points = go.GetComponentsInChildren<MapPoint>();
        for (int i = 0; i < points.Length; ++i)
        {
            MapPoint point = points[i];
            // Reset runs before the duplicate and missing-item checks, so skipped points are reset
            // too.
            point.Reset();
            if (MapPoints.ContainsKey(point.id))
            {
                MTDebug.LogError("[MapManager]LoadDataOfGameObject: more than one MapPoint = " + point.id + ", go.name = " + go.name);
                continue;
            }
            if (point.MapPointItem == null)
            {
                MTDebug.LogError("[MapManager]LoadDataOfGameObject: point.MapPointItem == null, id =  " + point.id + ", go.name = " + go.name);
                continue;
            }

            MapPoints.Add(point.id, point);
            // An idle point is handed only to characters already in Charactors. Characters loaded
            // by a later call never get this point.
            if (point.MapPointItem.type == MapPointType.Idle)
            {
                Dictionary<string, MapCharactorObject>.Enumerator enumerator = Charactors.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (point.IsIdelTarget(enumerator.Current.Key))
                    {
                        enumerator.Current.Value.IdelPoints.Add(point);
                    }
                }
            }
        }
    }

    bool _init = false;

    /// <summary>
    /// Runs only once; later calls return at once.
    /// </summary>
    public void Init()
    {
        if (_init)
        {
            return;
        }
        _init = true;

        UpdateViews();

        //init IdelPoint
        List<int> orders = new List<int>();
        Dictionary<int, List<MapPoint>> dict = new Dictionary<int, List<MapPoint>>();

        List<string> charactorKeys = new List<string>();

        var dictEnumerator = Charactors.GetEnumerator();
        while (dictEnumerator.MoveNext())
        {
            charactorKeys.Add(dictEnumerator.Current.Key);
        }

        // Groups active idle points by their order value. For example, orders 3,1,3 give orders
        // [1,3] with two points under 3 and one under 1.
        var pointEnumerator = MapPoints.GetEnumerator();
        while (pointEnumerator.MoveNext())
        {
            if (pointEnumerator.Current.Value.MapPointItem.type == MapPointType.Idle && pointEnumerator.Current.Value.IsActive())
            {
                if (!dict.ContainsKey(pointEnumerator.Current.Value.MapPointItem.order))
                {
                    orders.Add(pointEnumerator.Current.Value.MapPointItem.order);
                    dict.Add(pointEnumerator.Current.Value.MapPointItem.order, new List<MapPoint>());
                }
                dict[pointEnumerator.Current.Value.MapPointItem.order].Add(pointEnumerator.Current.Value);
            }
        }
        orders.Sort();
        // Walks the groups from the highest order down and stops once every character is placed.
        // Within a group it starts at a random index and wraps around. With 3 points and start 1,
        // the points are visited as 1, 2, 0.
        for (int i = orders.Count - 1; i > -1; --i)
        {
            if (charactorKeys.Count == 0)
            {
                break;
            }
            int start = UnityEngine.Random.Range(0, dict[orders[i]].Count);
            for (int j = start; j < dict[orders[i]].Count; ++j)
            {
                if (charactorKeys.Count == 0)
                {
                    break;
                }
                // Each point offers itself to the remaining characters in list order. The first
                // one that InitCharactors accepts is removed, so a point takes at most one
                // character.
                for (int k = 0; k < charactorKeys.Count; ++k)
                {
                    if (dict[orders[i]][j].InitCharactors(charactorKeys[k]))
                    {
                        charactorKeys.RemoveAt(k);
                        break;
                    }
                }
            }
            for (int j = 0; j < start; ++j)
            {
                if (charactorKeys.Count == 0)
                {
                    break;
                }
                for (int k = 0; k < charactorKeys.Count; ++k)
                {
                    if (dict[orders[i]][j].InitCharactors(charactorKeys[k]))
                    {
                        charactorKeys.RemoveAt(k);
                        break;
                    }
                }
            }
        }

        // Throws KeyNotFoundException if no character has the id "C1".
        mapCamera.ViewTarget(Charactors["C1"].transform, -1);

        // For each task in Build status whose area is unlocked, plays its build cutscene and then
        // calls Replay on the instance the manager returns. An areaId missing from mapArea throws.
        List<string> buildKeys = User.GetTasks(TaskStatus.Build);
        for (int i = 0; i < buildKeys.Count; ++i)
        {
            TaskItem item = TaskConfig.Current.GetItem(buildKeys[i]);
            if (item != null)
            {
                if (!mapArea[item.areaId].IsUnlock)
                {
                    continue;
                }
                CutsceneManager.Current.Play(item.sBuildCutsceneId, CutsceneStartType.Task, true);
                var cutscene = CutsceneManager.Current.Get(item.sBuildCutsceneId);
                cutscene.Replay();
            }
        }

        // Played by Update on the first live frame, since only Update plays NextCutsceneId.
        NextCutsceneId = FeedbackConfig.Current.GetEnterMapCutsceneId();

        BonusDataManager.Instance.CheckBonusState();

        if(MapWishingTree.instance != null)
        {
            MapWishingTree.instance.Refresh();
        }
    }

    public void SetObjectName(string key)
    {
        PopupPanelManager.Current.ShowInputNameBox(key);
    }

    bool _pause = false;
    bool _pauseDirty = false;
    /// <summary>
    /// Only records the request. Update applies it on the first frame no block cutscene runs.
    /// </summary>
    public void SetPause(bool value)
    {
        _pause = value;
        _pauseDirty = true;
    }

    void UpdateObjectsPauseOrResume(bool value)
    {
        // A running feedback cutscene is skipped before objects are paused or resumed.
        if (CutsceneManager.Current.Has(CutsceneStartType.Feedback))
        {
            CutsceneManager.Current.Get(CutsceneStartType.Feedback).Skip();
        }

        _pauseDirty = false;
        Dictionary<string, MapObject>.Enumerator ie = MapObjects.GetEnumerator();
        while (ie.MoveNext())
        {
            // Characters in a running block cutscene are left as they are. Animal areas below get
            // the value without exceptions.
            if (!_pasusExceptKeys.Contains(ie.Current.Key))
            {
                ie.Current.Value.PauseOrResume(value);
            }
        }

        for (int i = 0; i < _mapAnimalArea.Length; ++i)
        {
            _mapAnimalArea[i].PauseOrResume(value);
        }
    }

    public void LoadArea()
    {
        foreach (var item in mapArea)
        {
            item.Value.LoadResource();
        }
    }

    /// <summary>
    /// Called by Init and by the User setter.
    /// </summary>
    public void UpdateViews()
    {
        LoadArea();
        {
            var ie = MapObjects.GetEnumerator();
            while (ie.MoveNext())
            {
                ie.Current.Value.RecoverSkin();
            }
        }

        for (int i = 0; i < _mapAnimalArea.Length; ++i)
        {
            _mapAnimalArea[i].UpdateActive();
        }
    }

    public void OnCutsceneStarted(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        // Block is tested with Has(startType), so more than one start type can count as blocking.
        // Feedback must match exactly.
        bool block = CutsceneStartType.Block.Has(startType);
        bool feedback = CutsceneStartType.Feedback == startType;

        // A block cutscene cancels the click sequence, the queued point and the locked points.
        if (block)
        {
            ResetClickInfo();
            NextPoints = null;
            ResetLockMapPoints();
        }

        for (int i = 0; i < cutscene.CharacterTrackGroups.Length; ++i)
        {
            // Track actors without a MapCharactorObject are logged and skipped.
            var obj = cutscene.CharacterTrackGroups[i].Actor.GetComponent<MapCharactorObject>();
            if (obj == null)
            {
                MTDebug.LogError("[MapManager]OnCutsceneStarted: cutscene = " + cutscene + ", charactors [i].actor" + cutscene.CharacterTrackGroups[i].Actor);
                continue;
            }

            if (block)
            {
                // Block actors are kept out of pausing and have their animation reset. Feedback
                // actors are paused. Other actors record this cutscene as current, resetting their
                // animation first if the cutscene asks for it.
                _pasusExceptKeys.Add(obj.id);
                obj.ResetAnim();
            }
            else if (feedback)
            {
                obj.PauseOrResume(true, false);
            }
            else
            {
                if (cutscene.ResetCharactorAnim)
                {
                    obj.ResetAnim();
                }
                obj.SetCurrCutscene(cutscene);
            }
        }

        if (block)
        {
            // Reapplies the current pause value so the new exceptions take effect at once.
            UpdateObjectsPauseOrResume(_pause);
        }
    }

    public void OnCutsceneFinished(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        bool block = CutsceneStartType.Block.Has(startType);
        bool feedback = CutsceneStartType.Feedback == startType;

        if (block)
        {
            // Clearing the exceptions and reapplying the pause lets the former block actors pause
            // along with the rest of the map.
            _pasusExceptKeys.Clear();
            UpdateObjectsPauseOrResume(_pause);
        }
        else
        {
            for (int i = 0; i < cutscene.CharacterTrackGroups.Length; ++i)
            {
                var obj = cutscene.CharacterTrackGroups[i].Actor.GetComponent<MapCharactorObject>();
                if (obj != null)
                {
                    if (feedback)
                    {
                        obj.PauseOrResume(false, false);
                    }
                    else if (obj.CurrCutscene == cutscene)
                    {
                        obj.SetCurrCutscene(null);
                    }
                }
            }
        }

        // Runs after every finish and replaces any cutscene id still queued with the follow-up for
        // this one.
        NextCutsceneId = FeedbackConfig.Current.GetCutsceneFinishMapCutsceneId(cutscene.name);
    }

    public void MoveCharactorTo(Vector3 pos)
    {
        // Works only with the cheat-move flag on, no block cutscene running and at least one
        // character.
        if (!CheatPanel.cheatMove || CutsceneManager.Current.Has(CutsceneStartType.Block) || Charactors.Count < 1)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        // The click must hit the EnvCollider layer within 500 units of the camera.
        if (!Physics.Raycast(ray, out hit, 500, LayerMask.GetMask("EnvCollider")))
        {
            return;
        }
        // Throws KeyNotFoundException if currControlCharactorId is not in Charactors; the null
        // check does not cover that case.
        MapCharactorObject obj = Charactors[currControlCharactorId];
        if (obj != null)
        {
            // A temporary target object at the hit point, removed by its own actions after a
            // 10-second delay.
            GameObject go = new GameObject();
            go.RunActions(
                new MTDelayTime(10f),
                new MTRemoveSelf());
            go.transform.position = hit.point;
            obj.MoveTo(go.transform, null);
        }
    }

    public Vector3 GetEnvColliderVector(Vector3 source)
    {
        RaycastHit hit;
        // Casts straight down from y = 50 for 100 units, so only ground between y = 50 and y = -50
        // is found. A source of (3, 7, 4) casts from (3, 50, 4). On a miss it logs and returns the
        // source unchanged.
        if (Physics.Raycast(new Vector3(source.x, 50, source.z), -Vector3.up, out hit, 100, LayerMask.GetMask("EnvCollider")))
        {
            return hit.point;
        }
        MTDebug.LogError("[MapManager]GetEnvColliderVector not found pos, source = " + source);
        return source;
    }

    void ResetClickInfo()
    {
        _clickObjectId = string.Empty;
        _clickObjectCount = 0;
        _clickObjectCooldown = -1;
    }

    int _clickObjectCount = 0;

    /// <summary>
    /// Ignored while paused or blocked. Clicking a different object restarts the count and starts a
    /// 3-second window. Repeat clicks on the same object add to the count without extending the
    /// window, so A, A, B gives counts 1, 2, 1.
    /// </summary>
    public void ClickObject(string obj)
    {
        if (_pause || CutsceneManager.Current.Has(CutsceneStartType.Block))
        {
            return;
        }

        if (_clickObjectId.CompareTo(obj) != 0)
        {
            ResetClickInfo();
            _clickObjectId = obj;
            _clickObjectCooldown = 3f;
        }

        _clickObjectCount++;

        var cfg = ClickFeedbackConfig.Current;
        // Fills _clickFeedbackItems with the config's items for this object, click count and user.
        cfg.GetItems(ref _clickFeedbackItems, _clickObjectId, _clickObjectCount, User);
        if (_clickFeedbackItems.Count > 0)
        {
            MapCharactorObject charactor = null;
            // For a character, the first non-mutex item whose actions the character is animating
            // wins. Failing that, the first mutex item whose actions it is not animating wins. If
            // neither matches, nothing plays.
            if (Charactors.TryGetValue(obj, out charactor))
            {
                int index = -1;
                for (int i = 0; i < _clickFeedbackItems.Count; ++i)
                {
                    if (!_clickFeedbackItems[i].mutex && charactor.IsAnim(_clickFeedbackItems[i].actions))
                    {
                        index = i;
                        break;
                    }
                    else if (index == -1 && _clickFeedbackItems[i].mutex && !charactor.IsAnim(_clickFeedbackItems[i].actions))
                    {
                        index = i;
                    }
                }

                if (index != -1)
                {
                    CutsceneManager.Current.Play(_clickFeedbackItems[index].RandomCutsceneId(), CutsceneStartType.Feedback);
                }
            }
            else
            {
                // Objects that are not characters always play a random cutscene from the first
                // item.
                CutsceneManager.Current.Play(_clickFeedbackItems[0].RandomCutsceneId(), CutsceneStartType.Feedback);
            }
        }
    }

}
