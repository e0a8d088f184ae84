/*
 * Keeps the latest panel in a static so any editor code can show a message through it; Show fills
 * and raises the panel, and a button click hides it before handing its option to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{

    /// <summary>
    /// Dialog that shows a message and gives the chosen option to a callback at most once: 1 for
    /// OK, 0 for Cancel.
    /// </summary>
    public class LEAlertPanel : MonoBehaviour
    {
        public enum OptionType
        {
            OK,
            OK_CANCEL
        }

        private static LEAlertPanel _current;

        public static LEAlertPanel current {
            get {
                return _current;
            }
        }

        public Text textMessage;
        public GameObject buttonCancel;

        private System.Action<int> _callback;

        #region UNITY_LIFECYCLE

        void Awake()
        {
            _current = this;

            // Starts hidden; it only appears through Show.
            Hide();
        }

        void OnDestroy()
        {
            _current = null;
            _callback = null;
        }

        #endregion

        #region PUBLIC_METHODS

        public void Show(string message, OptionType optionType, System.Action<int> callback = null)
        {
            gameObject.SetActive(true);
            // The last sibling is drawn above the other children of the same parent, so the dialog
            // covers the editor UI.
            transform.SetAsLastSibling();

            textMessage.text = message;
            buttonCancel.SetActive(optionType == OptionType.OK_CANCEL);
            // A pending callback from an earlier Show is replaced without being called.
            _callback = callback;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region UI_CALLBACKS

        public void OnButtonOKClick()
        {
            Hide();
            CallCallback(1);
        }

        public void OnButtonCancelClick()
        {
            Hide();
            CallCallback(0);
        }

        #endregion

        private void CallCallback(int option)
        {
            if (_callback != null)
            {
                // Cleared before the call, so a second click runs nothing and a callback that
                // opens a new dialog keeps that dialog's callback.
                System.Action<int> callback = _callback;
                _callback = null;
                callback(option);
            }
        }
    }
}
