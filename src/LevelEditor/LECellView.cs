using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// One cell of the edited board, holding at most one property of each kind as child objects.
    /// Adding a property first removes any of the same kind and any it excludes.
    /// </summary>
    public class LECellView : MonoBehaviour {
        /// <summary>
        /// The kinds a cell can hold, in drawing order from back to front.
        /// </summary>
        public static Type[] propertyTypes = new Type[] { typeof(LEDisable), typeof(LEShaft), typeof(LEAddition), typeof(LEElement), typeof(LECollection), typeof(LETeleporter), typeof(LECamera) };

        public bool isUI = false;

        private LECellModel _model;
        private Direction _direction = Direction.Down;
        private Dictionary<Type, LECellProperty> _properties = new Dictionary<Type, LECellProperty>();

        public LECellModel model {
            get {
                return _model;
            }
        }

        public bool isBeingDestroyed { get; private set; }

        /// <summary>
        /// The fall direction of the cell ("direction" in the cell data, down by default).
        /// </summary>
        public Direction direction {
            get {
                return _direction;
            }
            set {
                _direction = value;
                foreach (LECellProperty property in GetProperties()) {
                    property.OnCellDirectionChanged(value);
                }
            }
        }

        public static LECellProperty CreateProperty(Type type) {
            return (LECellProperty)new GameObject(type.Name).AddComponent(type);
        }

        void OnDestroy() {
            isBeingDestroyed = true;
        }

        /// <summary>
        /// Builds the cell from its data: a hole gets LEDisable, and every other kind is added when
        /// it can read the data.
        /// </summary>
        public void Init(LECellModel model) {
            _model = model;
            if (model.data == null || !model.data.isDict) {
                model.data = null;
                AddProperty(CreateProperty(typeof(LEDisable)));
                return;
            }

            _direction = (Direction)model.data.GetInt("direction", (int)Direction.Down);
            for (int i = 0; i < propertyTypes.Length; i++) {
                LECellProperty property = CreateProperty(propertyTypes[i]);
                if (property.CanDeserialize(model.data) && property.Deserialize(model.data)) {
                    AddProperty(property);
                } else {
                    DestroyImmediate(property.gameObject);
                }
            }
        }

        public List<LECellProperty> GetProperties() {
            return new List<LECellProperty>(_properties.Values);
        }

        public T GetProperty<T>() where T : LECellProperty {
            LECellProperty property;
            _properties.TryGetValue(typeof(T), out property);
            return property as T;
        }

        public bool HasProperty(LECellProperty property) {
            LECellProperty current;
            return _properties.TryGetValue(property.GetType(), out current) && current == property;
        }

        public void AddProperty(LECellProperty property) {
            Type type = property.GetType();
            foreach (LECellProperty other in GetProperties()) {
                if (other.GetType() == type || LECellProperty.isExclusive(other, property)) {
                    RemoveProperty(other.GetType());
                }
            }

            property.transform.SetParent(transform, false);
            Vector3 position = property.transform.localPosition;
            position.z = -0.01f * Array.IndexOf(propertyTypes, type);
            property.transform.localPosition = position;

            _properties[type] = property;
            property.OnAddToCell();
        }

        /// <summary>
        /// The property leaves the cell's own copy of its data at once, so the level's data keeps it
        /// until the cell is serialized; its object goes at the end of the frame.
        /// </summary>
        public void RemoveProperty(Type type) {
            LECellProperty property;
            if (!_properties.TryGetValue(type, out property)) {
                return;
            }

            _properties.Remove(type);
            property.OnRemoveFromCell();
            if (_model != null && _model.data != null) {
                _model.data = MTJSON.Deserialize(_model.data.ToString(), false);
                property.RemoveSelfFromCellData(_model.data);
            }
            Destroy(property.gameObject);
        }

        /// <summary>
        /// The cell's JSON for the level data, or null for a hole. Keys the properties don't own
        /// are kept as they were read.
        /// </summary>
        public MTJSONObject Serialize() {
            if (GetProperty<LEDisable>() != null) {
                return null;
            }

            if (_model.data == null) {
                _model.data = MTJSONObject.CreateDict();
            }
            if (_direction != Direction.Down) {
                _model.data.Set("direction", (int)_direction);
            } else {
                _model.data.Remove("direction");
            }
            foreach (LECellProperty property in _properties.Values) {
                property.Serialize(_model.data);
            }
            return _model.data;
        }

        public void DestroySelf() {
            isBeingDestroyed = true;
            Destroy(gameObject);
        }
    }
}
