// Stand-in for Unity's TextureFormat: pixel formats of a texture, with Unity's values.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }
}
