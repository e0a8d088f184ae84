/*
 * A property row for the level editor, made of a label Text and an InputField. SetView fills the
 * row with a name, a value and a content type, and numberValue reads the entry back as an int.
 * Awake fills any reference left empty in the inspector from the children, and it has to run
 * before SetView or numberValue use them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LevelEditor {
    public class PropertyInputView : MonoBehaviour {
        [Tooltip("default the InputField component of the first child that has one")]
        [Header("View")]
        public InputField input;
        [Tooltip("default the Text component of the first child that has one")]
        public Text text;

        /// <summary>
        /// An empty or unparsable entry gives 0.
        /// </summary>
        public int numberValue {
            get {
                int num = 0;
                int.TryParse(input.text, out num);
                return num;
            }
        }

        private void Awake() {
            if (input == null) {
                // Children are checked in order. GetComponent gives null for a child without the
                // component, so the loop stops at the first match or leaves input null.
                for (int i = 0, count = transform.childCount; i < count; i++) {
                    input = transform.GetChild(i).GetComponent<InputField>();
                    if (input != null) {
                        break;
                    }
                }
            }

            if (text == null) {
                for (int i = 0, count = transform.childCount; i < count; i++) {
                    text = transform.GetChild(i).GetComponent<Text>();
                    if (text != null) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The value is set before the handler is swapped, as PropertyDropdownView does, so only
        /// the user's edits reach onEndEdit.
        /// </summary>
        public void SetView(string name, string value, bool isNumber, UnityAction<string> onEndEdit = null) {
            text.text = name;

            // IntegerNumber restricts typing to an optionally signed whole number, so numberValue
            // parses any finished numeric entry.
            input.contentType = isNumber ? InputField.ContentType.IntegerNumber : InputField.ContentType.Standard;
            input.text = value;

            // With no handler, the listeners already on onEndEdit stay. A handler given here
            // replaces them all through a fresh SubmitEvent instead of being added beside them.
            if (onEndEdit != null) {
                input.onEndEdit = new InputField.SubmitEvent();
                input.onEndEdit.AddListener(onEndEdit);
            }
        }

        public void SetInputValue(string value) {
            input.text = value;
        }
    }
}
