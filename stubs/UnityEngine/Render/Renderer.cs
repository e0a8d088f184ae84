// Stand-in for Unity's Renderer: keeps its materials and sorting layer/order; draws nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        private bool _instanced;
        private string _sortingLayerName = "Default";

        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get { return _sortingLayerName; }
            set { _sortingLayerName = value; SortingLayer.NameToID(value); }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials.Length == 0)
                    _sharedMaterials = new Material[1];
                _sharedMaterials[0] = value;
                _instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = false; }
        }

        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (!_instanced && shared != null)
                {
                    _sharedMaterials[0] = new Material(shared) { name = shared.name + " (Instance)" };
                    _instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _instanced = true; }
        }

        /// <summary>
        /// Property blocks are neither kept nor read back here; in Unity, SetPropertyBlock applies
        /// the block to this renderer and GetPropertyBlock fills dest with it.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
        }
    }
}
