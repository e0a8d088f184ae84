using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Utils
{
    public static class ImageUtil
    {
        /// <summary>
        /// Sizes the image to its sprite's pixel size; an image without a sprite keeps its size.
        /// </summary>
        public static void SetSizeAsSpriteNativeSize(this Image image)
        {
            if (image.sprite != null)
            {
                image.SetNativeSize();
            }
        }

        public static void SetImageWithSpriteNativeSize(Image image, Sprite sprite)
        {
            image.sprite = sprite;
            SetSizeAsSpriteNativeSize(image);
        }
    }
}
