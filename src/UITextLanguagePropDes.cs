/*
 * Localized label for a prop description. SetProp builds the key "startProp.des." or
 * "gameProp.des." plus the enum value's name and refreshes. It fetches the Text component itself
 * if Start has not run yet.
 */
using UnityEngine.UI;


[UnityEngine.RequireComponent(typeof(Text))]
public class UITextLanguagePropDes : UITextLanguage {
    protected override void Start() {
        _text = GetComponent<Text>();
    }

    public void SetProp(StartPropType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        langKey = "startProp.des." + type;
        Refresh();
    }

    public void SetProp(PropsType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        langKey = "gameProp.des." + type;
        Refresh();
    }
}
