using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character's speech bubble: a text looked up by language key, with an arrow turned toward the
/// speaker. With autoStop it hides once the text has had time to be read.
/// </summary>
public class SpeechBubble : Bubble<SpeechBubble>
{
    [SerializeField]
    private Text _text;

    [SerializeField]
    private SpeechBubbleArrow _arrow;

    [SerializeField]
    [Tooltip("English characters per second, 1 Chinese character is treated as 3-5 English characters.")]
    private float _readSpeed = 3f;

    private float ReadTime
    {
        get { return _text.text.Length / _readSpeed; }
    }

    public void Speak(float delayTime, string content, bool autoStop, bool usePadding)
    {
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
        if (_delayTime <= 0f)
        {
            ShowAnim();
        }
        Update();
    }

    protected override void UpdateViews()
    {
        base.UpdateViews();
        _arrow.UpdateViews(DirectionToTarget);
    }
}
