/*
 * Runs the map editor overlay: a back button, plus a flow that opens the skin customize panel for
 * a selected object id and, when the id is cleared, returns either to the editor or to the status
 * the edit started from. UpdateView branches on the back button's visibility and the current id;
 * it waits while the button animates and reruns from the animation finish callback. Activity
 * changes are broadcast so indicators can show or hide.
 */
using QuabeRex;

public class MapUIEditer : MapUIBase 
{
    public static string ActiveUpdateEvent = "MapUIEditerActiveUpdate";
    public UIElementEffect backButton;
    private string _currId;
    private HopEnvStatus _backStatus = HopEnvStatus.Editer;

    protected override void Awake()
    {
        base.Awake();
        backButton.actionFinishCallback += BackButtonActionFinishCallback;
        EventManager.RegisterEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
    }

    public override void Show()
    {
        base.Show();
        UpdateView();
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float delayTime = backButton.HideAnim();
        EventManager.ExecuteEvent<bool>(MapUIEditer.ActiveUpdateEvent, false);
        Hide(delayTime, status, cutscene, type);
    }

    public void UpdateEditerSkin(string id)
    {
        if(!string.IsNullOrEmpty(id))
        {
            // A non-empty id records the status the edit began in, so clearing the id later can
            // return there.
            _backStatus = HopEnvController.Current.Status;
        }
        _currId = id;
        // While the back button animates, the update waits for the finish callback.
        if(backButton.IsShowAction || backButton.IsHideAction)
        {
            return;
        }
        UpdateView();
    }

    private void BackButtonActionFinishCallback(bool interrupt)
    {
        if (!interrupt)
        {
            if (backButton.IsShowAction || backButton.IsHideAction)
            {
                UpdateView();
            }
        }
    }

    private void UpdateView()
    {
        if(!IsActive())
        {
            return;
        }

        // Button shown and an id selected: hide the button and announce inactive; button shown
        // with no id: announce that the view finished showing.
        if (backButton.effectView.gameObject.activeSelf)
        {
            if (!string.IsNullOrEmpty(_currId))
            {
                backButton.HideAnim();
                EventManager.ExecuteEvent<bool>(MapUIEditer.ActiveUpdateEvent, false);
            }
            else 
            {
                EventManager.ExecuteEvent<string>("UI_VIEW_SHOW_FINISHED", this.gameObject.name);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(_currId))
            {
                // Button hidden and no id: restore the recorded status once and reset it, or
                // otherwise bring the button back and announce active.
                if(_backStatus != HopEnvStatus.Editer)
                {
                    HopEnvController.Current.Status = _backStatus;
                    _backStatus = HopEnvStatus.Editer;
                }
                else
                {
                    backButton.ShowAnim();
                    EventManager.ExecuteEvent<bool>(MapUIEditer.ActiveUpdateEvent, true);
                }
            }
			else
			{
				// Button hidden and an id selected: open the customize panel for that id.
				ContentUIBase<SkinCustomizePanel>.Current.Show(_currId, true, SkinCustomizePanelEntry.Edit);
			}
        }
    }

    public void OnBackClick()
    {
        SoundManager.Instance.ButtonOff();
        Hide(HopEnvStatus.Normal, string.Empty, CutsceneStartType.None);
    }
}
