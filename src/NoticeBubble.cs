/*
 * Shows a localized speech bubble with curve-driven in and out animations, and can hide it on its
 * own after a read time derived from the text length.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class NoticeBubble : Bubble<NoticeBubble> 
{
    public string ShowCurve = "Dialog_in";
    public string HideCurve = "Dialog_out";

    [SerializeField]
    private Text _text;
    public UIElementEffectCurveTemplateAction inOutCurve;

    [SerializeField]
    [Tooltip("English characters per second, 1 Chinese character is treated as 3-5 English characters.")]
    private float _readSpeed = 3f;
    private float ReadTime
    {
        get
        {
            // Read time is characters divided by speed, so 12 characters at the default 3 gives 4
            // seconds.
            return _text.text.Length / _readSpeed;
        }
    }

    public void Speak(float delayTime, string content, bool autoStop, bool usePadding)
    {
        // content is a localization key resolved against the map user.
        _text.text = LangConfig.Current.GetLangByKey(content, MapManager.Current.User, null);
        IsActive = true;
        _delayTime = delayTime;
        _usePadding = usePadding;
        if (autoStop)
        {
            _showTime = ReadTime;
        }
        else
        {
            _showTime = -1;
        }
        // A positive delay skips the immediate in animation; Update runs once now in either case.
        if (_delayTime <= 0f)
        {
            ShowAnim();
        }
        Update();
    }

    protected override void ShowAnim()
    {
        content.transform.localScale = Vector3.one;
        inOutCurve.name = ShowCurve;
        inOutCurve.StartAction(content.transform, null);
    }

    protected override void HideAnim()
    {
        inOutCurve.name = HideCurve;
        // The base hide runs only after the out curve finishes.
        inOutCurve.StartAction(content.transform, base.HideAnim);
    }
}
