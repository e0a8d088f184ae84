/*
 * Holds the open level and reads facts out of level JSON. The constructor settles which seed is
 * edited; seedData and gridData search for it on every access, so they follow data and seedId as
 * they stand at that moment. The static helpers take any level JSON: GetLevelPattern and
 * GetLevelTags walk every dict cell of every grid of every seed through GetAllCells, and
 * CreateLevelData builds a fresh level of the same shape. The controller stores the pattern name
 * and the tags in a level's notes when it writes the level.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// The level open in the editor: its id, the seed being edited, the version of the level set
    /// it was read from, and its data, the level JSON the game reads (LevelConfig with "seeds").
    /// The editor works on the first grid of the seed.
    /// </summary>
    public class LELevelModel {
        /// <summary>
        /// New levels get a 9 by 9 grid.
        /// </summary>
        public const int kNewGridRows = 9;
        public const int kNewGridCols = 9;

        /// <summary>
        /// Read by (int)pattern, so the entries follow the order of LELevelPattern's values as the
        /// trailing comments name them.
        /// </summary>
        private static Color[] _patternColors = new Color[] {
            Color.white,                    // None
            new Color(1f, 0.8f, 0.8f),      // Paint
            new Color(0.8f, 0.9f, 1f),      // Book
            new Color(0.7f, 0.8f, 1f),      // Book_Antique
            new Color(0.6f, 0.7f, 1f),      // Book_Mice
            new Color(0.5f, 0.6f, 1f),      // Book_ToyUnicorn
            new Color(0.9f, 0.8f, 0.6f),    // Teddy
            new Color(1f, 1f, 0.6f)         // Lights
        };

        /// <summary>
        /// Element types outside this table add no tag of their own.
        /// </summary>
        private static Dictionary<ElementType, string> _elementTags = new Dictionary<ElementType, string>() {
            { ElementType.Waffle, "waffle" },
            { ElementType.CupCake, "cupcake" },
            { ElementType.CottonCandy, "cotton candy" },
            { ElementType.PopcornBucket, "popcorn bucket" }
        };

        private static Dictionary<ObstacleType, string> _obstacleTags = new Dictionary<ObstacleType, string>() {
            { ObstacleType.Pretzel, "pretzel" },
            { ObstacleType.Chain, "chain" }
        };

        /// <summary>
        /// The key's presence alone adds the tag, whatever its value.
        /// </summary>
        private static Dictionary<string, string> _cellKeyTags = new Dictionary<string, string>() {
            { "conveyor", "conveyor" },
            { "teleId", "teleporter" },
            { "dyeRug", "dye rug" }
        };

        public int id;
        public int seedId;
        /// <summary>
        /// The level set version the database reported when the level was opened.
        /// </summary>
        public int version;
        /// <summary>
        /// The grid view saves into this same object, so it carries the board's edits once
        /// collected.
        /// </summary>
        public MTJSONObject data;

        /// <summary>
        /// A seed id the level doesn't have, such as -1, opens its first seed.
        /// </summary>
        public LELevelModel(int id, MTJSONObject data, int seedId, int version) {
            this.id = id;
            this.data = data;
            this.version = version;
            // Empty when data is null or has no "seeds"; seedIds[0] then throws, which is why
            // OpenLevel checks GetAllSeedIds first.
            int[] seedIds = GetAllSeedIds(data);
            // With seeds 1 and 3, seedId -1 becomes 1 and seedId 3 stays 3.
            this.seedId = System.Array.IndexOf(seedIds, seedId) != -1 ? seedId : seedIds[0];
        }

        public MTJSONObject seedData {
            get {
                // Matched by "id", not by position; null if no seed has this id.
                List<MTJSONObject> seeds = data["seeds"].list;
                for (int i = 0; i < seeds.Count; i++) {
                    if (seeds[i].GetInt("id") == seedId) {
                        return seeds[i];
                    }
                }
                return null;
            }
        }

        public MTJSONObject gridData {
            get {
                // Only the first grid is shown and saved; any further grids stay as they are in
                // data.
                return seedData["grids"][0];
            }
        }

        public static int[] GetAllSeedIds(MTJSONObject levelData) {
            // Null data or no "seeds" gives an empty array rather than an exception.
            if (levelData == null || levelData["seeds"] == null) {
                return new int[0];
            }
            List<MTJSONObject> seeds = levelData["seeds"].list;
            int[] ids = new int[seeds.Count];
            for (int i = 0; i < seeds.Count; i++) {
                // Keeps the file's seed order, so ids[0] is the first seed listed.
                ids[i] = seeds[i].GetInt("id");
            }
            return ids;
        }

        public static Color GetLevelPatternColor(LELevelPattern pattern) {
            return _patternColors[(int)pattern];
        }

        /// <summary>
        /// A level with books is a Book level, told apart by the kind of collection it also hides;
        /// a level with lamps or their power supplies is a Lights level. Paint and Teddy are not
        /// told from the data.
        /// </summary>
        public static LELevelPattern GetLevelPattern(MTJSONObject levelData) {
            bool hasBook = false;
            bool hasLights = false;
            CollectionType collection = CollectionType.None;
            // All seeds and grids count together.
            foreach (MTJSONObject cell in GetAllCells(levelData)) {
                MTJSONObject element = cell["element"];
                if (element != null) {
                    ElementType type = (ElementType)element.GetInt("type");
                    hasBook |= type == ElementType.Book;
                    hasLights |= type == ElementType.Lampe || type == ElementType.PowerSupply;
                }
                // Only the first collection met decides: with an Antique cell before a Mice cell
                // the result is Antique.
                if (cell["collection"] != null && collection == CollectionType.None) {
                    collection = (CollectionType)cell["collection"].GetInt("type");
                }
            }

            // Books win over lights, so a level with both is a Book pattern.
            if (hasBook) {
                switch (collection) {
                    case CollectionType.Antique:
                        return LELevelPattern.Book_Antique;
                    case CollectionType.Mice:
                        return LELevelPattern.Book_Mice;
                    case CollectionType.ToyUnicorn:
                        return LELevelPattern.Book_ToyUnicorn;
                }
                // Any other collection type, None included, gives plain Book.
                return LELevelPattern.Book;
            }
            return hasLights ? LELevelPattern.Lights : LELevelPattern.None;
        }

        /// <summary>
        /// The tags of the tag filter that the level data shows: its pattern, "Ncolor" for N
        /// colours weighted by the level generator, "wall" for borders, and the pieces, obstacles
        /// and cell kinds it uses.
        /// </summary>
        public static List<string> GetLevelTags(MTJSONObject levelData) {
            List<string> tags = new List<string>();
            LELevelPattern pattern = GetLevelPattern(levelData);
            if (pattern != LELevelPattern.None) {
                // Only the part before '_' is kept: Book_Mice and Book both give "book", Lights
                // gives "lights"; None adds no tag.
                AddTag(tags, pattern.ToString().Split('_')[0].ToLower());
            }

            foreach (MTJSONObject seed in levelData["seeds"].list) {
                MTJSONObject generator = seed["levelGenerator"];
                if (generator != null && generator["colorWeights"] != null) {
                    int colors = 0;
                    foreach (MTJSONObject weight in generator["colorWeights"].list) {
                        // Counts weights above zero: [3, 0, 5, 1] gives "3color". Each seed is
                        // counted on its own, so seeds with 3 and 4 colours add both "3color" and
                        // "4color".
                        colors += weight.i > 0 ? 1 : 0;
                    }
                    AddTag(tags, colors + "color");
                }
                foreach (MTJSONObject grid in seed["grids"].list) {
                    // Any grid with "borders" adds "wall", once for the whole level.
                    if (grid["borders"] != null) {
                        AddTag(tags, "wall");
                    }
                }
            }

            string tag;
            foreach (MTJSONObject cell in GetAllCells(levelData)) {
                MTJSONObject element = cell["element"];
                if (element != null) {
                    if (_elementTags.TryGetValue((ElementType)element.GetInt("type"), out tag)) {
                        AddTag(tags, tag);
                    }
                    // Checked apart from the type, so an element of any type with this colour adds
                    // the tag.
                    if ((ElementColor)element.GetInt("color") == ElementColor.MagicMirror) {
                        AddTag(tags, "magic mirror");
                    }
                }
                // Obstacle types outside the table add nothing.
                if (cell["obstacle"] != null && _obstacleTags.TryGetValue((ObstacleType)cell["obstacle"].GetInt("type"), out tag)) {
                    AddTag(tags, tag);
                }
                foreach (KeyValuePair<string, string> keyTag in _cellKeyTags) {
                    if (cell[keyTag.Key] != null) {
                        AddTag(tags, keyTag.Value);
                    }
                }
            }
            return tags;
        }

        /// <summary>
        /// A level with one seed of one grid of empty cells.
        /// </summary>
        public static MTJSONObject CreateLevelData(int id) {
            // Each cell is an empty dict, not null, so no cell starts as a hole and each reads
            // with direction down.
            MTJSONObject cells = MTJSONObject.CreateList();
            for (int row = 0; row < kNewGridRows; row++) {
                MTJSONObject rowData = MTJSONObject.CreateList();
                for (int col = 0; col < kNewGridCols; col++) {
                    rowData.Add(MTJSONObject.CreateDict());
                }
                cells.Add(rowData);
            }

            MTJSONObject grid = MTJSONObject.CreateDict();
            grid.Set("id", 0);
            grid.Set("cells", cells);
            MTJSONObject seed = MTJSONObject.CreateDict();
            // The only seed, so the editor opens seed 1.
            seed.Set("id", 1);
            seed.Set("grids", new List<MTJSONObject>() { grid });

            MTJSONObject level = MTJSONObject.CreateDict();
            level.Set("id", id);
            // Defaults: 20 moves, no targets, star scores 1000, 2000 and 3000.
            level.Set("moves", 20);
            level.Set("targets", MTJSONObject.CreateList());
            level.Set("starScores", new int[] { 1000, 2000, 3000 });
            level.Set("seeds", new List<MTJSONObject>() { seed });
            return level;
        }

        private static void AddTag(List<string> tags, string tag) {
            // Drops repeats and keeps first-found order: pattern, colours, wall, then the cell
            // tags.
            if (!tags.Contains(tag)) {
                tags.Add(tag);
            }
        }

        private static List<MTJSONObject> GetAllCells(MTJSONObject levelData) {
            List<MTJSONObject> cells = new List<MTJSONObject>();
            foreach (MTJSONObject seed in levelData["seeds"].list) {
                foreach (MTJSONObject grid in seed["grids"].list) {
                    foreach (MTJSONObject row in grid["cells"].list) {
                        foreach (MTJSONObject cell in row.list) {
                            // Holes are skipped, so the helpers can read keys of each cell without
                            // null checks.
                            if (cell != null && cell.isDict) {
                                cells.Add(cell);
                            }
                        }
                    }
                }
            }
            return cells;
        }
    }
}
