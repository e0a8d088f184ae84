/*
 * Panel row that pairs a label with a Dropdown. Every SetView overload converts its options to
 * Dropdown.OptionData and ends in the first overload. That overload sets the label, replaces the
 * options, selects an index and can swap in a new change event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    public class PropertyDropdownView : MonoBehaviour {
        [Tooltip("defalut the Dropdown component of the child named 'Dropdown'")]
        [Header("View")]
        public Dropdown dropdown;
        [Tooltip("defalut the Text component of the child named 'Text'")]
        public Text text;

        private void Awake() {
            // Unassigned fields are filled from the first direct child that carries the component;
            // grandchildren are not searched.
            if (dropdown == null) {
                for (int i = 0, count = transform.childCount; i < count; i++) {
                    GameObject child = transform.GetChild(i).gameObject;
                    dropdown = child.GetComponent<Dropdown>();
                    if (dropdown != null) {
                        break;
                    }
                }
            }

            if (text == null) {
                for (int i = 0, count = transform.childCount; i < count; i++) {
                    GameObject child = transform.GetChild(i).gameObject;
                    text = child.GetComponent<Text>();
                    if (text != null) {
                        break;
                    }
                }
            }
        }

        public void SetView(string name, List<Dropdown.OptionData> options, int index, Dropdown.DropdownEvent onValueChanged = null) {
            text.text = name;

            dropdown.ClearOptions();
            dropdown.AddOptions(options);
            // The index is applied before the event is swapped, so a listener passed in is not
            // notified of this initial selection.
            dropdown.value = index;

            if (onValueChanged != null) {
                // The passed event replaces the dropdown's existing one along with its listeners;
                // passing null keeps the current event.
                dropdown.onValueChanged = onValueChanged;
            }
        }

        public void SetView(string name, List<string> textOptions, int index, Dropdown.DropdownEvent onValueChanged = null) {
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>(textOptions.Count);
            for (int i = 0, count = textOptions.Count; i < count; i++) {
                options.Add(new Dropdown.OptionData(textOptions[i]));
            }
            SetView(name, options, index, onValueChanged);
        }

        public void SetView(string name, string[] textOptions, int index, Dropdown.DropdownEvent onValueChanged = null) {
            SetView(name, new List<string>(textOptions), index, onValueChanged);
        }

        public void SetView(string name, List<Sprite> imageOptions, int index, Dropdown.DropdownEvent onValueChanged = null) {
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>(imageOptions.Count);
            for (int i = 0, count = imageOptions.Count; i < count; i++) {
                options.Add(new Dropdown.OptionData(imageOptions[i]));
            }
            SetView(name, options, index, onValueChanged);
        }

        public void SetView(string name, int minValue, int maxValue, int index, Dropdown.DropdownEvent onValueChanged = null) {
            // Options run from minValue to maxValue inclusive, and index selects by position, not
            // by value. For example, 1 to 3 gives options 1, 2, 3, and index 0 selects 1. A
            // maximum below the minimum gives no options.
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>(Mathf.Max(0, maxValue - minValue + 1));
            for (int i = minValue; i <= maxValue; i++) {
                options.Add(new Dropdown.OptionData(i.ToString()));
            }
            SetView(name, options, index, onValueChanged);
        }
    }
}
