/*
 * Base class for level-editor cell properties, which live as child objects of an LECellView, plus
 * static helpers shared by the property kinds. Subclasses override the serialization, copy,
 * comparison and panel-view hooks. The base CopyFrom and Deserialize redraw only after Start has
 * run, because Start draws the first view itself. SetSprite renders through an Image when the
 * property is in UI and through a SpriteRenderer in the scene. Destroying the object removes the
 * property from its cell unless the application is quitting.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    public class LECellProperty : MonoBehaviour {
        public static Direction[] fourDirections = new Direction[] { Direction.Up, Direction.Down, Direction.Left, Direction.Right };

        public static string[] _elementColorSgtring = new string[] { "None", "Red", "Blue", "Green", "Yellow", "Purple", "Brown", "Pink" };
        public static string[] _antiqueOccurrenceSgtring = new string[] { "Possible", "Inevitable", "Impossible" };
        public static string[] _toyOccurrenceSgtring = new string[] { "Possible", "Inevitable" };
        public static string[] _alternaterStatusString = new string[] { "Closed", "Open" };

        private static string[] _fourDirectionNames;

        protected bool _isStarted = false;

        /// <summary>
        /// Returns the position of dir within fourDirections, or defaultIndex when dir is none of
        /// the four.
        /// </summary>
        public static int GetFourDirectionIndex(Direction dir, int defaultIndex = 0) {
            for (int i = 0, count = fourDirections.Length; i < count; i++) {
                if (fourDirections[i] == dir) {
                    return i;
                }
            }
            return defaultIndex;
        }

        public static string[] GetFourDirectionNames() {
            // The names are built on the first call and the same array is returned afterwards, so
            // changes to it by a caller persist.
            if (_fourDirectionNames == null) {
                _fourDirectionNames = new string[fourDirections.Length];
                for (int i = 0, count = fourDirections.Length; i < count; i++) {
                    _fourDirectionNames[i] = fourDirections[i].ToString();
                }
            }
            return _fourDirectionNames;
        }

        /// <summary>
        /// Camera properties are checked first and never conflict, so a shaft paired with a camera
        /// is not exclusive. Otherwise, a shaft or disable on either side makes the pair exclusive.
        /// </summary>
        public static bool isExclusive(LECellProperty a, LECellProperty b) {
            if (a is LECamera) {
                return false;
            }

            if (b is LECamera) {
                return false;
            }

            if (a is LEShaft || b is LEShaft) {
                return true;
            }

            if (a is LEDisable || b is LEDisable) {
                return true;
            }

            return false;
        }

        public static bool isTrigger(ElementType type) {
            switch (type) {
                case ElementType.JamJar:
                case ElementType.PopcornBucket:
                case ElementType.BubbleNozzle:
                    return true;
            }
            return false;
        }

        public static void AddIDFlag(int id, Transform parent, Vector3 pos, string name = "IDFlag") {
            TextMesh flagText = null;

            // An existing child with this name is reused, with only its text, position, scale and
            // rotation updated, so repeated calls do not stack flags.
            Transform IDFlagTrans = parent.Find(name);
            if (IDFlagTrans == null) {
                SpriteRenderer IDFlag = new GameObject(name).AddComponent<SpriteRenderer>();
                IDFlag.sprite = LEAssets.current.GetSprite("LEIDFlag");
                IDFlagTrans = IDFlag.transform;
                IDFlagTrans.SetParent(parent, false);

                flagText = new GameObject("TextID").AddComponent<TextMesh>();
                flagText.characterSize = 0.2f;
                flagText.anchor = TextAnchor.MiddleCenter;
                flagText.richText = false;
                flagText.color = Color.black;
                // The text sits just in front of the flag sprite on z. Because SetParent is called
                // with worldPositionStays false, this local offset is kept after parenting.
                flagText.transform.localPosition = new Vector3(0, 0, -0.00001f);
                flagText.transform.SetParent(IDFlag.transform, false);
            } else {
                flagText = IDFlagTrans.GetComponentInChildren<TextMesh>();
            }

            flagText.text = id.ToString();

            IDFlagTrans.localPosition = pos;

            // Each axis gets +1 or -1 to match the sign of the parent's local scale, so a mirrored
            // parent is flipped back and the number reads unmirrored.
            Vector3 scale = parent.localScale;
            scale.x = scale.x < 0 ? -1 : 1;
            scale.y = scale.y < 0 ? -1 : 1;
            scale.z = scale.z < 0 ? -1 : 1;
            IDFlagTrans.localScale = scale;

            // The flag counter-rotates the parent's z rotation to stay upright. When exactly one
            // of x and y is mirrored, the turning direction reverses, so the angle is negated. A
            // parent at 90 degrees gives -90, or 90 if its x scale is negative.
            float angle = -parent.localEulerAngles.z;
            if (scale.x * scale.y < 0) {
                angle = -angle;
            }
            IDFlagTrans.localEulerAngles = new Vector3(0, 0, angle);
        }

        public static void RemoveIDFlag(Transform parent, string name = "IDFlag") {
            Transform idFlag = parent.Find(name);
            if (idFlag != null) {
                Destroy(idFlag.gameObject);
            }
        }

        /// <summary>
        /// The owning cell is the parent's LECellView; a view that is already being destroyed
        /// counts as no cell.
        /// </summary>
        public LECellView cellView {
            get {
                Transform trans = transform.parent;
                if (trans != null) {
                    LECellView view = trans.GetComponent<LECellView>();
                    if (view != null && !view.isBeingDestroyed) {
                        return view;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A property with no cell is treated as UI.
        /// </summary>
        public bool isUI {
            get {
                LECellView view = cellView;
                if (view != null) {
                    return view.isUI;
                }
                return true;
            }
        }

        protected virtual void Awake() {
        }

        protected virtual void OnDestroy() {
            // Cell cleanup is skipped while the application is quitting.
            if (!LevelEditorController.isAppQuitting) {
                RemoveSelfFromCell();
            }
        }

        protected virtual void Start() {
            // _isStarted is set only after the first view update. CopyFrom and Deserialize check
            // it so they redraw only once Start has drawn; before that, Start draws the updated
            // values.
            UpdateView();
            _isStarted = true;
        }

        public Sprite GetSprite() {
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null) {
                return spriteRenderer.sprite;
            } else {
                Image image = gameObject.GetComponent<Image>();
                if (image != null) {
                    return image.sprite;
                }
            }
            return null;
        }

        public void SetSprite(Sprite sprite) {
            // A null sprite, such as an asset name with no match, shows the error image instead.
            if (sprite == null) {
                sprite = LEAssets.current.GetSprite("Image_Error");
            }

            Image image = gameObject.GetComponent<Image>();
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            // UI mode swaps any SpriteRenderer for an Image stretched to fill its parent rect.
            // Scene mode removes the Image together with its CanvasRenderer and uses a
            // SpriteRenderer.
            if (isUI) {
                if (spriteRenderer != null) {
                    Destroy(spriteRenderer);
                }

                if (image == null) {
                    image = gameObject.AddComponent<Image>();
                }
                image.sprite = sprite;

                RectTransform rect = gameObject.transform as RectTransform;
                rect.offsetMin = new Vector2(0, 0);
                rect.offsetMax = new Vector2(0, 0);
                rect.anchorMin = new Vector2(0, 0);
                rect.anchorMax = new Vector2(1, 1);
                rect.pivot = new Vector2(0.5f, 0.5f);
            } else {
                if (image != null) {
                    Destroy(image);
                    Destroy(gameObject.GetComponent<CanvasRenderer>());
                }

                if (spriteRenderer == null) {
                    spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
                }
                spriteRenderer.sprite = sprite;
            }
        }

        public void SetSpriteColor(Color color) {
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null) {
                spriteRenderer.color = color;
            } else {
                Image image = gameObject.GetComponent<Image>();
                if (image != null) {
                    image.color = color;
                }
            }
        }

        public void RemoveSelfFromCell() {
            LECellView view = cellView;
            // Removal happens only when the cell's HasProperty reports this instance, and the
            // removal itself is keyed by the property's runtime type.
            if (view != null && view.HasProperty(this)) {
                view.RemoveProperty(GetType());
            }
        }

        /// <summary>
        /// Adding to a cell runs ValidateDependencies, which is empty here and left for subclasses
        /// to fill.
        /// </summary>
        public virtual void OnAddToCell() {
            ValidateDependencies();
        }

        public virtual void OnRemoveFromCell() {

        }

        public virtual void OnCellDirectionChanged(Direction direction) {

        }

        public virtual bool UpdateDirection(Direction direction, bool isOut, bool reset) {
            return false;
        }

        public virtual string PropertyName() {
            return "Cell Property";
        }

        /// <summary>
        /// Subclasses call this first to get the optional title row, which shows the property name
        /// and current sprite, and then append their own views.
        /// </summary>
        public virtual List<RectTransform> GetPropertyInfoView(bool includeTitle) {
            List<RectTransform> viewList = new List<RectTransform>();

            if (includeTitle) {
                viewList.Add(PropertyViewManager.Current.CreatePropertyTitleView(PropertyName(), GetSprite()).transform as RectTransform);
            }

            return viewList;
        }

        public virtual bool CopyFrom(LECellProperty other) {
            ValidateDependencies();

            if (_isStarted) {
                UpdateView();
            }

            return true;
        }

        public virtual bool CanDeserialize(MTJSONObject cellData) {
            return true;
        }

        public virtual bool Deserialize(MTJSONObject cellData) {
            if (_isStarted) {
                UpdateView();
            }
            return true;
        }

        public virtual bool Serialize(MTJSONObject cellData) {
            return true;
        }

        public virtual void RemoveSelfFromCellData(MTJSONObject cellData) {

        }

        /// <summary>
        /// Base equality is by reference; LEAddition, for one, compares its stored values instead.
        /// </summary>
        public virtual bool Equals(LECellProperty other) {
            return other == this;
        }

        public virtual bool CheckDependencies() {
            return true;
        }

        public virtual void ValidateDependencies() {

        }

        public virtual void DelayUpdateView(float seconds) {
            // Invoke looks up UpdateView by name on this object, so a subclass override runs after
            // the delay.
            Invoke("UpdateView", seconds);
        }

        protected virtual void UpdateView() {
        }
    }
}
