/*
 * Works like the buy label but starts with the translated "propBuy.try" text.
 */
using UnityEngine.UI;


[UnityEngine.RequireComponent(typeof(Text))]
public class UITextLanguagePropNameBuyTry : UITextLanguagePropName {
    public override void SetProp(StartPropType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        // langKey receives the combined translated string rather than a key name, so the text is
        // looked up before Refresh runs.
        langKey = LangConfig.Current.GetLangByKey("propBuy.try") + " " + LangConfig.Current.GetLangByKey("startProp.name." + type);
        Refresh();
    }

    public override void SetProp(PropsType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        langKey = LangConfig.Current.GetLangByKey("propBuy.try") + " " + LangConfig.Current.GetLangByKey("gameProp.name." + type);
        Refresh();
    }
}
