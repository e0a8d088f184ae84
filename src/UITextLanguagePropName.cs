/*
 * Works like the description label but uses "startProp.name." and "gameProp.name." keys; SetProp
 * is virtual so subclasses can build the text differently.
 */
using UnityEngine.UI;


[UnityEngine.RequireComponent(typeof(Text))]
public class UITextLanguagePropName : UITextLanguage {
    protected override void Start() {
        _text = GetComponent<Text>();
    }

    public virtual void SetProp(StartPropType type) {
        // Fetches the Text here too, because SetProp can be called before Start.
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        langKey = "startProp.name." + type;
        Refresh();
    }

    public virtual void SetProp(PropsType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        langKey = "gameProp.name." + type;
        Refresh();
    }
}
