// Stand-in for iTween's iTweenEvent: a MoveTo tween described by its Values ("position", "time", "islocal") that moves the object in a
// straight line on the frame clock when played and then calls its end callbacks once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
    public enum TweenType
    {
        MoveTo
    }

    private const float DefaultTime = 1f;

    private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    private readonly List<Action> _endCallbacks = new List<Action>();
    private bool _playing;
    private float _elapsed;
    private Vector3 _from;

    public Dictionary<string, object> Values { get { return _values; } }

    public void AddEndCallback(Action callback)
    {
        _endCallbacks.Add(callback);
    }

    /// <summary>
    /// The flight has no path nodes here, so only the end point is kept; mirroring a straight line changes nothing.
    /// </summary>
    public void SetTargetPos(Vector3 targetPos, bool reflect)
    {
        _values["position"] = targetPos;
    }

    public void Play()
    {
        _from = IsLocal ? transform.localPosition : transform.position;
        _elapsed = 0;
        _playing = true;
    }

    private bool IsLocal
    {
        get
        {
            object isLocal;
            return _values.TryGetValue("islocal", out isLocal) && (bool)isLocal;
        }
    }

    private void Update()
    {
        if (!_playing)
        {
            return;
        }
        object value;
        float time = _values.TryGetValue("time", out value) ? Convert.ToSingle(value) : DefaultTime;
        Vector3 target = _values.TryGetValue("position", out value) ? (Vector3)value : _from;
        _elapsed += Time.deltaTime;
        float t = time > 0 ? Mathf.Clamp01(_elapsed / time) : 1;
        Vector3 position = Vector3.Lerp(_from, target, t);
        if (IsLocal) transform.localPosition = position;
        else transform.position = position;
        if (t < 1)
        {
            return;
        }
        _playing = false;
        List<Action> callbacks = new List<Action>(_endCallbacks);
        _endCallbacks.Clear();
        foreach (Action callback in callbacks)
        {
            callback();
        }
    }
}
