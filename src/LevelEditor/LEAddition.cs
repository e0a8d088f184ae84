/*
 * Level-editor cell property that holds an addition type and a hit-point count. It reads and
 * writes both values under the cell JSON's "addition" key, offers an HP dropdown in the property
 * panel, and picks its sprite from the two values. Each override ends by calling the
 * LECellProperty version, so the shared view refresh and dependency handling still run.
 */
using QuabeRex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor {
    public class LEAddition : LECellProperty {
        [SerializeField]
        private AdditionType _type;
        [SerializeField]
        private int _hp = 1;

        public override string PropertyName() {
            return "Addition";
        }

        public override bool Equals(LECellProperty other) {
            if (other is LEAddition) {
                LEAddition otherAddition = other as LEAddition;
                return otherAddition._type == _type && otherAddition._hp == _hp;
            }
            return false;
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle) {
            PropertyDropdownView infoView = null;

            // The HP dropdown appears only for types whose GameConfig maximum is above 1. Dropdown
            // index 0 means 1 HP, so with a maximum of 3 the options read 1, 2, 3 and an _hp of 2
            // selects index 1.
            int maxHP = GameConfig.GetMaxHP(_type);
            if (maxHP > 1) {
                infoView = PropertyViewManager.Current.CreateDropdownView();

                var onValueChanged = new Dropdown.DropdownEvent();
                onValueChanged.AddListener((int index) => {
                    _hp = 1 + index;
                });

                infoView.SetView("HP", 1, maxHP, _hp - 1, onValueChanged);
            }

            // The caller's includeTitle is overridden: a title row is added only when there is an
            // HP dropdown for it to label.
            includeTitle = (infoView != null);
            List<RectTransform> viewList = base.GetPropertyInfoView(includeTitle);

            if (infoView != null) {
                viewList.Add(infoView.transform as RectTransform);
            }

            return viewList;
        }

        public override bool CopyFrom(LECellProperty other) {
            LEAddition otherAddition = other as LEAddition;
            // A property of another class is rejected and this one's values stay unchanged.
            if (otherAddition == null) return false;

            _type = otherAddition._type;
            _hp = otherAddition._hp;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData) {
            return cellData["addition"] != null;
        }

        public override bool Deserialize(MTJSONObject cellData) {
            MTJSONObject additionData = cellData["addition"];
            if (additionData != null) {
                _type = (AdditionType)additionData["type"].i;
                // A missing hp entry reads as 1. Serialize writes hp only when it is above 1, so a
                // one-HP addition round-trips without the key.
                _hp = additionData.GetInt("hp", 1);
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData) {
            MTJSONObject additionData = cellData["addition"];
            // A missing or non-dictionary addition entry is replaced by a new dictionary before
            // any fields are written.
            if (additionData == null || !additionData.isDict) {
                additionData = MTJSONObject.CreateDict();
                cellData.Add("addition", additionData);
            }

            additionData.Set("type", (int)_type);

            if (_hp > 1) {
                additionData.Set("hp", _hp);
            } else {
                additionData.Remove("hp");
            }

            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData) {
            cellData.Remove("addition");
        }

        protected override void UpdateView() {
            // The sprite name joins the type's enum name and the HP, so each HP level needs its
            // own asset. SetSprite shows an error image when no sprite matches.
            SetSprite(LEAssets.current.GetSprite(_type.ToString() + "_" + _hp));

            base.UpdateView();
        }
    }
}
