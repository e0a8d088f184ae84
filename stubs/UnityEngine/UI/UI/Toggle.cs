// Stand-in for Unity's Toggle: an on/off Selectable that a click switches; changing isOn invokes onValueChanged and keeps its ToggleGroup consistent.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;
        private ToggleGroup _group;

        public Graphic graphic { get; set; }

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null)
                    _group.UnregisterToggle(this);
                _group = value;
                if (_group != null && IsActive())
                {
                    _group.RegisterToggle(this);
                    if (_isOn)
                        _group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                // Unity also requires the group itself to be active and enabled; this stub does
                // not check that.
                if (_group != null && IsActive() && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
                // When the group forces the toggle back on, nothing fires here; Unity still
                // invokes onValueChanged with true.
                if (_isOn == value)
                    onValueChanged.Invoke(_isOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !interactable)
                return;
            isOn = !isOn;
        }

        protected override void OnEnable()
        {
            if (_group != null)
                _group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (_group != null)
                _group.UnregisterToggle(this);
        }
    }
}
