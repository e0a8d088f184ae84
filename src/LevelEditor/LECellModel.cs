using QuabeRex.Utils;

namespace LevelEditor {
    /// <summary>
    /// A cell's place on the board and its JSON in the level data; data is null for a hole.
    /// </summary>
    public class LECellModel {
        public int row;
        public int col;
        public MTJSONObject data;

        public LECellModel(int row, int col, MTJSONObject data) {
            this.row = row;
            this.col = col;
            this.data = data;
        }
    }
}
