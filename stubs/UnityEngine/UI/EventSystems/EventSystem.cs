// Stand-in for Unity's EventSystem: the type event data is made with; there is no pointer input to dispatch.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
    }
}
