/*
 * Base behaviour for clickable map objects, whose config is found in MapObjectConfig by GameObject
 * name. Awake disables any object that has no config entry. Otherwise it hooks pointer down and
 * up, and cancels a press when the map camera starts dragging or scaling. Step, driven from
 * outside, reports holds longer than 0.2 seconds through OnHoldPress and sends one OnHoldPress(-1)
 * after the press ends.
 */
using UnityEngine;

public class MapObject : MonoBehaviour
{
    public string id;
    protected bool _pause;

    /// <summary>
    /// A positive value is the press start time. -2 means the press just ended and Step still owes
    /// one OnHoldPress(-1). -1, or the initial 0, means idle.
    /// </summary>
    float _startPressTime = 0;

    public MapObjectItem MapObjectItem
    {
        get
        {
            return MapObjectConfig.Current.GetItem(id);
        }
    }

    public int Skin
    {
        get { return MapObjectItem.Skin(MapManager.Current.User); }
    }

    public bool IsActive()
    {
        return MapObjectItem != null && MapObjectItem.IsActive(MapManager.Current.User);
    }

    public virtual void SetSkin(int index)
    {
    }

    public virtual GameObject GetSkin(int index)
    {
        return null;
    }

    public virtual void PlayAnim(string animName, bool loop = false, float startTime = 0)
    {
    }

    public virtual void OnClick()
    {
        MapManager.Current.ClickObject(id);
    }

    public virtual void OnHoldPress(float holdTime)
    {

    }

    public bool IsPuase()
    {
        return _pause;
    }

    public virtual bool PauseOrResume(bool pause)
    {
        // Returns true only when the state actually changes, which lets subclasses skip repeated
        // requests.
        if (_pause != pause)
        {
            _pause = pause;
            return true;
        }
        return false;
    }



    private void OnPointerDown(GameObject obj)
    {
        _startPressTime = Time.unscaledTime;
    }

    private void OnPointerUp(GameObject obj)
    {
        // Release counts as a click however long the press lasted, unless camera movement
        // cancelled it or the object is paused.
        if (_startPressTime > 0)
        {
            if (!_pause)
            {
                OnClick();
            }
            _startPressTime = -2;
        }
    }

    void CancelLongPress()
    {
        if (_startPressTime > 0)
        {
            _startPressTime = -2;
        }
    }

    protected virtual void Awake()
    {
        id = gameObject.name;
        // Without a config entry, the object is disabled before any listener or event is
        // registered.
        if (MapObjectItem == null)
        {
            MTDebug.LogError(string.Format("Could not find \"{0}\" mapObject config.", id));
            gameObject.SetActive(false); 
            return;
        }

        EventTriggerListener listener = EventTriggerListener.Get(gameObject);
        listener.onDown += OnPointerDown;
        listener.onUp += OnPointerUp;
        QuabeRex.EventManager.RegisterEvent(MapCamera.DragStartEvent, CancelLongPress);
        QuabeRex.EventManager.RegisterEvent(MapCamera.ScaleStartEvent, CancelLongPress);
    }

    protected virtual void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent(MapCamera.DragStartEvent, CancelLongPress);
        QuabeRex.EventManager.UnregisterEvent(MapCamera.ScaleStartEvent, CancelLongPress);
    }

    public virtual void Step()
    {
        if (_startPressTime == -2)
        {
            OnHoldPress(-1);
            _startPressTime = -1;
        }
        else if (_startPressTime > 0)
        {
            float holdTime = Time.unscaledTime - _startPressTime;
            // Example: pressed at 3.0 s unscaled time, a Step at 3.3 s reports 0.3, while a Step
            // at 3.1 s reports nothing.
            if (holdTime > 0.2f)
            {
                OnHoldPress(holdTime);
            }
        }
    }

    public void RecoverSkin()
    {
        // Reapplies the skin index stored for the current user.
        SetSkin(Skin);
    }
}
