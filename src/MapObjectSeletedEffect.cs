using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// Marks the map objects a skin applies to while the skin panel is open: a selected object
/// pulses its alpha until it is cancelled.
/// </summary>
public static class MapObjectSeletedEffect
{
    private static Dictionary<GameObject, MTActionState> _selected = new Dictionary<GameObject, MTActionState>();

    public static void Selected(GameObject obj)
    {
        MTActionState state;
        if (_selected.TryGetValue(obj, out state) && !state.IsDone)
        {
            return;
        }
        _selected[obj] = obj.RunAction(new MTRepeatForever(new MTSequence(new MTFadeTo(0.5f, 0.5f), new MTFadeTo(0.5f, 1f))));
    }

    public static void Cancel(GameObject obj)
    {
        MTActionState state;
        if (_selected.TryGetValue(obj, out state))
        {
            MTActionManager.StopAction(state);
            _selected.Remove(obj);
        }
        obj.SetAlpha(1f);
    }
}
