using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    /// <summary>
    /// The property panel: makes title, dropdown and input rows from its templates under content,
    /// and lists the properties of the selected cell.
    /// </summary>
    public class PropertyViewManager : MonoBehaviour {
        private static PropertyViewManager _current;

        public static PropertyViewManager Current {
            get {
                return _current;
            }
        }

        [Header("Templates")]
        public GameObject titleViewTemplate;
        public PropertyDropdownView dropdownViewTemplate;
        public PropertyInputView inputViewTemplate;
        [Header("View")]
        public RectTransform content;

        private LECellView _cellView;

        void Awake() {
            _current = this;
        }

        void OnDestroy() {
            _current = null;
        }

        /// <summary>
        /// The title row shows the property's name in its Text child and its sprite in its child
        /// named "Icon".
        /// </summary>
        public GameObject CreatePropertyTitleView(string name, Sprite sprite) {
            GameObject view = Instantiate(titleViewTemplate, content, false);
            view.SetActive(true);
            view.GetComponentInChildren<Text>().text = name;
            Transform icon = view.transform.Find("Icon");
            if (icon != null) {
                icon.GetComponent<Image>().sprite = sprite;
            }
            return view;
        }

        public PropertyDropdownView CreateDropdownView() {
            PropertyDropdownView view = Instantiate(dropdownViewTemplate, content, false);
            view.gameObject.SetActive(true);
            return view;
        }

        public PropertyInputView CreateInputView() {
            PropertyInputView view = Instantiate(inputViewTemplate, content, false);
            view.gameObject.SetActive(true);
            return view;
        }

        public void ShowProperties(LECellView cellView) {
            Clear();
            _cellView = cellView;
            foreach (LECellProperty property in cellView.GetProperties()) {
                property.GetPropertyInfoView(true);
            }
        }

        /// <summary>
        /// The rows only change the properties' fields, so the properties last shown redraw
        /// themselves when the panel is cleared.
        /// </summary>
        public void Clear() {
            if (_cellView != null) {
                foreach (LECellProperty property in _cellView.GetProperties()) {
                    property.DelayUpdateView(0);
                }
                _cellView = null;
            }
            for (int i = content.childCount - 1; i >= 0; i--) {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }
}
