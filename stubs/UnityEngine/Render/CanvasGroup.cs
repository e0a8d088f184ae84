// Stand-in for Unity's CanvasGroup: keeps the group's alpha and whether it blocks raycasts.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool blocksRaycasts { get; set; } = true;
    }
}
