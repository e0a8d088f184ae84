/*
 * Chains an event cutscene after a task's own cutscene. OnComplete finds the unplayed events whose
 * every condition task is finished. If exactly one qualifies, its id is stored and a coroutine
 * waits until the task cutscene is available, then hooks its finish event. When that cutscene
 * finishes, the stored event cutscene is played one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Utils;

public class EventCutsceneTrigger : MonoBehaviour {
    /// <summary>
    /// Holds only one pending event id; a later qualifying OnComplete replaces it.
    /// </summary>
    private string _eventCutsceneName;

    public static EventCutsceneTrigger Current
    {
        get
        {
            return SingleObject.Get<EventCutsceneTrigger>();
        }
    }

    public void OnComplete(string taskName)
    {
        var mayEventItems = EventConfig.Current.GetAllEventsMayTriggerdBy(taskName);

        var user = QuabeRex.Singleton<GameManager>.Instance.User;

        var unplayedEvents = mayEventItems.FindAll(item =>
        {
            return !user.IsEventPlayed(item.id);
        });

        var finishedEvents = unplayedEvents.FindAll(delegate(EventConfigItem unplayedEvent){
            return unplayedEvent.conditions.TrueForAll((string conditionTask) =>
            {
                return user.GetTaskInfo(conditionTask).Status == TaskStatus.Finish;
            });
        });

        // Nothing is queued when zero events qualify, or when several qualify at once.
        if (finishedEvents.Count == 1)
        {
            TaskItem item = TaskConfig.Current.GetItem(taskName);

            _eventCutsceneName = finishedEvents[0].id;

            // The end-of-build cutscene is preferred; the start-of-build one is used only when
            // eBuildCutsceneId is empty.
            if (item.eBuildCutsceneId == string.Empty)
            {
                StartCoroutine(this.PlayAfterTaskCutscene(item.sBuildCutsceneId));
            }
            else
            {
                StartCoroutine(this.PlayAfterTaskCutscene(item.eBuildCutsceneId));
            }
        }
    }

    private IEnumerator PlayAfterTaskCutscene(string taskCutsceneName)
    {
        // Polls each frame until the cutscene manager has the named cutscene, so the handler can
        // attach even if the cutscene appears later.
        yield return new WaitUntil(() =>
        {
            return CutsceneManager.Current.Has(taskCutsceneName);
        });

        CinemaDirector.Cutscene cutscene = CutsceneManager.Current.Get(taskCutsceneName);
        cutscene.CutsceneFinished += OnCutsceneFinished;
    }

    void OnCutsceneFinished(object sender, CinemaDirector.CutsceneEventArgs e)
    {
        StartCoroutine(this.PlayEventCutscene());
    }

    private IEnumerator PlayEventCutscene()
    {
        // Defers playing the event cutscene by one frame after the finish callback.
        yield return null;

        CutsceneManager.Current.Play(_eventCutsceneName, CutsceneStartType.Event, true);
    }
}
