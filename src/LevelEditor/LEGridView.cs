/*
 * Builds the board view from a grid's JSON and writes it back. Load clears any previous board,
 * then creates one LECellView per entry of each row of "cells", places it by its row and column,
 * lets it read its own data and routes its clicks to the controller. Save rebuilds "cells" from
 * each cell's Serialize, so rows keep their lengths and holes come back as null. Collection flags
 * live apart from the cells, keyed by their start cell, and Clear discards both.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// The edited board: one LECellView per cell of a grid's "cells", row 0 at the bottom and one
    /// unit per cell, and the flags that mark the areas the collections cover.
    /// </summary>
    public class LEGridView : MonoBehaviour {
        /// <summary>
        /// Indexed [row][col]; each inner list has its row's length in the data, so rows can differ
        /// in length.
        /// </summary>
        private List<List<LECellView>> _cells = new List<List<LECellView>>();
        /// <summary>
        /// Keyed by FlagKey of the collection's start cell, so each start cell has at most one
        /// flag.
        /// </summary>
        private Dictionary<int, GameObject> _collectionFlags = new Dictionary<int, GameObject>();

        public LECellView GetCell(int row, int col) {
            // The column is checked against that row's own length, since rows can differ.
            if (row < 0 || row >= _cells.Count || col < 0 || col >= _cells[row].Count) {
                return null;
            }
            return _cells[row][col];
        }

        public void Load(MTJSONObject gridData) {
            // Without this the new rows would be appended after the old ones.
            Clear();

            List<MTJSONObject> rows = gridData["cells"].list;
            for (int row = 0; row < rows.Count; row++) {
                List<MTJSONObject> rowData = rows[row].list;
                List<LECellView> rowCells = new List<LECellView>(rowData.Count);
                for (int col = 0; col < rowData.Count; col++) {
                    LECellView cell = new GameObject("Cell_" + row + "_" + col).AddComponent<LECellView>();
                    cell.transform.SetParent(transform, false);
                    // One unit per cell: row 2, column 3 sits at local (3, 2, 0).
                    cell.transform.localPosition = new Vector3(col, row, 0);
                    // The raw entry is passed on; Init turns a null or non-dict entry into a hole.
                    cell.Init(new LECellModel(row, col, rowData[col]));
                    // Needs LevelEditorController.current, which its Awake sets.
                    EventTriggerListener.Get(cell.gameObject).onClick += LevelEditorController.current.OnCellClick;
                    rowCells.Add(cell);
                }
                _cells.Add(rowCells);
            }
        }

        /// <summary>
        /// Writes the cells back into the grid's "cells"; the grid's other keys stay as they are.
        /// </summary>
        public void Save(MTJSONObject gridData) {
            // A fresh list replaces "cells" as a whole rather than editing its entries.
            MTJSONObject rows = MTJSONObject.CreateList();
            for (int row = 0; row < _cells.Count; row++) {
                MTJSONObject rowData = MTJSONObject.CreateList();
                for (int col = 0; col < _cells[row].Count; col++) {
                    // A hole serializes as null, so its entry stays null in the level data.
                    rowData.Add(_cells[row][col].Serialize());
                }
                rows.Add(rowData);
            }
            gridData.Set("cells", rows);
        }

        public void Clear() {
            foreach (List<LECellView> rowCells in _cells) {
                foreach (LECellView cell in rowCells) {
                    cell.DestroySelf();
                }
            }
            _cells.Clear();

            foreach (GameObject flag in _collectionFlags.Values) {
                Destroy(flag);
            }
            _collectionFlags.Clear();
        }

        /// <summary>
        /// One flag per start cell, stretched over the rows and columns the collection covers and
        /// labelled with its occurrence.
        /// </summary>
        public void AddCollectionStartFlag(int row, int col, int rowSpan, int colSpan, int occurrence) {
            GameObject flag;
            int key = FlagKey(row, col);
            // An existing flag for this start cell is reused and only moved and rescaled.
            if (!_collectionFlags.TryGetValue(key, out flag)) {
                SpriteRenderer flagRenderer = new GameObject("CollectionFlag_" + row + "_" + col).AddComponent<SpriteRenderer>();
                flagRenderer.sprite = LEAssets.current.GetSprite("LECollectionFlag");
                flag = flagRenderer.gameObject;
                flag.transform.SetParent(transform, false);
                _collectionFlags[key] = flag;
            }

            // Centres the flag on the span: start column 2 with colSpan 3 gives x = 2 + 1 = 3, the
            // middle column; z -0.1 is below every property's z, which runs from 0 to -0.06.
            flag.transform.localPosition = new Vector3(col + (colSpan - 1) * 0.5f, row + (rowSpan - 1) * 0.5f, -0.1f);
            // A 1 by 1 collection keeps scale 1 and sits exactly on its start cell.
            flag.transform.localScale = new Vector3(colSpan, rowSpan, 1);
            LECellProperty.AddIDFlag(occurrence, flag.transform, new Vector3(0, 0, -0.00001f), "IDFlag");
        }

        public void DeleteCollectionStartFlag(int row, int col) {
            GameObject flag;
            int key = FlagKey(row, col);
            if (_collectionFlags.TryGetValue(key, out flag)) {
                _collectionFlags.Remove(key);
                Destroy(flag);
            }
        }

        private static int FlagKey(int row, int col) {
            // Row 2, column 5 gives 2005.
            return row * 1000 + col;
        }
    }
}
