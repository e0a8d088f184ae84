// Stand-in for Unity's Sprite: a rectangle of a texture; a blank placeholder is 2x2.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect = new Rect(0, 0, 2, 2);

        public Texture2D texture
        {
            get { return _texture ?? (_texture = new Texture2D(2, 2) { name = name }); }
        }

        public Rect rect { get { return _rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// Pivot and pixelsPerUnit are dropped here; Unity keeps both on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { _texture = texture, _rect = rect, name = texture != null ? texture.name : "" };
        }
    }
}
