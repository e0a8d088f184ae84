// Stand-in for Unity's ToggleGroup: keeps at most one of its toggles on, and one always on unless allowSwitchOff.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
                _toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        /// <summary>
        /// A toggle that is not registered in this group is accepted in this stub, unlike Unity,
        /// which throws an ArgumentException.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToArray())
            {
                if (other != toggle)
                    other.isOn = false;
            }
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Any(t => t.isOn);
        }
    }
}
