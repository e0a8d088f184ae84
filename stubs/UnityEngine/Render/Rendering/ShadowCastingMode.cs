// Stand-in for Unity's UnityEngine.Rendering.ShadowCastingMode; scripts import the namespace without using anything from it.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
    }
}
