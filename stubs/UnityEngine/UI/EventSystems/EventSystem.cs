// Stand-in for Unity's EventSystem: the type event data is made with, and the host's tap on an object: pointer down, up and click to the first handler of each on the object or above it, as Unity's event system sends them.
using System;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static void Tap(GameObject target)
        {
            PointerEventData data = new PointerEventData(null);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        private static void Send<T>(GameObject target, Action<T> handle) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (Component c in t.gameObject.Components.ToArray())
                {
                    T handler = c as T;
                    Behaviour behaviour = c as Behaviour;
                    if (handler != null && (behaviour == null || behaviour.isActiveAndEnabled))
                    {
                        try
                        {
                            handle(handler);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        handled = true;
                    }
                }
                if (handled)
                    return;
            }
        }
    }
}
