/*
 * Base for map UI panels tied to one HopEnvStatus. A panel activates when the status event reports
 * its status and deactivates otherwise. Hide can wait a delay through an MTAction, then set the
 * new status, play a cutscene and deactivate. The pending hide action is kept so that Show can
 * cancel it.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;

public class MapUIBase : MonoBehaviour
{
    public HopEnvStatus hopEnvStatus;
    
    MTActionState _hideAction = null;

    public bool IsActive()
    {
        // A panel still waiting on a delayed hide counts as inactive.
        return gameObject.activeSelf && _hideAction == null;
    }

    public virtual void Show()
    {
        // Cancels a pending delayed hide, so that hide's status change and cutscene never happen.
        MTActionManager.StopAction(_hideAction);
        _hideAction = null;
    }

    public virtual void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        Hide(0, status, cutscene, type);
    }

    public virtual void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        if (gameObject.activeSelf)
        {
            _hideAction = MTActionManager.RunActions(
                new MTDelayTime(delay),
                new MTCallFunc(() =>
               {
                   HideFinish(status, cutscene, type);
               }));
        }
        else
        {
            // An already inactive panel skips the delay and finishes at once.
            HideFinish(status, cutscene, type);
        }
    }

    void HideFinish(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        HopEnvController.Current.Status = status;
        CutsceneManager.Current.Play(cutscene, type, true);
        gameObject.SetActive(false);
        _hideAction = null;
    }

    public virtual void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        bool tempActive = status == hopEnvStatus;
        // A panel with a pending hide reads as inactive, so an event for its own status
        // reactivates it and Show cancels the hide.
        if (IsActive() == tempActive)
        {
            return;
        }
        else
        {
            gameObject.SetActive(tempActive);
            if (tempActive)
            {
                Show();
            }
        }
    }

    protected virtual void Awake()
    {
        // Registration lasts from Awake to OnDestroy, so a deactivated panel still hears status
        // changes and can turn itself back on.
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    protected virtual void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }
}
