/*
 * Modal input dialog for the level editor. Callers pass a title, a field label, a default value
 * and a callback; the panel slides in from the left and later reports the entered value. The live
 * instance registers itself in Awake and is reached through current. Show resets the panel through
 * Hide before filling it. Both OK and Close hide the panel before invoking the callback, which
 * CallCallback clears first so it runs at most once per Show.
 */
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{

    public class LECommonInputPanel : MonoBehaviour
    {
        /// <summary>
        /// Singleton self instance.
        /// </summary>
        private static LECommonInputPanel _current;

        public static LECommonInputPanel current {
            get {
                return _current;
            }
        }

        /// <summary>
        /// Serialized fields.
        /// </summary>
        public GameObject contentPanel;
        public Text textTitle;
        public Text textName;
        public InputField inputValue;

        public string value {
            get {
                return inputValue.text;
            }
        }

        public int intValue {
            get {
                int num = 0;
                // A failed parse leaves num at 0, so empty or non-numeric text yields 0.
                int.TryParse(inputValue.text, out num);
                return num;
            }
        }

        /// <summary>
        /// Private fields.
        /// </summary>
        private System.Action<object> _callback;
        private bool _isIntValue = true;

        #region UNITY_LIFECYCLE

        void Awake()
        {
            _current = this;

            // Starts hidden; Hide returns early if the object is already inactive.
            Hide();
        }

        void OnDestroy()
        {
            _current = null;
            _callback = null;
        }

        #endregion

        /// <summary>
        /// Public methods.
        /// </summary>
        #region PUBLIC_METHODS

        public void Show(string title, string name, System.Action<object> callback, string defaultValue = "", bool isIntValue = true)
        {
            // Hiding first stops any slide still running from an earlier Show. An earlier callback
            // is overwritten below without being invoked.
            Hide();

            gameObject.SetActive(true);
            // The last sibling is drawn above its siblings, so the dialog appears on top.
            transform.SetAsLastSibling();

            textTitle.text = title;
            textName.text = name;
            _callback = callback;
            inputValue.text = defaultValue;
            _isIntValue = isIntValue;

            // IntegerNumber restricts typing to whole numbers, matching the parse in intValue.
            if (_isIntValue)
            {
                inputValue.contentType = InputField.ContentType.IntegerNumber;
            }
            else
            {
                inputValue.contentType = InputField.ContentType.Standard;
            }

            RectTransform rect = contentPanel.transform as RectTransform;
            Vector2 contentSize = rect.sizeDelta;
            Vector3 localPosition = rect.localPosition;
            // The start x depends on screen and panel width: a 1080-wide screen and a 600-wide
            // panel give -840, and MTMoveTo then slides the panel to x = 0 over 0.2 seconds.
            localPosition.x = -(Screen.width + contentSize.x) * 0.5f;
            localPosition.y = 0f;
            rect.localPosition = localPosition;

            Vector3 toPosition = localPosition;
            toPosition.x = 0f;
            contentPanel.RunAction(new QuabeRex.Actions.MTMoveTo(0.2f, toPosition, false));
        }

        public void Hide()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            contentPanel.StopAllActions();

            gameObject.SetActive(false);
            // Moving to the first sibling puts the hidden dialog behind the others until the next
            // Show.
            transform.SetAsFirstSibling();
        }

        #endregion

        /// <summary>
        /// UI callback methods.
        /// </summary>
        #region UI_CALLBACKS

        public void OnButtonCloseClick()
        {
            Hide();
            CallCallback(null);
        }

        public void OnButtonOKClick()
        {
            if (string.IsNullOrEmpty(inputValue.text)) {
                // Do nothing if error occurs.
                return;
            }

            Hide();
            // In integer mode the callback receives a boxed int, otherwise the raw string; Close
            // passes null instead.
            CallCallback(_isIntValue ? (object)intValue : value);
        }

        #endregion

        /// <summary>
        /// Private helper methods.
        /// </summary>
        #region PRIVATE_METHODS

        private void CallCallback(object value)
        {
            // Invoke callback only once.
            if (_callback != null)
            {
                // The field is cleared before the call, so a callback that opens Show again keeps
                // its new callback.
                System.Action<object> callback = _callback;
                _callback = null;
                callback(value);
            }
        }

        #endregion
    }
}
