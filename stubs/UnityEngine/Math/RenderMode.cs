// Stand-in for Unity's RenderMode: how a Canvas is placed on screen.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay
    }
}
