// Stand-in for Unity's Texture: an image asset that only reports its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int _width = 2;
        protected int _height = 2;

        public virtual int width { get { return _width; } }
        public virtual int height { get { return _height; } }
    }
}
