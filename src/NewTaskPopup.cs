using System.Collections.Generic;
using UnityEngine;
using CinemaDirector;
using QuabeRex;

/// <summary>
/// Notices for tasks that become active on the map. The item views form a ring in which each
/// item's pre is the one shown after it; showingLast is the oldest notice on screen and
/// showingFirst the newest. New tasks wait in a queue while a blocking cutscene plays, a box is
/// open, the map is not in Normal status or every item is in use; the oldest item is freed here
/// once its slide-out has ended.
/// </summary>
public class NewTaskPopup : MonoBehaviour
{
    public NewTaskPopupItem[] items;
    [HideInInspector]
    public float itemDefaultLocalPosY;
    [HideInInspector]
    public int cutSceneCount;
    public LinkedListNode<NewTaskPopupItem> showingFirst;
    public LinkedListNode<NewTaskPopupItem> showingLast;

    LinkedList<NewTaskPopupItem> _ring = new LinkedList<NewTaskPopupItem>();
    Queue<string> _waitingTasks = new Queue<string>();

    void Awake()
    {
        itemDefaultLocalPosY = items[0].transform.localPosition.y;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].container = this;
            _ring.AddLast(items[i]);
        }
        for (LinkedListNode<NewTaskPopupItem> node = _ring.First; node != null; node = node.Next)
        {
            node.Value.pre = Pre(node).Value;
            node.Value.SetState(NewTaskPopupItem.State.None);
        }

        EventManager.RegisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTask);
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStarted);
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        ModelBinder.BindProp("HIDE_NEW_TASK_POPUP", OnHideNewTaskPopup);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTask);
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStarted);
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        ModelBinder.UnbindProp("HIDE_NEW_TASK_POPUP", OnHideNewTaskPopup);
    }

    /// <summary>
    /// The node shown after the given one, going round the ring.
    /// </summary>
    public LinkedListNode<NewTaskPopupItem> Pre(LinkedListNode<NewTaskPopupItem> node)
    {
        return node.Previous ?? _ring.Last;
    }

    public void HideAll()
    {
        _waitingTasks.Clear();
        foreach (NewTaskPopupItem item in _ring)
        {
            item.SetState(NewTaskPopupItem.State.None);
        }
        showingFirst = null;
        showingLast = null;
    }

    void OnNewTask(string taskId)
    {
        GameManager.Instance.User.NewTaskAvailable = true;
        _waitingTasks.Enqueue(taskId);
    }

    void OnHideNewTaskPopup(object value)
    {
        HideAll();
    }

    void OnCutsceneStarted(Cutscene cutscene, CutsceneStartType type)
    {
        if (CutsceneStartType.Block.Has(type))
        {
            cutSceneCount++;
        }
    }

    void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType type)
    {
        if (CutsceneStartType.Block.Has(type) && cutSceneCount > 0)
        {
            cutSceneCount--;
        }
    }

    void Update()
    {
        if (showingLast != null && (showingLast.Value.TestState(NewTaskPopupItem.State.SlideOutAfterEvent)
            || showingLast.Value.TestState(NewTaskPopupItem.State.None)))
        {
            showingLast.Value.SetState(NewTaskPopupItem.State.None);
            if (showingLast == showingFirst)
            {
                showingFirst = null;
                showingLast = null;
            }
            else
            {
                showingLast = Pre(showingLast);
                if (showingLast.Value.TestState(NewTaskPopupItem.State.Waiting))
                {
                    showingLast.Value.SetState(NewTaskPopupItem.State.SlideIn);
                }
            }
        }

        if (_waitingTasks.Count == 0 || cutSceneCount > 0 || UIBoxOverlay.HasBox()
            || HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return;
        }

        LinkedListNode<NewTaskPopupItem> next = showingFirst == null ? _ring.First : Pre(showingFirst);
        if (!next.Value.TestState(NewTaskPopupItem.State.None))
        {
            return;
        }
        next.Value.SetIcon(_waitingTasks.Dequeue());
        if (showingFirst == null)
        {
            showingLast = next;
            next.Value.SetState(NewTaskPopupItem.State.SlideIn);
        }
        else
        {
            next.Value.SetState(NewTaskPopupItem.State.Waiting);
        }
        showingFirst = next;
    }
}
