// Stand-in for Unity's Image: a Graphic showing a sprite, with fill amount and native sizing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private Sprite _overrideSprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite
        {
            get { return _overrideSprite != null ? _overrideSprite : sprite; }
            set { _overrideSprite = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Unlike Unity, the size is not divided by pixelsPerUnit.
            rectTransform.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
        }
    }
}
