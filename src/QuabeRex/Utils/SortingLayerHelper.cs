using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Puts every renderer under this object on one sorting layer and order when refreshed, e.g.
    /// after children are added.
    /// </summary>
    public class SortingLayerHelper : MonoBehaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public void Refresh()
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingLayerName = sortingLayerName;
                renderers[i].sortingOrder = sortingOrder;
            }
        }
    }
}
