/*
 * Base for a bar value that lags behind the model. Callers add delay entries, and each frame
 * Update removes every entry whose Check returns true, then fires onDelayComplete and
 * onDelayInfoChanged once for the whole batch. The entries sit in a HashSet, so adding the same
 * instance twice changes nothing and raises no event.
 */
using QuabeRex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PropertyView<T> : MonoBehaviour
{
    public Action onDelayInfoChanged;
    public Action onDelayComplete;

    private HashSet<PropertyViewDelayInfo<T>> _delayInfo = new HashSet<PropertyViewDelayInfo<T>>();

    /// <summary>
    /// Only entries with a known delay count here, so entries flagged DelayTimeNotSure alone do not
    /// make the bar show.
    /// </summary>
    public bool HasDelayInfo
    {
        get
        {
            foreach (PropertyViewDelayInfo<T> info in this._delayInfo)
            {
                if (!info.DelayTimeNotSure)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public HashSet<PropertyViewDelayInfo<T>> DelayInfo
    {
        get { return this._delayInfo; }
    }

    public PropertyViewDelayInfo<T> AddDelayInfo(float delay, T value, bool delayTimeNotSure = false)
    {
        // The start is stamped with Time.unscaledTime, which does not follow Time.timeScale.
        return this.AddDelayInfo(new PropertyViewDelayInfo<T>(Time.unscaledTime, delay, value, delayTimeNotSure));
    }

    public PropertyViewDelayInfo<T> AddDelayInfo(PropertyViewDelayInfo<T> info)
    {
        if (this._delayInfo.Add(info))
        {
            this.InvokeOnDelayInfosChanged();
        }
        return info;
    }

    public virtual bool RemoveDelayInfo(PropertyViewDelayInfo<T> info)
    {
        bool success = this._delayInfo.Remove(info);
        if (success)
        {
            this.InvokeOnDelayInfosChanged();
        }
        return success;
    }

    public void ClearDelayValues()
    {
        if (this._delayInfo.Count > 0)
        {
            this._delayInfo.Clear();
            this.InvokeOnDelayInfosChanged();
        }
    }

    public void InvokeOnDelayInfosChanged()
    {
        if (onDelayInfoChanged != null)
        {
            onDelayInfoChanged();
        }
    }

    public virtual void Update()
    {
        // Due entries are copied to a second set and removed afterwards, because a HashSet cannot
        // be changed while it is being enumerated.
        _tempInfo.Clear();
        foreach (PropertyViewDelayInfo<T> info in this._delayInfo)
        {
            if (info.Check())
            {
                _tempInfo.Add(info);
            }
        }
        if (_tempInfo.Count > 0)
        {
            foreach (PropertyViewDelayInfo<T> info in _tempInfo)
            {
                this._delayInfo.Remove(info);
            }
            if (onDelayComplete != null)
            {
                onDelayComplete();
            }
            this.InvokeOnDelayInfosChanged();
        }
    }

    /// <summary>
    /// A scratch set reused every frame, so no new set is built per frame.
    /// </summary>
    private HashSet<PropertyViewDelayInfo<T>> _tempInfo = new HashSet<PropertyViewDelayInfo<T>>();
}
