// Stand-in for Unity's Dropdown: a list of options with a selected index shown in its caption; changing value invokes onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }

            public OptionData(string text) { this.text = text; }

            public OptionData(Sprite image) { this.image = image; }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        /// <summary>
        /// Assigning a new list does not refresh the caption here, unlike Unity's setter.
        /// </summary>
        public List<OptionData> options { get; set; } = new List<OptionData>();

        public Text captionText { get; set; }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return _value; }
            set
            {
                if (options.Count == 0)
                    return;
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (value == _value)
                    return;
                _value = value;
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string option in newOptions)
                options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // Only the caption text is set here; Unity also shows the option's image in
            // captionImage.
            OptionData shown = _value >= 0 && _value < options.Count ? options[_value] : new OptionData();
            if (captionText != null)
                captionText.text = shown.text ?? string.Empty;
        }
    }
}
