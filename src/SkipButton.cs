/*
 * Skip button for the blocking cutscene. Clicks are debounced by _interval seconds; each accepted
 * click skips the Block cutscene and tracks a "skip" event. Show and Hide drive UIElementEffect
 * animations, and the button starts hidden from Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using CinemaDirector;

public class SkipButton : ContentUIBase<SkipButton>
{
    #region Attributes and Variables
    UIElementEffect _UIElementEffect;

    /// <summary>
    /// Starting at 0 means clicks in the first _interval seconds of play are ignored.
    /// </summary>
    float _lastTime = 0;
    [SerializeField]
    float _interval = 0.5f;
    #endregion

    #region Functions
    // Called by UnityEvent
    public void OnClick()
    {
        // With a 0.5 interval, a second click 0.3 s after the first is ignored.
        if (UnityEngine.Time.time - _lastTime > _interval)
        {
            CinemaDirector.Cutscene cs = CutsceneManager.Current.Get(CutsceneStartType.Block);
            cs.Skip();
            Tracker.Instance.Track("skip", new string[]{});
            _lastTime = Time.time;
        }
    }

    public override void Show()
    {
        base.Show();
        _UIElementEffect.ShowAnim();
        
        // Each Show re-enables the button, undoing any earlier SetInteractable(false).
        SetInteractable(true);
    }

    public override void Hide()
    {
        base.Hide();
        _UIElementEffect.HideAnim();
    }

    public void SetInteractable(bool interactable)
    {
        Button _button = gameObject.GetComponent<Button>();
        _button.interactable = interactable;
    }
    #endregion

    #region Events
    void Awake()
    {
        _UIElementEffect = gameObject.GetComponent<UIElementEffect>();
        // _UIElementEffect must be set before this Hide, because Hide animates through it.
        Hide();
    }
    #endregion
}
