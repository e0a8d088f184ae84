// Stand-in for Unity's RawImage: a Graphic showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
