// Stand-in for Unity's GraphicRaycaster: the raycaster of a canvas's Graphics; there is no pointer input to cast.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
