using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// The countdown number on an alarm clock, drawn by the TextMesh under it.
/// </summary>
public class AlarmClockNumber : MonoBehaviour
{
    private const int HIDE_TAG = 1025;

    private TextMesh _text;
    private int _number;

    private TextMesh text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponentInChildren<TextMesh>(true);
            }
            return _text;
        }
    }

    public void InitNumber(int number)
    {
        _number = Mathf.Max(number, 0);
        this.StopAction(HIDE_TAG);
        gameObject.SetActive(true);
        text.text = _number.ToString();
    }

    /// <summary>
    /// Hides the number after delay seconds, at once for 0.
    /// </summary>
    public void Hide(float delay)
    {
        this.StopAction(HIDE_TAG);
        if (delay <= 0f)
        {
            gameObject.SetActive(false);
            return;
        }
        MTSequence hide = new MTSequence(new MTDelayTime(delay), new MTCallFunc(() => gameObject.SetActive(false)));
        hide.Tag = HIDE_TAG;
        this.RunAction(hide);
    }

    /// <summary>
    /// Brings the number's text up to date so the mask is applied to what the clock shows now.
    /// </summary>
    public void PrepareForMask()
    {
        text.text = _number.ToString();
    }
}
