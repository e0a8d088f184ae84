// Stand-in for Unity's Selectable: the base of interactive UI controls, keeping whether they are interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
