// Stand-in for Unity's RenderTexture: a render target that keeps its size; nothing is drawn into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
        }

        public static RenderTexture active { get; set; }

        public bool isPowerOfTwo { get; set; }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public void Release()
        {
            if (active == this)
                active = null;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp)
                active = null;
        }
    }
}
