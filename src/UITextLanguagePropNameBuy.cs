/*
 * Prop name label for buy buttons. The overridden SetProp joins the translated "propBuy.button"
 * text, a space and the translated prop name. It stores that combined text in langKey before
 * refreshing.
 */
using UnityEngine.UI;


[UnityEngine.RequireComponent(typeof(Text))]
public class UITextLanguagePropNameBuy : UITextLanguagePropName {
    public override void SetProp(StartPropType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        // langKey receives already translated text here rather than a key name.
        langKey = LangConfig.Current.GetLangByKey("propBuy.button") + " " + LangConfig.Current.GetLangByKey("startProp.name." + type);
        Refresh();
    }

    public override void SetProp(PropsType type) {
        if (_text == null) {
            _text = GetComponent<Text>();
        }
        langKey = LangConfig.Current.GetLangByKey("propBuy.button") + " " + LangConfig.Current.GetLangByKey("gameProp.name." + type);
        Refresh();
    }
}
