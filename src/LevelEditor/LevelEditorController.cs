using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor
{

    /// <summary>
    /// Root script of the LevelEditorScene: opens a level of the database on the board, saves the
    /// board back as the level JSON the game reads, and plays it through GameManager.TestLevelSeed.
    /// The server's copies are the levels of the game's config: Pull reads them, and Push keeps the
    /// pushed level as the database's server copy, since the editor has no other way to send it.
    /// </summary>
    public class LevelEditorController : MonoBehaviour
    {
        private static LevelEditorController _current;

        public static LevelEditorController current {
            get {
                return _current;
            }
        }

        /// <summary>
        /// The level GameManager.GotoLevelEditorScene asks to open; 0 shows the level that was open.
        /// </summary>
        public static int editLevel = 0;

        /// <summary>
        /// Set by GameManager.TestLevelSeed while an edited level is played: the level scene plays
        /// it instead of the game's config, and leaving it comes back to the editor.
        /// </summary>
        public static LevelConfig testLevelConf = null;
        public static int testLevelSeed = 0;

        public static bool isAppQuitting = false;

        public static LELevelDB db;

        /// <summary>
        /// The level open in the editor; it outlives the scene, so a test play returns to it with
        /// its unsaved changes.
        /// </summary>
        public static LELevelModel model;

        public static LELevelModel levelModel {
            get {
                return model;
            }
        }

        [SerializeField]
        private LEGridView _grid;
        private LECellProperty _brush;

        public LEGridView grid {
            get {
                return _grid;
            }
        }

        /// <summary>
        /// Edited since last pushed or pulled.
        /// </summary>
        public static bool IsLevelDataChanged(MTJSONObject levelMetaInfo)
        {
            return levelMetaInfo.GetString("md5") != levelMetaInfo.GetString("serverMd5");
        }

        /// <summary>
        /// Never pushed or pulled.
        /// </summary>
        public static bool IsNewLevelData(MTJSONObject levelMetaInfo)
        {
            return levelMetaInfo.GetLong("lastTime") == 0;
        }

        #region UNITY_LIFECYCLE

        void Awake()
        {
            _current = this;
            testLevelConf = null;

            db = new LELevelDB(Path.Combine(Application.persistentDataPath, "LevelEditor"));
            if (_grid == null)
            {
                _grid = new GameObject("Grid").AddComponent<LEGridView>();
                _grid.transform.SetParent(transform, false);
            }
        }

        void Start()
        {
            int level = editLevel;
            editLevel = 0;
            if (level > 0 && (db.HasLevelData(level) || ImportGameLevel(level)))
            {
                OpenLevel(level, -1);
            }
            else if (model != null)
            {
                ShowModel();
            }
            else
            {
                int[] levels = db.GetAllLevelIds();
                if (levels.Length > 0)
                {
                    OpenLevel(levels[0], -1);
                }
            }

            // The pull-all icon shows while the game's config holds another version of the levels.
            if (LELevelListPanel.current != null)
            {
                LELevelListPanel.current.pullAllAlertIcon.SetActive(db.version != GameConfig.Instance.confVersion);
            }
        }

        void OnDestroy()
        {
            // Cells are let go first, so that their properties leave the level data as it is.
            if (_grid != null)
            {
                _grid.Clear();
            }
            _current = null;
        }

        void OnApplicationQuit()
        {
            isAppQuitting = true;
        }

        #endregion

        #region PUBLIC_METHODS

        public bool OpenLevel(int level, int seed)
        {
            MTJSONObject levelData = db.ReadLevelData(level);
            if (LELevelModel.GetAllSeedIds(levelData).Length == 0)
            {
                MTDebug.LogErrorFormat("LevelEditorController::OpenLevel: Level<{0}> has no seeds.", level);
                return false;
            }

            model = new LELevelModel(level, levelData, seed, db.version);
            ShowModel();
            return true;
        }

        /// <summary>
        /// Asks for the id of the new level, one grid of empty cells.
        /// </summary>
        public void NewLevel(bool overwrite, Action<bool> callback)
        {
            AskLevelId("New Level", model != null ? model.id : 0, overwrite, (int level) =>
            {
                if (level > 0)
                {
                    WriteLevel(level, LELevelModel.CreateLevelData(level), true);
                }
                callback(level > 0);
            });
        }

        /// <summary>
        /// Asks for an id and copies the saved level there.
        /// </summary>
        public void SaveLevelAs(int level, bool overwrite, Action<bool> callback)
        {
            AskLevelId("Save Level " + level + " As", level, overwrite, (int newLevel) =>
            {
                MTJSONObject levelData = newLevel > 0 ? db.ReadLevelData(level) : null;
                if (levelData != null)
                {
                    levelData.Set("id", newLevel);
                    WriteLevel(newLevel, levelData, true);
                }
                callback(levelData != null);
            });
        }

        /// <summary>
        /// Saves the board being edited as the given level, which is the open one for a plain save.
        /// </summary>
        public void SaveLevelFor(int level)
        {
            MTJSONObject levelData = CollectLevelData();
            if (level != model.id)
            {
                levelData = MTJSON.Deserialize(levelData.ToString(), false);
                levelData.Set("id", level);
            }
            WriteLevel(level, levelData, true);
            StartCoroutine(SaveSnapshot(level));
        }

        /// <summary>
        /// After a confirmation, puts the server's copy back, or removes a level that never had one.
        /// </summary>
        public void ResetLevel(int level, Action<bool> callback)
        {
            LEAlertPanel.current.Show("Do you really want to reset level " + level + " to the server's copy?", LEAlertPanel.OptionType.OK_CANCEL, (int optionType) =>
            {
                if (optionType != 1)
                {
                    callback(false);
                    return;
                }

                MTJSONObject serverData = db.ReadServerLevelData(level);
                if (serverData != null)
                {
                    WriteLevel(level, serverData, false);
                }
                else
                {
                    db.DeleteLevel(level);
                }

                if (model != null && model.id == level)
                {
                    if (serverData == null || !OpenLevel(level, model.seedId))
                    {
                        model = null;
                        _grid.Clear();
                    }
                }
                callback(true);
            });
        }

        public IEnumerator PushLevel(int level, Action<bool, string> callback)
        {
            MTJSONObject levelData = db.ReadLevelData(level);
            if (levelData == null)
            {
                callback(false, "Level " + level + " has no data.");
                yield break;
            }

            db.WriteServerLevelData(level, levelData);
            callback(true, null);
        }

        /// <summary>
        /// Pushes the levels that are new or edited.
        /// </summary>
        public IEnumerator PushAllLevels(Action callback)
        {
            foreach (int level in db.GetAllLevelIds())
            {
                MTJSONObject levelMetaInfo = db.ReadLevelMetaData(level);
                if (IsNewLevelData(levelMetaInfo) || IsLevelDataChanged(levelMetaInfo))
                {
                    yield return PushLevel(level, (bool succ, string error) =>
                    {
                        if (!succ)
                        {
                            MTDebug.LogError("LevelEditorController::PushAllLevels: " + error);
                        }
                    });
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Replaces the database's levels with the levels of the game's config, one a frame, and
        /// reopens the open level from them.
        /// </summary>
        public IEnumerator PullAllLevels(Action callback)
        {
            foreach (MTJSONObject levelJson in GetGameLevels())
            {
                ImportGameLevel(levelJson);
                yield return null;
            }
            db.version = GameConfig.Instance.confVersion;

            if (model != null && !OpenLevel(model.id, model.seedId))
            {
                model = null;
                _grid.Clear();
            }
            if (LELevelListPanel.current != null)
            {
                LELevelListPanel.current.pullAllAlertIcon.SetActive(false);
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Recomputes the pattern from the saved level and stores it in the level's notes.
        /// </summary>
        public LELevelPattern UpdateLevelMetaPattern(int levelId, MTJSONObject levelMetaInfo)
        {
            LELevelPattern pattern = LELevelModel.GetLevelPattern(db.ReadLevelData(levelId));
            levelMetaInfo.Set("pattern", pattern.ToString());
            db.WriteLevelMetaData(levelId, levelMetaInfo);
            return pattern;
        }

        #endregion

        #region UI_CALLBACKS

        public void OnButtonSaveClick()
        {
            SaveLevelFor(model.id);
        }

        /// <summary>
        /// Plays the board as it is, saved or not. The level given holds only the edited seed, so
        /// the level scene finds it whether it reads the seed as an index or as an id.
        /// </summary>
        public void OnButtonTestClick()
        {
            MTJSONObject testData = MTJSON.Deserialize(CollectLevelData().ToString(), false);
            int seedId = model.seedId;
            testData["seeds"].list.RemoveAll((MTJSONObject seed) => seed.GetInt("id") != seedId);
            GameManager.Instance.TestLevelSeed(model.id, 0, testData);
        }

        public void OnButtonLevelsClick()
        {
            LELevelListPanel.current.Show(model != null ? model.id : 0, model != null ? model.seedId : -1);
        }

        public void OnButtonBackClick()
        {
            GameManager.Instance.GotoMapScene();
        }

        /// <summary>
        /// The palette's property that a click on a cell copies into it; null only selects cells.
        /// </summary>
        public void SetBrush(LECellProperty brush)
        {
            _brush = brush;
        }

        public void OnCellClick(GameObject target)
        {
            LECellView cellView = target.GetComponent<LECellView>();
            if (_brush != null)
            {
                LECellProperty property = LECellView.CreateProperty(_brush.GetType());
                property.CopyFrom(_brush);
                cellView.AddProperty(property);
            }

            if (PropertyViewManager.Current != null)
            {
                PropertyViewManager.Current.ShowProperties(cellView);
            }
        }

        #endregion

        #region PRIVATE_METHODS

        private void ShowModel()
        {
            if (PropertyViewManager.Current != null)
            {
                PropertyViewManager.Current.Clear();
            }
            _grid.Load(model.gridData);
        }

        private MTJSONObject CollectLevelData()
        {
            _grid.Save(model.gridData);
            return model.data;
        }

        /// <summary>
        /// Writes the level and its notes: the author of an edit, the pattern and the tags the data
        /// shows, after the level id and the author.
        /// </summary>
        private void WriteLevel(int level, MTJSONObject levelData, bool isEdit)
        {
            db.WriteLevelData(level, levelData);

            MTJSONObject levelMetaInfo = db.ReadLevelMetaData(level);
            if (isEdit)
            {
                levelMetaInfo.Set("currAuthor", Environment.UserName);
            }
            List<string> predefTags = LELevelModel.GetLevelTags(levelData);
            predefTags.InsertRange(0, new string[] { level.ToString(), levelMetaInfo["currAuthor"].s });
            levelMetaInfo.Set("predefTags", string.Join(",", predefTags.ToArray()));
            levelMetaInfo.Set("pattern", LELevelModel.GetLevelPattern(levelData).ToString());
            db.WriteLevelMetaData(level, levelMetaInfo);
        }

        /// <summary>
        /// Asks for a level id, offering the first free one after startLevel. An id that is taken
        /// is refused unless overwrite is set; 0 goes to the callback when nothing is chosen.
        /// </summary>
        private void AskLevelId(string title, int startLevel, bool overwrite, Action<int> callback)
        {
            int freeLevel = startLevel + 1;
            while (db.HasLevelData(freeLevel))
            {
                freeLevel++;
            }

            LECommonInputPanel.current.Show(title, "Level ID", (object value) =>
            {
                int level = value != null ? (int)value : 0;
                if (level > 0 && !overwrite && db.HasLevelData(level))
                {
                    LEAlertPanel.current.Show("Level " + level + " already exists.", LEAlertPanel.OptionType.OK);
                    level = 0;
                }
                callback(level);
            }, freeLevel.ToString(), true);
        }

        /// <summary>
        /// The level entries of the game's "levels" config.
        /// </summary>
        private static List<MTJSONObject> GetGameLevels()
        {
            MTJSONObject levels = GameConfig.Instance.GetConfig("levels", false);
            return levels != null && levels["levels"] != null ? levels["levels"].list : new List<MTJSONObject>();
        }

        private bool ImportGameLevel(int level)
        {
            foreach (MTJSONObject levelJson in GetGameLevels())
            {
                if (levelJson["id"].i == level)
                {
                    return ImportGameLevel(levelJson);
                }
            }
            return false;
        }

        /// <summary>
        /// Stores a level of the game's config, with its seeds from "seeds_&lt;id&gt;" unless the
        /// entry has its own, as both the level and its server copy.
        /// </summary>
        private bool ImportGameLevel(MTJSONObject levelJson)
        {
            int level = levelJson["id"].i;
            MTJSONObject seeds = levelJson["seeds"];
            if (seeds == null)
            {
                MTJSONObject seedsJson = GameConfig.Instance.GetConfig("seeds_" + level, false);
                seeds = seedsJson != null ? seedsJson["seeds"] : null;
            }
            if (seeds == null)
            {
                MTDebug.LogErrorFormat("LevelEditorController::ImportGameLevel: <seeds_{0}> is missing.", level);
                return false;
            }

            MTJSONObject levelData = MTJSONObject.CreateDict();
            foreach (KeyValuePair<string, MTJSONObject> pair in levelJson.dict)
            {
                levelData.Set(pair.Key, pair.Value);
            }
            levelData.Set("seeds", seeds);
            WriteLevel(level, levelData, false);
            db.WriteServerLevelData(level, levelData);
            return true;
        }

        private IEnumerator SaveSnapshot(int level)
        {
            yield return new WaitForEndOfFrame();

            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            db.WriteLevelSnapshot(level, texture.EncodeToPNG());
        }

        #endregion
    }
}
