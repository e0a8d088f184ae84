/*
 * Fills a UI Text from the language table. Refresh builds the key from langKey plus langKeyTail
 * and either looks it up whole or, in rich mode, splits it on backticks and looks up only the
 * segments inside them. If the table is not loaded yet, the Text is hidden and Refresh runs again
 * on GameManager's LaunchComplete event. AutoCalculateMinFontSize walks every active language and
 * shrinks the font until each string fits the rect height. It stores that size as minFontSize
 * along with the largest-area string, and CheckUseMinSize applies the minimum when the text
 * overflows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System.Text;

[RequireComponent(typeof(Text))]
public class UITextLanguage : MonoBehaviour
{
    const char splitChar = '`';

    [Tooltip("richText 勾选后，会将 \"`key`abc\" 的`key`替换 语言配置表中的内容")]
    public bool richText = false;
    /// <summary>
    /// When this is true during play and minFontSize is not -1, every lookup returns longestContent
    /// instead of the table text.
    /// </summary>
    public static bool useLongestText = false;
    public string langKey;
    public string _arg;

    public string[] checkStartKeys;

    public Text _text;
    public RectTransform _trans;

    /// <summary>
    /// A value of -1 means unset. AutoCalculateMinFontSize records the authored size here, and
    /// CheckUseMinSize restores it before measuring.
    /// </summary>
    public int _defaultFontSize = -1;
    /// <summary>
    /// A value of zero or below turns shrinking off. It is set to -1 when best fit, a layout group
    /// or a content size fitter already sizes the text.
    /// </summary>
    public int minFontSize = -1;

    [HideInInspector] 
    public string longestContent = string.Empty;

    [HideInInspector]
    public float maxArea = 0;
    public float maxHeight = 0;

    private string _langKeyTail;

    [HideInInspector]
    public string langKeyTail
    {
        get { return _langKeyTail; }
        set
        {
            // Assigning a tail refreshes at once, so the combined key is resolved again right
            // away.
            _langKeyTail = value;
            Refresh();
        }
    }

    protected virtual void Start()
    {
        _text = GetComponent<Text>();
        // With no key set, the authored Text content becomes the key. checkStartKeys must be
        // non-null here, and a component with start keys is not refreshed at startup.
        if (string .IsNullOrEmpty(langKey))
            langKey = _text.text;
        if (checkStartKeys.Length == 0)
            Refresh();
    }

    public string text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text.text;
        }
        set
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            _text.text = value;
        }
    }

    public Text GetText()
    {
        return _text;
    }

    static protected char[] splitChars = new char[] {'`'};

    private void CheckUseMinSize()
    {
        if (minFontSize <= 0)
            return;
        if (_trans == null)
        {
            _trans = this.transform as RectTransform;
        }

        if (_defaultFontSize > 0 && _defaultFontSize != _text.fontSize)
        {
            _text.fontSize = _defaultFontSize;
        }
        // The text is first reset to the default size. Shrinking happens only when the preferred
        // height then exceeds the rect height.
        if (minFontSize > 0 && minFontSize < _text.fontSize)
        {
            float height = _text.preferredHeight;
            float dif = height - _trans.rect.size.y;
            if (dif > 0)
            {
                if((float)minFontSize/_defaultFontSize < 0.7)
                {
                    // Midpoint trial, for example default 40 and min 20: the ratio is 0.5, so it
                    // tries (int)(20 + 10 + 1) = 31, and falls to 20 only if 31 still overflows.
                    _text.fontSize = (int)(minFontSize + (_defaultFontSize - minFontSize) * 0.5f + 1);
                    if (_text.preferredHeight > _trans.rect.size.y)
                    {
                        _text.fontSize = minFontSize;
                    }
                }
                else
                { 
                    _text.fontSize = minFontSize;
                }
            }
        }
    }

    public virtual void Refresh()
    {
        // A null tail adds nothing, so the key equals langKey until langKeyTail is set.
        string key = langKey + langKeyTail;

        if (_text == null)
        {
            _text = GetComponent<Text>();
        }

        if (!richText)
        {
            _text.text = GetLangByKey(key, _arg);
            CheckUseMinSize();
        }
        else
        {
            // Under the cheat flag, a rich key that contains a backtick is logged as an error and
            // the text is left unchanged.
            if (GameManager.Instance != null && GameManager.Instance.IsCheat && key.Contains("`"))
            {
                MTDebug.LogError("张三错误：UI文本包含异常自字符：" + key);
                return;
            }

            // Segments alternate between literal and key, starting with a literal: "Hi `k1` there"
            // splits into "Hi ", "k1" and " there", so only k1 is looked up.
            string[] tagArray = key.Split(splitChars);
            if (tagArray == null || tagArray.Length == 0)
                return;
            StringBuilder sb = new StringBuilder();
            // 只考虑`多对的情况，单个`没有处理
            int tagArrLen = tagArray.Length;
            bool useTag = false;
            for (int i = 0; i < tagArrLen; i++)
            {
                sb.Append(useTag ? GetLangByKey(tagArray[i], _arg) : tagArray[i]);
                useTag = !useTag;
            }
            _text.text = sb.ToString();
            CheckUseMinSize();
        }
    }

    /// <summary>
    /// Re-enables the Text that GetLangByKey hid, unsubscribes, then resolves the key again.
    /// </summary>
    private void OnLangConfigLoaded()
    {
        if (_text == null)
            return;
        _text.enabled = true;
        GameManager.Instance.LaunchComplete -= OnLangConfigLoaded;
        Refresh();
    }

    string GetLangByKey(string key, string arg)
    {
        if (Application.isPlaying && useLongestText && minFontSize != -1)
        {
            return longestContent;
        }

        if (!LangConfig.Current.IsLoaded)
        {
            // While the table is unloaded, the raw key is returned as the text and the Text stays
            // hidden until LaunchComplete fires.
            _text.enabled = false;
            GameManager.Instance.LaunchComplete += OnLangConfigLoaded;
            return key;
        }

        // A non-empty arg switches to the formatted lookup.
        if (string.IsNullOrEmpty(arg))
        {
            return LangConfig.Current.GetLangByKey(key);
        }
        else
        {
            return LangConfig.Current.GetLangByKeyFormat(key, arg);
        }
    }

    protected virtual bool KeyMatchCheck(string key)
    {
        // Returns true when the key starts with any of the checkStartKeys. An empty key or an
        // empty list gives false.
        if (string.IsNullOrEmpty(key))
            return false;
        if (checkStartKeys.Length > 0)
        {
            foreach (string startKey in checkStartKeys)
            {
                if (key.StartsWith(startKey))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This sets lang.CurrLangCode for each language in turn and leaves it on the last active one.
    /// </summary>
    public virtual void AutoCalculateMinFontSize(LangConfig lang)
    {
        maxHeight = 0;
        maxArea = 0;
        longestContent = string.Empty;
        _trans = GetComponent<RectTransform>();
        _text = GetComponent<Text>();
        if (_text.font == null)
        {
            MTDebug.LogError("font is null:" + transform.root.name + "/.../" + transform.name + transform);
        }
        if (string .IsNullOrEmpty(langKey))
            langKey = _text.text;
        _defaultFontSize = _text.fontSize;

        // Text sized by best fit, a layout group that controls child size, or a preferred-size
        // fitter gets -1, which turns CheckUseMinSize off.
        if(_text.resizeTextForBestFit)
        {
            minFontSize = -1;
            return;
        }

        if(_trans.parent != null)
        {
            var layout = _trans.parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if(layout != null)
            {
                if(layout.childControlHeight || layout.childControlWidth)
                {
                    minFontSize = -1;
                    return;
                }
            }

            var fitter = _trans.parent.GetComponent<ContentSizeFitter>();
            if (fitter != null)
            {
                if (fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize || fitter.verticalFit == ContentSizeFitter.FitMode.PreferredSize)
                {
                    minFontSize = -1;
                    return;
                }
            }
        }

        // The font size is never reset between languages or keys, so it only shrinks. The final
        // size therefore fits every string that was measured.
        foreach (string langCode in LangConfig.activeLang)
        {
            lang.CurrLangCode = langCode;
            if (checkStartKeys == null || checkStartKeys.Length == 0)
            {
                string s = GetLangByKey(langKey, _arg);
                s = FormateString(s);
                _text.text = s;
                CheckRectSize(s, _trans.rect.size.y);
            }
            else
            {
                foreach (string key in lang.data.Keys)
                {
                    if (KeyMatchCheck(key))
                    {
                        string text = GetLangByKey(key, _arg);
                        text = FormateString(text);
                        _text.text = text;
                        CheckRectSize(text, _trans.rect.size.y);
                    }
                }
            }
        }
        // Restores the authored size and leaves the largest-area string displayed.
        minFontSize = _text.fontSize;
        _text.fontSize = _defaultFontSize;
        _text.text = longestContent;
    }

    /// <summary>
    /// Records the height and area at the current size, then lowers the font one point at a time,
    /// recursing until the text fits. For example, with a rect height of 100, preferred heights of
    /// 120 at size 30 and 98 at size 29 stop at 29. A height of zero or less records nothing.
    /// </summary>
    void CheckRectSize(string content, float height)
    {
        if (height <= 0)
            return;
        float newHeight = _text.preferredHeight;
        float newWidth = _text.preferredWidth;
        maxHeight = Mathf.Max(newHeight, maxHeight);
        if (newWidth*newHeight > maxArea)
        {
            maxArea = newWidth*newHeight;
            longestContent = content;
        }
        if (newHeight > height)
        {
            if (_text.fontSize <= 0)
                return;
            _text.fontSize--;
            CheckRectSize(content, height);
        }
    }

    /// <summary>
    /// Trims leading whitespace and replaces the &lt;P0&gt;, &lt;C4&gt; and &lt;C9&gt; tags with
    /// fixed runs of one repeated character before measuring.
    /// </summary>
    public virtual string FormateString(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        value = value.TrimStart();
        string retStr = value.Replace("<P0>", "脚脚脚脚脚脚脚脚脚脚脚脚脚脚脚");
        retStr = retStr.Replace("<C4>", "脚脚脚脚脚脚脚");
        retStr = retStr.Replace("<C9>", "脚脚脚脚脚脚脚脚脚脚脚脚脚脚脚");
        return retStr;
    }
}
