using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Marks an instance that GameObjectPoolManager made for the pool of the prefab at path.
    /// </summary>
    public class PooledObj : MonoBehaviour
    {
        public string path;
    }
}
