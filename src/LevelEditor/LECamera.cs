/*
 * A cell property that reads and writes the cell's "cameraTarget" number and lets the editor
 * change that ID through an input field.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// The camera point the cell is tied to ("cameraTarget" in the cell data), shown as an ID
    /// flag on the board.
    /// </summary>
    public class LECamera : LECellProperty {
        [SerializeField]
        private int _id = 1;

        public override string PropertyName() {
            return "Camera";
        }

        /// <summary>
        /// Two camera properties are equal when their IDs match; a property of any other type is
        /// never equal.
        /// </summary>
        public override bool Equals(LECellProperty other) {
            LECamera camera = other as LECamera;
            return camera != null && camera._id == _id;
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle) {
            // The base view is asked for the title row whatever includeTitle says.
            List<RectTransform> ret = base.GetPropertyInfoView(true);
            PropertyInputView idView = PropertyViewManager.Current.CreateInputView();
            idView.SetView("ID", _id.ToString(), true, delegate(string str) {
                // Read when the input changes; values below 1 become 1, so typing 0 or -3 stores
                // 1.
                _id = Mathf.Max(1, idView.numberValue);
            });
            ret.Add(idView.transform as RectTransform);
            return ret;
        }

        public override bool CopyFrom(LECellProperty other) {
            LECamera camera = other as LECamera;
            if (camera == null) {
                // A property of another type is refused and leaves this one untouched.
                return false;
            }
            _id = camera._id;
            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData) {
            return cellData["cameraTarget"] != null;
        }

        public override bool Deserialize(MTJSONObject cellData) {
            if (cellData["cameraTarget"] == null) {
                // Cell data without the key gives false and keeps the current ID.
                return false;
            }
            _id = cellData["cameraTarget"].i;
            return base.Deserialize(cellData);
        }

        public override bool Serialize(MTJSONObject cellData) {
            cellData.Set("cameraTarget", _id);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData) {
            cellData.Remove("cameraTarget");
        }

        protected override void UpdateView() {
            SetSprite(LEAssets.current.GetSprite("LECamera"));
            // The ID flag is drawn only on a board cell; the UI copy has any earlier flag removed.
            if (!isUI) {
                LECellProperty.AddIDFlag(_id, transform, new Vector3(0, 0, -0.00001f), "IDFlag");
            } else {
                LECellProperty.RemoveIDFlag(transform, "IDFlag");
            }
            base.UpdateView();
        }
    }
}
