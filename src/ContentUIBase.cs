using System;
using UnityEngine;

/// <summary>
/// A piece of UI with one instance that is shown and hidden in place. Current is the instance
/// made last (registered as it is constructed, so it is known even while its object is
/// inactive). Hide raises Hided.
/// </summary>
public class ContentUIBase<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _current;

    private bool _isShow;

    public event EventHandler Hided;

    protected ContentUIBase()
    {
        _current = this as T;
    }

    public static T Current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<T>();
            }
            return _current;
        }
    }

    public bool IsShow
    {
        get { return _isShow; }
    }

    public virtual void Show()
    {
        _isShow = true;
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        _isShow = false;
        gameObject.SetActive(false);
        if (Hided != null)
        {
            Hided(this, EventArgs.Empty);
        }
    }

    protected static void DestroyObject(UnityEngine.Object obj)
    {
        Destroy(obj);
    }
}
