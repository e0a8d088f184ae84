// Stand-in for Unity's IEventSystemHandler: the marker base of every event handler interface.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
