/*
 * Popup that asks the player to name an object. When its show effect starts, it reads the object
 * key from the animation info, fills the title and any existing name, and slides the input area to
 * endHolder. The field gets focus once the show effect ends. Confirming with non-empty text stores
 * the name on the user and asks PopupPanelManager to hide the box.
 */
using System.Collections;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

public class InputNameBox : PopupPanel {
    public static InputNameBox Current {
        get {
            return QuabeRex.SingleObject.Get<InputNameBox> ();
        }
    }

    public GameObject inputContent;
    public GameObject closeButton;
    public Transform startHolder, endHolder;
    public UITextLanguage titleText;
    public InputField input;

    /// <summary>
    /// Running slide action; it is cleared when the slide finishes and stopped if hiding starts
    /// first.
    /// </summary>
    private MTActionState _action;
    private bool _isInput;
    private string _objName;
    private string _v3;

    protected override void Awake () {
        base.Awake ();
    }

    protected override void OnShowEffectStart () {
        // The panel's animation data carries the object key as a string.
        Show (_popupPanelAnimInfo.data as string);
        _action = inputContent.RunActions (
            new MTMoveTo (0.3f, endHolder.localPosition),
            new MTCallFunc (() => {
                _action = null;
            })
        );
        base.OnShowEffectStart ();
    }
    protected override void OnShowEffectDone () {
        base.OnShowEffectDone ();

        input.ActivateInputField();
    }
    IEnumerator CheckFocused(){
        while(true){
            if(!input.isFocused){
                input.ActivateInputField ();
            }
            yield return null;
        }
    }

    protected override void OnHideEffectStart () {
        MTActionManager.StopAction (_action);
        base.OnHideEffectStart ();
    }

    public void Show (string objName) {
        _objName = objName;
        titleText.langKeyTail = objName;
        UserModel _user = MapManager.Current.User;
        // An existing name is prefilled and the close button enabled; without one the close button
        // stays hidden.
        if (_user.HasObjectName (_objName)) {
            closeButton.SetActive (true);
            input.text = _user.GetObjectName (_objName);
        } else {
            closeButton.SetActive (false);
        }
        EventManager.ExecuteEvent("InputNamePanelShowed");

        // Tracking values: the second argument is "0" on show, "1" on confirm and "2" on close;
        // the last is "1" when a name already existed.
        _v3 = _user.HasObjectName (_objName) ? "1" : "0";
        Tracker.Instance.Track ("enterName", _objName, "0", _v3);//v1: objname, v3:是否有已經取名字 ( 0:沒有, 1:有 )
    }

    public void Hide () {
        PopupPanelManager.Current.HideInputNameBox (this);
    }

    public override bool CanEscape () {
        return true;
    }
    
    public void OnClick () {
        // Empty input is ignored, leaving the box open.
        if (string.IsNullOrEmpty(input.text)) {
            return;
        }
        
        Tracker.Instance.Track ("enterName", _objName, "1", _v3);//v1: objname, v3:是否有已經取名字 ( 0:沒有, 1:有 )
        MapManager.Current.User.SetObjectName(_objName, input.text);
        
        Hide();
    }

    public void OnClose () {
        Tracker.Instance.Track ("enterName", _objName, "2", _v3);//v1: objname, v3:是否有已經取名字 ( 0:沒有, 1:有 )
        Hide ();
    }
}
