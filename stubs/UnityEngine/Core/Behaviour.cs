// Stand-in for Unity's Behaviour: a component that can be enabled and disabled; scripts get OnEnable/OnDisable on each change.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null && _gameObject != null && script.Awoken && _gameObject.activeInHierarchy)
                {
                    if (value)
                        script.SendEnable();
                    else
                        script.SendDisable();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }
}
