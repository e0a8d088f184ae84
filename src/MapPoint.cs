/*
 * Marks a spot where a group of characters gather and act together. Awake maps each child
 * transform, by name, to the character id that should stand there. TriggerAction claims those
 * characters and sends them to their targets, and each arrival reaches OnCharactorMoveFinish. Once
 * all have arrived, CheckMoveNextAction either plays the point's cutscene, or plays an optional
 * start action followed by a random run of repeat actions, each started by Step when every
 * character is idle. StopAction, reached on an interrupt, on cutscene end or after the last
 * repeat, releases the characters and clears the run state.
 */
using UnityEngine;

using System.Collections.Generic;
using CinemaDirector;

public class MapPoint : MonoBehaviour
{
    public string id = string.Empty;
    /// <summary>
    /// True from TriggerAction until StopAction; other points read it through IsAction to honour
    /// mutexPoints.
    /// </summary>
    bool _isAction = false;
    HashSet<MapCharactorObject> _finishMovingCharactor = new HashSet<MapCharactorObject>();
    string _anim = string.Empty;
    /// <summary>
    /// Counts repeat actions still allowed, plus one; Step only acts while it is above zero.
    /// </summary>
    int _leftMActionCount = 0;

    Cutscene _cutscene = null;

    Dictionary<string, Transform> _charactorMoveTargets = new Dictionary<string, Transform>();
    Dictionary<string, MapCharactorObject> _charactors = new Dictionary<string, MapCharactorObject>();

    public MapPointItem MapPointItem
    {
        get
        {
            return MapPointConfig.Current.GetItem(id);
        }
    }

    public void Reset()
    {
        _isAction = false;
        _finishMovingCharactor.Clear();
        _cutscene = null;
        _anim = string.Empty;
        _leftMActionCount = 0;
        _charactors.Clear();
    }

    public Dictionary<string, MapCharactorObject> Charactors
    {
        get
        {
            // The cache is refilled only while empty, so once at least one character was found,
            // others registered in MapManager later stay out until Reset clears it.
            if (_charactors.Count == 0)
            {
                var datas = _charactorMoveTargets.GetEnumerator();
                while (datas.MoveNext())
                {
                    MapCharactorObject target = null;
                    if (MapManager.Current.Charactors.TryGetValue(datas.Current.Key, out target))
                    {
                        _charactors.Add(datas.Current.Key, target);
                    }
                }
            }
            return _charactors;
        }
    }

    public bool IsActive()
    {
        return MapPointConfig.Current.ItemIsActive(id, MapManager.Current.User);
    }

    public bool IsAction()
    {
        return _isAction;
    }

    public bool CanAction(bool checkMapPoint)
    {
        if (IsActive())
        {
            // Any mutex point currently acting blocks this one; with no characters, an active
            // point with no acting mutex can always act.
            for (int i = 0; i < MapPointItem.mutexPoints.Count; i++)
            {
                if (MapManager.Current.MapPoints[MapPointItem.mutexPoints[i]].IsAction())
                {
                    return false;
                }
            }

            var datas = Charactors.GetEnumerator();
            while (datas.MoveNext())
            {
                if (!datas.Current.Value.IsFreeStatus(checkMapPoint, true))
                {
                    return false;
                }
            }
            return true;
        }

        return false;
    }

    public bool IsIdelTarget(string objId)
    {
        return Charactors.ContainsKey(objId);
    }

    public bool InitCharactors(string objId)
    {
        if (Charactors.ContainsKey(objId))
        {
            var obj = Charactors[objId];
            obj.transform.position = _charactorMoveTargets[obj.id].position;
            obj.transform.rotation = _charactorMoveTargets[obj.id].rotation;
            return true;
        }
        return false;
    }

    public void TriggerAction(bool manual)
    {
        if (IsAction())
        {
            return;
        }
        _isAction = true;

        var datas = Charactors.GetEnumerator();
        while (datas.MoveNext())
        {
            MapCharactorObject target = datas.Current.Value;
            // Taken before SetCurrMapPoint claims the character for this point.
            MapPoint lastMapPoint = target.LastMapPoint;
            target.SetCurrMapPoint(this, false);

            // 非手动操作且原本就在该点
            if (!manual && lastMapPoint == this)
            {
                _finishMovingCharactor.Add(target);
            }
            else
            {
                target.MoveTo(_charactorMoveTargets[target.id], OnCharactorMoveFinish);
            }
        }

        // Covers the case where no character had to move, including a point with no characters,
        // which starts its action at once.
        CheckMoveNextAction();
    }

    public void StopAction()
    {
        if (IsAction())
        {
            // Cleared first, so callbacks or a cutscene finish event fired during the steps below
            // find IsAction false and return without stopping again.
            _isAction = false;
            _leftMActionCount = 0;
            var datas = Charactors.GetEnumerator();
            while (datas.MoveNext())
            {
                MapCharactorObject target = datas.Current.Value;
                if (!_finishMovingCharactor.Contains(target))
                {
                    // Only characters still on their way are sent a MoveTo with no target.
                    target.MoveTo(null, null);
                }
                target.SetCurrMapPoint(null, true);
            }
            _finishMovingCharactor.Clear();

            _anim = string.Empty;
            if (_cutscene != null)
            {
                _cutscene.Skip();
                _cutscene = null;
            }
        }
    }

    void OnCharactorMoveFinish(MapCharactorObject charactor, bool interrupt)
    {
        if (IsAction())
        {
            _finishMovingCharactor.Add(charactor);
            if (interrupt)
            {
                StopAction();
            }
            else
            {
                CheckMoveNextAction();
            }
        }
    }

    void CheckMoveNextAction()
    {
        if (_finishMovingCharactor.Count == Charactors.Count)
        {
            if (MapPointItem.cutsceneId.Length > 0)
            {
                _cutscene = CutsceneManager.Current.Play(MapPointItem.cutsceneId, CutsceneStartType.Point);
                _cutscene.CutsceneFinished += OnCutscenePlayFinish;
            }
            else
            {
                // One more than mMaxCount because DoMAction decrements before testing. With
                // mMaxCount 3 the count goes from 4 to 3 (action forced), then 2 and 1 each play
                // another at even chance, and 0 stops, giving one to three repeat actions.
                _leftMActionCount = MapPointItem.mMaxCount + 1;
                var anim = MapPointItem.GetRandomAction(MapPointItem.sActions);
                if (anim.Length > 0)
                {
                    var datas = Charactors.GetEnumerator();
                    while (datas.MoveNext())
                    {
                        datas.Current.Value.PlayAnim(anim);
                    }
                }
                else
                {
                    // Without a start action, the first repeat action is chosen right away instead
                    // of waiting for Step.
                    DoMAction();
                }
            }
        }
    }

    void DoMAction()
    {
        _leftMActionCount--;

        bool needStop = true;
        if (_leftMActionCount > 0)
        {
            bool doMAction = false;
            if (_leftMActionCount == MapPointItem.mMaxCount)
            {
                doMAction = true;
            }
            else if (_leftMActionCount <= MapPointItem.mMaxCount && Random.Range(0, 1000) % 2 == 0)
            {
                doMAction = true;
            }

            if (doMAction)
            {
                _anim = MapPointItem.GetRandomAction(MapPointItem.mActions);
                if (_anim.Length > 0)
                {
                    var datas = Charactors.GetEnumerator();
                    while (datas.MoveNext())
                    {
                        datas.Current.Value.PlayAnim(_anim);
                    }
                    needStop = false;
                }
            }
        }

        // Reached when the count runs out, the chance roll fails, or mActions gives an empty name.
        if (needStop)
        {
            StopAction();
        }
    }

    void OnCutscenePlayFinish(object sender, CutsceneEventArgs e)
    {
        StopAction();
    }

    void Awake()
    {
        // The point's id is its GameObject name, which MapPointConfig lookups use as the key.
        id = gameObject.name;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            // A duplicate child name is logged, and the first child with that name is kept.
            if (_charactorMoveTargets.ContainsKey(child.name))
            {
                MTDebug.LogError("[MapPoint]Awake: more than one Id = " + child.name + ", point = " + gameObject.name);
            }
            else
            {
                _charactorMoveTargets.Add(child.name, child);
            }
        }
    }

    public void Step()
    {
        if (_leftMActionCount > 0)
        {
            bool isFree = true;
            var datas = Charactors.GetEnumerator();
            while (datas.MoveNext())
            {
                // A paused character, or one whose animation is not free, postpones the next
                // repeat action to a later Step; with no characters the point counts as free.
                if (!datas.Current.Value.IsPuase())
                {
                    if (datas.Current.Value.IsFreeAnim(false))
                    {
                        continue;
                    }
                }
                isFree = false;
                break;
            }

            if (isFree)
            {
                DoMAction();
            }
        }
    }
}
