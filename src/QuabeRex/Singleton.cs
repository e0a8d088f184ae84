using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// A component with one instance. The first component of the type to be made becomes the
    /// instance (registered as it is constructed, so its own Awake and whatever it adds there can
    /// already use Instance). Reading Instance when there is none finds one in the loaded scenes
    /// or makes one on a new GameObject that is kept across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        protected Singleton()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    go.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}
