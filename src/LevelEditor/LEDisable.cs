using QuabeRex.Utils;

namespace LevelEditor {
    /// <summary>
    /// Marks the cell as a hole: the grid writes it as null in the level data, so it has no keys
    /// of its own.
    /// </summary>
    public class LEDisable : LECellProperty {
        public override string PropertyName() {
            return "Disable";
        }

        public override bool Equals(LECellProperty other) {
            return other is LEDisable;
        }

        public override bool CanDeserialize(MTJSONObject cellData) {
            return cellData == null;
        }

        protected override void UpdateView() {
            SetSprite(LEAssets.current.GetSprite("LEDisable"));
            base.UpdateView();
        }
    }
}
