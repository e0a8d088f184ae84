using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's settings buttons. Once the level is won they stop answering, so the win can't be
/// left half way.
/// </summary>
public class SettingsBar : MonoBehaviour
{
    private static SettingsBar _current;

    public static SettingsBar Current
    {
        get { return _current; }
    }

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void OnLevelWin()
    {
        Selectable[] buttons = GetComponentsInChildren<Selectable>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = false;
        }
    }
}
