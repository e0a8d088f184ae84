/*
 * Map overlay panel, cached once through UIManager, that hosts several MapUIBase tabs with
 * matching toggles. It activates when the environment status event reports a status one of its
 * child tabs handles, and it deactivates otherwise. Show selects the tab and toggle for that
 * status. Switching toggles either moves to another tab here or hides the whole panel for a status
 * served elsewhere. _blockEscape and the hitbox let a tab hold input until it releases it.
 */
using QuabeRex;

using System;
using UnityEngine;
using System.Collections.Generic;

public class MapUIInfo : PopupPanel, UICacheInfo
{
    public UIElementEffect backButton;
    public UnityEngine.UI.Toggle[] toggles;
    /// <summary>
    /// toggles and mapUIs are parallel: toggle i selects mapUIs[i], so mapUIs needs at least as
    /// many entries.
    /// </summary>
    public MapUIBase[] mapUIs;

    UIElementEffect[] _toggleUIElementEffects;
    [SerializeField] Hitbox _uiEventBlocker;
    bool _blockEscape;

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }
    bool UICacheInfo.GlobalCache()
    {
        return false;
    }
    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    public static MapUIInfo Current
    {
        get
        {
            return Singleton<UIManager>.Instance.GetCacheGameObject<MapUIInfo>();
        }
    }

    /// <summary>
    /// Statuses served by child tabs, collected in Awake.
    /// </summary>
    HashSet<HopEnvStatus> mapUIStatus = new HashSet<HopEnvStatus>();

    /// <summary>
    /// Stays -1 until Show finds a tab for the status.
    /// </summary>
    private int _activeIndex = -1;

    public override bool CanEscape()
    {
        // While blocked, escape returns true but does not run the back action.
        if (_blockEscape)
        {
            return true;
        }

        if (!base.CanEscape())
        {
            return false;
        }
        OnBackClick();
        return true;
    }

    public void OnButtonsValueChange(bool value)
    {
        if (!value)
        {
            return;
        }

        SoundManager.Instance.MapLevelButtonOn();

        int toggle = 0;
        // Only the toggle that is on shows its graphic; if several are on, the last one wins.
        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i].isOn)
            {
                toggle = i;
                toggles[i].graphic.gameObject.SetActive(true);
            }
            else
            {
                toggles[i].graphic.gameObject.SetActive(false);
            }
        }

        if (toggle == _activeIndex)
        {
            return;
        }

        // A status this panel serves only hides the current tab, passing it the new status, and
        // records the new index. Any other status hides the whole panel.
        if (mapUIStatus.Contains(mapUIs[toggle].hopEnvStatus))
        {
            mapUIs[_activeIndex].Hide(mapUIs[toggle].hopEnvStatus, string.Empty, CutsceneStartType.None);
            _activeIndex = toggle;
        }
        else
        {
            Hide(mapUIs[toggle].hopEnvStatus, string.Empty, CutsceneStartType.None);
        }
    }

    public void OnBackClick()
    {
        SoundManager.Instance.ButtonOff();
        Hide(HopEnvStatus.Normal, string.Empty, CutsceneStartType.None);
    }

    private void Show(HopEnvStatus status)
    {
        GameServerHelper.Instance.GetVisitCount();
        backButton.ShowAnim();

        for (int i = 0; i < toggles.Length; i++)
        {
            var active = mapUIs[i].hopEnvStatus == status;
            if (active)
            {
                _activeIndex = i;
                toggles[i].gameObject.SetActive(true);
                toggles[i].graphic.gameObject.SetActive(true);
            }
            else
            {
                toggles[i].graphic.gameObject.SetActive(false);
                // The social toggle appears only when the user reports T_EntranceMeettheNeighbors
                // as active.
                if (mapUIs[i].hopEnvStatus == HopEnvStatus.Social)
                {
                    toggles[i].gameObject.SetActive(GameManager.Instance.User.IsActive("T_EntranceMeettheNeighbors"));
                }
            }
            toggles[i].isOn = active;
            _toggleUIElementEffects[i].ShowAnim();
        }

        UserInfo.Current.Show(userInfoParams);
    }

    public void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        // Escape stays blocked from the start of the hide. The value returned by the back button's
        // HideAnim is passed as the active tab's delay.
        _blockEscape = true;
        UserInfo.Current.Hide(userInfoParams);
        float alpha = backButton.HideAnim();
        for (int i = 0; i < toggles.Length; i++)
        {
            _toggleUIElementEffects[i].HideAnim();
        }
        mapUIs[_activeIndex].Hide(alpha, status, cutscene, type);
    }

    protected override void Awake()
    {
        // An instance that UIManager refuses to cache stops here, skipping base.Awake and the
        // event registration.
        if (!Singleton<UIManager>.Instance.AddCacheGameObject<MapUIInfo>(this))
        {
            return;
        }
        base.Awake();

        _toggleUIElementEffects = new UIElementEffect[toggles.Length];
        for (int i = 0; i < toggles.Length; i++)
        {
            _toggleUIElementEffects[i] = toggles[i].GetComponent<UIElementEffect>();
        }

        MapUIBase[] uibases = gameObject.GetComponentsInChildren<MapUIBase>();
        for (int i = 0; i < uibases.Length; i++)
        {
            mapUIStatus.Add(uibases[i].hopEnvStatus);
        }
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    protected override void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        base.OnDestroy();
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        bool show = mapUIStatus.Contains(status);
        // Nothing happens when the active state already matches, so Show runs only on the change
        // from hidden to shown.
        if (gameObject.activeSelf == show)
        {
            return;
        }

        gameObject.SetActive(show);

        if (show)
        {
            Show(status);
        }
    }

    public void SetUIEventState(bool active)
    {
        // When UI events are active, the blocker stops catching raycasts and escape is allowed
        // again.
        _uiEventBlocker.raycastTarget = !active;
        _blockEscape = !active;
    }
}
