// Stand-in for Unity's Canvas: keeps render mode, camera and sorting settings; the root canvas is the topmost one among its parents.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private string _sortingLayerName = "Default";

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;

        public string sortingLayerName
        {
            get { return _sortingLayerName; }
            // An unknown name becomes a new sorting layer here; in Unity, the only sorting layers
            // are those defined in the project settings.
            set { _sortingLayerName = value; SortingLayer.NameToID(value); }
        }

        public int sortingLayerID
        {
            get { return SortingLayer.NameToID(_sortingLayerName); }
            set { _sortingLayerName = SortingLayer.IDToName(value); }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas canvas = t.GetComponent<Canvas>();
                    if (canvas != null)
                        root = canvas;
                }
                return root;
            }
        }
    }
}
