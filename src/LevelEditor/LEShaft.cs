using QuabeRex.Utils;

namespace LevelEditor {
    /// <summary>
    /// Marks the cell as a shaft ("shaft" in the cell data): pieces pass through it and it holds
    /// nothing else.
    /// </summary>
    public class LEShaft : LECellProperty {
        public override string PropertyName() {
            return "Shaft";
        }

        public override bool Equals(LECellProperty other) {
            return other is LEShaft;
        }

        public override bool CanDeserialize(MTJSONObject cellData) {
            return cellData.GetBool("shaft");
        }

        public override bool Serialize(MTJSONObject cellData) {
            cellData.Set("shaft", true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData) {
            cellData.Remove("shaft");
        }

        protected override void UpdateView() {
            SetSprite(LEAssets.current.GetSprite("LEShaft"));
            base.UpdateView();
        }
    }
}
