using UnityEngine;
using QuabeRex.Utils;

namespace QuabeRex
{
    public static class ObjectPool
    {
        /// <summary>
        /// Hands obj back to the pool manager after delay seconds, or destroys it then when there
        /// is no pool manager.
        /// </summary>
        public static void PoolDestroy(GameObject obj, float delay = 0f)
        {
            if (GameObjectPoolManager.instance != null)
            {
                GameObjectPoolManager.instance.Release(obj, delay, false);
            }
            else
            {
                Object.Destroy(obj, delay);
            }
        }
    }
}
