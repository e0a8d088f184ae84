using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// The platform beside the board where the fly mobs waiting to come in sit. Each new mob gets its
/// view on the slot (child) of its place in the engine's waiting list; the views of mobs that have
/// since flown in are taken off.
/// </summary>
public class AlternateFlyMobPlatform : MonoBehaviour
{
    private Dictionary<ElementModel, Element> _mobs = new Dictionary<ElementModel, Element>();

    public void AddMob(ElementModel mob)
    {
        List<ElementModel> waiting = Engine.Instance.alternateFlyMobs;
        foreach (ElementModel left in new List<ElementModel>(_mobs.Keys))
        {
            if (!waiting.Contains(left))
            {
                if (_mobs[left] != null && _mobs[left].transform.IsChildOf(transform))
                {
                    Destroy(_mobs[left].gameObject);
                }
                _mobs.Remove(left);
            }
        }

        int index = Mathf.Max(waiting.IndexOf(mob), 0);
        Transform slot = index < transform.childCount ? transform.GetChild(index) : transform;
        Element view = AssetUtility.CreateElement(mob, false);
        slot.AddChild(view.transform, false);
        view.transform.localPosition = Vector3.zero;
        view.ShowInPlatform(index);
        _mobs[mob] = view;
    }
}
