// Stand-in for Unity's BaseRaycaster: the base of the components that find what a pointer hits.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
