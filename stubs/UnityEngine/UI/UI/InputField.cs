// Stand-in for Unity's InputField: an editable text; setting text updates its label and placeholder and invokes onValueChanged, ending the edit invokes onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            IntegerNumber,
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public ContentType contentType { get; set; }

        public Graphic placeholder { get; set; }

        public Text textComponent { get; set; }

        public bool isFocused { get; private set; }

        public string text
        {
            get { return _text; }
            set
            {
                // Unlike Unity, characters that the contentType rejects are not filtered out.
                value = value ?? string.Empty;
                if (_text == value)
                    return;
                _text = value;
                if (textComponent != null)
                    textComponent.text = _text;
                if (placeholder != null)
                    placeholder.enabled = _text.Length == 0;
                onValueChanged.Invoke(_text);
            }
        }

        public void ActivateInputField()
        {
            // Focus is set at once here; Unity waits a frame and needs a textComponent with a
            // font.
            if (IsActive() && interactable)
                isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused)
                return;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }
    }
}
