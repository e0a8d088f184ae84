/*
 * Drives the main map panel: it shows the next level to play, switches between the normal and
 * bonus play buttons, and plays show and hide animations on every UIElementEffect below it. Awake
 * fills the view and subscribes to box-overlay changes and user-level changes, and OnDestroy
 * removes those same subscriptions. While the panel is active, a box overlay appearing makes its
 * children animate out, and the overlay going away shows the panel again. Button handlers play a
 * click sound, then open popups or change the environment status. Update keeps the new-message
 * animation in step with HopHelpshift.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class MapUINormal : MapUIBase
{
    public Text levelNum;
    public GameObject ButtonPlay;
    public GameObject ButtonPlayBonus;
    public Spine.Unity.SkeletonGraphic newMessageAnim;

    bool _hasBox;
    /// <summary>
    /// Starts at 1 and becomes the user's CurrMaxLevel plus one in UpdateView; OnPlayClick uses it
    /// unless the bonus button is showing.
    /// </summary>
    int _level = 1;

    protected override void Awake()
    {
        base.Awake();

        UpdateView();

        // Cached so OnUIBoxOverlayInfoChangedEvent reacts only when the overlay state actually
        // flips, not to every event.
        _hasBox = UIBoxOverlay.HasBox();
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);

        newMessageAnim.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }

    public override void Show()
    {
        base.Show();

        PlayShowAnimation();
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] children = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < children.Length; ++i)
        {
            children[i].ShowAnim();
        }
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float showTime = 0;
        // The panel's own hide is delayed by the longest child animation, so it is not cut off
        // mid-animation; with no animated children the delay stays 0.
        float animTime = PlayHideAnimation();
        showTime = Mathf.Max(showTime, animTime);

        this.Hide(showTime, status, cutscene, type);
    }

    public float PlayHideAnimation()
    {
        float showTime = 0;
        UIElementEffect[] children = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < children.Length; ++i)
        {
            // Keeps the longest duration: children returning 0.3 and 0.5 give 0.5.
            showTime = Mathf.Max(children[i].HideAnim(), showTime);
        }

        return showTime;
    }

    public bool IsHideAnimation()
    {
        UIElementEffect[] children = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < children.Length; ++i)
        {
            if (children[i].IsHideAction)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsShowAnimation()
    {
        UIElementEffect[] children = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < children.Length; ++i)
        {
            if (children[i].IsShowAction)
            {
                return true;
            }
        }

        return false;
    }

    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Does nothing while inactive or when HasBox matches the cached value, so repeated events
        // with the same state are ignored.
        if (IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
                // Only the child hide animations run here, not Hide, so the panel itself stays
                // active and can be shown again when the box goes away.
                if (!IsHideAnimation())
                    PlayHideAnimation();
            }
            else
            {
                if (!IsShowAnimation())
                    this.Show();
            }
        }
    }

    public void OnHomeClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        // When the area resources are not ready, the click only plays the sound.
        if(MapManager.Current.AreaResouceIsOK())
        {
            UIManager.Instance.backBlockTime = 1;
            Hide(HopEnvStatus.Task, string.Empty, CutsceneStartType.None);
        }
    }

    public void OnPlayClick()
    {
        TutorManager.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        int level = _level;
        // ButtonPlayBonus is visible exactly when UpdateView found isBonus set, so the start box
        // then opens the bonus level instead of _level.
        if(ButtonPlayBonus.activeSelf)
        {
            level = BonusDataManager.Instance.BonusLevelStatus.Level;
        }
        PopupPanelManager.Current.ShowStartBox(level, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton, null);
        PlayHideAnimation();
    }

    public void OnSettingClick()
    {
        PlayHideAnimation();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnEditorClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        HopEnvController.Current.Status = HopEnvStatus.Editer;
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    void UpdateView()
    {
        // If GameManager or its User is missing, _level keeps its previous value; with
        // CurrMaxLevel 12 the label shows 13.
        if(GameManager.Instance != null && GameManager.Instance.User != null)
            _level = GameManager.Instance.User.CurrMaxLevel + 1;

        bool isBonus = BonusDataManager.Instance.isBonus;
        ButtonPlayBonus.SetActive(isBonus);
        ButtonPlay.SetActive(!isBonus);

        levelNum.text = string.Format("{0}", _level);
    }

    void Update()
    {
       // SetActive is called only when the wanted visibility differs from the current one, not on
       // every frame.
       if( (HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage) != newMessageAnim.gameObject.activeSelf)
            newMessageAnim.gameObject.SetActive(HopHelpshift.Instance.hasNewMessage);
    }
}
