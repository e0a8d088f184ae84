/*
 * Level browser for the level editor. It reads level ids and metadata from
 * LevelEditorController.db and filters them by a tag that is typed or picked from a dropdown. The
 * matching levels are listed as pooled child items under levelItems, and the chosen level gets a
 * selection marker, info text, snapshot and editable user tags. _allLevels holds every stored id,
 * _currLevels the filtered subset in display order, and _currLevel/_currLevelIndex the selection,
 * with level 0 and index -1 meaning nothing is selected. Actions such as new, reset, push, save as
 * and pull/push all call the controller and, on success, refresh through UpdateLevels or
 * UpdateLevelItem followed by ShowLevel. The panel slides in and out horizontally, with a blocking
 * panel covering it while it comes in.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{

    public class LELevelListPanel : MonoBehaviour
    {
        /// <summary>
        /// Singleton self instance.
        /// </summary>
        private static LELevelListPanel _current;

        public static LELevelListPanel current {
            get {
                return _current;
            }
        }

        /// <summary>
        /// Serialized fields.
        /// </summary>
        public GameObject blockingPanel;
        public Dropdown dropdownTag;
        public InputField inputTag;
        public ScrollRect levelScroller;
        public RectTransform levelItems;
        public Text textLevelInfo;
        public Image imageSnapshot;
        public ScrollRect tagScroller;
        public RectTransform tagItems;
        public GameObject pullAllAlertIcon;

        /// <summary>
        /// Reports whether the pull-all alert icon is active; Awake turns the icon off.
        /// </summary>
        public bool hasUpdate {
            get {
                return pullAllAlertIcon.activeSelf;
            }
        }

        /// <summary>
        /// Private fields.
        /// </summary>
        private List<string> _currLevelTags = new List<string>();
        /// <summary>
        /// Every level id in the database, in the order GetAllLevelIds returns them.
        /// </summary>
        private List<int> _allLevels = new List<int>();
        /// <summary>
        /// Ids passing the current tag filter; child i of levelItems displays _currLevels[i].
        /// </summary>
        private List<int> _currLevels = new List<int>();
        /// <summary>
        /// Position of _currLevel in _currLevels, or -1 when nothing is selected.
        /// </summary>
        private int _currLevelIndex = -1;
        private string _currFilterTag = string.Empty;
        /// <summary>
        /// Row whose Selector child is lit, kept so the next selection can turn it off.
        /// </summary>
        private RectTransform _currLevelItem = null;
        private int _currLevel = 0;
        /// <summary>
        /// Pointer position when the snapshot was pressed, compared on release to detect a swipe.
        /// </summary>
        private Vector2 _pointerDownPos;

        /// <summary>
        /// Unity lifecycle methods.
        /// </summary>
        #region UNITY_LIFECYCLE

        void Awake()
        {
            _current = this;

            // The dropdown is filled before any handler reads its caption.
            InitDropdownTag();

            // Init components status.
            pullAllAlertIcon.SetActive(false);

            // Press and release on the snapshot form a swipe gesture that steps between levels.
            EventTriggerListener.Get(imageSnapshot.gameObject).onDown += OnSnapshotPointerDown;
            EventTriggerListener.Get(imageSnapshot.gameObject).onUp += OnSnapshotPointerUp;
        }

        void Start()
        {
            // Hide in Start moves the panel off to the right and raises the blocking panel until
            // Show.
            Hide();
        }

        void OnDestroy()
        {
            _current = null;
        }

        #endregion

        /// <summary>
        /// Public methods.
        /// </summary>
        #region PUBLIC_METHODS

        public void Reset()
        {
            // Clears both id lists, the tag input and dropdown, and the list rows, then drops the
            // selection.
            _allLevels.Clear();
            _currLevels.Clear();

            inputTag.text = string.Empty;
            dropdownTag.value = 0;

            ClearLevelItems();
            ResetCurrLevel();
        }

        /// <summary>
        /// Reloads ids and selects the level, where 0 keeps the current or editor-open level. It
        /// then brings the panel to the front, slides it to x = 0, and lowers the blocking panel
        /// half a second later.
        /// </summary>
        public void Show(int level = 0, int seed = -1)
        {
            UpdateLevels();

            ShowLevel(level);

            transform.SetAsLastSibling();

            TransformUtil.SetPositionX(transform, 0f, true);

            StartCoroutine(HideBlockingPanel());
        }

        public void Hide()
        {
            // The blocking panel stays up while hidden and through the next Show until
            // HideBlockingPanel runs.
            blockingPanel.SetActive(true);

            RectTransform rect = transform as RectTransform;
            // Shifting by the panel's own width places it beside its shown position, out to the
            // right.
            TransformUtil.SetPositionX(rect, rect.rect.width, true);
        }

        #endregion

        /// <summary>
        /// UI callback methods.
        /// </summary>
        #region UI_CALLBACKS

        // Handle snapshot pointer up/down to handle gestures.
        public void OnSnapshotPointerDown(GameObject target)
        {
            _pointerDownPos = Input.mousePosition;
        }

        public void OnSnapshotPointerUp(GameObject target)
        {
            Vector2 pointerUpPos = Input.mousePosition;
            // The swipe test below joins its two checks with or, so any move over 5 pixels counts
            // even when 0.1 inch is more; at 160 dpi, for example, a 10 pixel move passes.
            float delta = Vector2.Distance(pointerUpPos, _pointerDownPos);

            // NOTE: Use 0.1 inches as touch threshold.
            if ((Screen.dpi != 0f && (delta / Screen.dpi) > 0.1f) || delta > 5f)
            {
                // Do a direction calculation, snapped to the dominant axis.
                Vector2 dir = pointerUpPos - _pointerDownPos;
                if (Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
                {
                    dir.x = 0f;
                }
                else
                {
                    dir.y = 0f;
                }
                dir.Normalize();

                // After snapping, dir is a unit axis vector. Left or up shows the next level and
                // right or down the previous; a press at (100,100) and release at (40,110) gives
                // (-60,10), snapped to left, so NextLevel runs.
                if (dir == Vector2.left || dir == Vector2.up)
                {
                    NextLevel();
                }
                else
                {
                    PrevLevel();
                }
            }
        }

        // Display level list according to filter.
        public void OnButtonLevelGoClick()
        {
            string filterInput = inputTag.text;

            // If input is an integer then directly try find Id-Seed item.
            int level = 0;
            // A number found among the filtered ids selects that level directly. A number not in
            // the list falls through and is used as a tag filter.
            if (int.TryParse(filterInput, out level))
            {
                int index = _currLevels.IndexOf(level);
                if (index != -1)
                {
                    _currLevelIndex = index;
                    ShowLevel(level);
                    return;
                }
            }

            // Filter input tag once changed.
            if (filterInput == null)
            {
                return;
            }

            // Refiltering only when the text differs avoids rebuilding the list on repeated
            // presses.
            if (_currFilterTag != filterInput)
            {
                _currFilterTag = filterInput;
                FilterCurrLevels();
                ShowLevel();
            }
        }

        public void OnButtonLevelAllClick()
        {
            inputTag.text = string.Empty;
            dropdownTag.value = 0;

            OnButtonLevelGoClick();
        }

        public void OnDropdownTagValueChanged(int value)
        {
            // Index 0 is ALL, which clears the filter; any other option copies its caption into
            // the tag input.
            inputTag.text = dropdownTag.value > 0 ? dropdownTag.captionText.text : string.Empty;

            OnButtonLevelGoClick();
        }

        public void OnButtonCloseClick()
        {
            Hide();
        }

        public void OnButtonLevelNewClick()
        {
            LevelEditorController.current.NewLevel(false, (bool succ) =>
            {
                if (succ)
                {
                    UpdateLevels();
                    // ShowLevel(0, false) keeps or picks a selection without scrolling the list.
                    ShowLevel(0, false);
                }
            });
        }

        public void OnButtonPullAllClick()
        {
            LEAlertPanel.current.Show("Do you really want to pull all levels from the server?", LEAlertPanel.OptionType.OK_CANCEL, (int optionType) =>
            {
                // Only option value 1 starts the pull; the list is reloaded in the coroutine's
                // completion callback.
                if (optionType == 1)
                {
                    StartCoroutine(LevelEditorController.current.PullAllLevels(() =>
                    {
                        UpdateLevels();
                        ShowLevel();
                    }));
                }
            });
        }

        public void OnButtonPushAllClick()
        {
            LEAlertPanel.current.Show("Do you really want to push all levels to the server?", LEAlertPanel.OptionType.OK_CANCEL, (int optionType) =>
            {
                if (optionType == 1)
                {
                    StartCoroutine(LevelEditorController.current.PushAllLevels(() =>
                    {
                        UpdateLevels();
                        ShowLevel();
                    }));
                }
            });
        }

        public void OnButtonHelpClick()
        {
        }

        public void OnInputNewTagEndEdit(InputField target)
        {
            string newTag = target.text;
            if (string.IsNullOrEmpty(newTag))
            {
                return;
            }

            // Support input text separated with comma.
            string[] newTags = newTag.Split(',');
            // Each comma-separated part is added once, and parts already in the tag list are
            // skipped.
            for (int i = 0, imax = newTags.Length; i < imax; i++)
            {
                if (!_currLevelTags.Contains(newTags[i]))
                {
                    _currLevelTags.Add(newTags[i]);
                }
            }

            // Save custom tags to database.
            MTJSONObject levelMetaInfo = LevelEditorController.db.ReadLevelMetaData(_currLevel);
            // User tags are stored in the level metadata as one comma-joined string under
            // currUserTags, the same field that FilterCurrLevels and ShowLevel read.
            levelMetaInfo.Set("currUserTags", string.Join(",", _currLevelTags.ToArray()));
            LevelEditorController.db.WriteLevelMetaData(_currLevel, levelMetaInfo);

            // Update level item and tag list.
            UpdateLevelItem(_currLevelIndex);
            UpdateTagItems();

            target.text = string.Empty;
        }

        public void OnButtonResetClick()
        {
            // Level 0 means no selection, so the reset, push, edit and save handlers do nothing
            // then.
            if (_currLevel <= 0)
            {
                return;
            }

            LevelEditorController.current.ResetLevel(_currLevel, (bool succ) =>
            {
                if (succ)
                {
                    // A reset level may still have data, in which case only its row is refreshed;
                    // otherwise its id is removed from both lists.
                    if (LevelEditorController.db.HasLevelData(_currLevel))
                    {
                        UpdateLevelItem(_currLevelIndex);
                        ShowLevel(0, false);
                    }
                    else
                    {
                        _allLevels.Remove(_currLevel);
                        _currLevels.RemoveAt(_currLevelIndex);
                        if (_currLevels.Count > 0)
                        {
                            UpdateLevelList();
                            // Removing the last row leaves the index past the end, so it is
                            // clamped: with 3 rows and index 2 removed, the index becomes 1.
                            if (_currLevelIndex >= _currLevels.Count)
                            {
                                _currLevelIndex = _currLevels.Count - 1;
                            }
                            ShowLevel(_currLevels[_currLevelIndex]);
                        }
                        else
                        {
                            // With no levels left, the rows are hidden and the selection cleared.
                            ClearLevelItems();
                            ResetCurrLevel();
                        }
                    }
                }
            });
        }

        public void OnButtonPushClick()
        {
            if (_currLevel <= 0)
            {
                return;
            }

            StartCoroutine(LevelEditorController.current.PushLevel(_currLevel, (bool succ, string error) =>
            {
                if (succ)
                {
                    UpdateLevelItem(_currLevelIndex);
                    ShowLevel(0, false);
                }
            }));
        }

        public void OnButtonEditClick()
        {
            if (_currLevel <= 0)
            {
                return;
            }

            // The panel hides only if the controller reports that the level opened.
            bool succ = LevelEditorController.current.OpenLevel(_currLevel, -1);
            if (succ)
            {
                Hide();
            }
        }

        public void OnButtonSaveAsClick()
        {
            if (_currLevel <= 0)
            {
                return;
            }

            LevelEditorController.current.SaveLevelAs(_currLevel, false, (bool succ) =>
            {
                if (succ)
                {
                    UpdateLevels();
                    ShowLevel(0, false);
                }
            });
        }

        public void OnButtonSaveForClick()
        {
            if (_currLevel <= 0)
            {
                return;
            }

            LevelEditorController.current.SaveLevelFor(_currLevel);
        }

        public void OnLevelItemClick(RectTransform target)
        {
            // The sibling index equals the list index because row i always displays
            // _currLevels[i].
            _currLevelIndex = target.GetSiblingIndex();
            ShowLevel(_currLevels[_currLevelIndex], false);
        }

        public void OnButtonDelTagClick(RectTransform target)
        {
            // Child 1 of a tag item holds its text, as UpdateTagItems sets it.
            string strTag = target.GetChild(1).GetComponent<Text>().text;
            _currLevelTags.Remove(strTag);

            // Save custom tags to database.
            MTJSONObject levelMetaInfo = LevelEditorController.db.ReadLevelMetaData(_currLevel);
            levelMetaInfo.Set("currUserTags", string.Join(",", _currLevelTags.ToArray()));
            LevelEditorController.db.WriteLevelMetaData(_currLevel, levelMetaInfo);

            UpdateLevelItem(_currLevelIndex);
            UpdateTagItems();
        }

        #endregion

        /// <summary>
        /// Private helper methods.
        /// </summary>
        #region PRIVATE_METHODS

        private void PrevLevel()
        {
            if (_currLevels.Count == 0)
            {
                return;
            }

            // Stops at the first level rather than wrapping around.
            if (_currLevelIndex > 0)
            {
                _currLevelIndex--;
                ShowLevel(_currLevels[_currLevelIndex]);
            }
        }

        private void NextLevel()
        {
            if (_currLevels.Count == 0)
            {
                return;
            }

            // Stops at the last level rather than wrapping around.
            if (_currLevelIndex < _currLevels.Count - 1)
            {
                _currLevelIndex++;
                ShowLevel(_currLevels[_currLevelIndex]);
            }
        }

        private void UpdateLevels()
        {
            // An empty database resets the panel instead of filtering.
            int[] levels = LevelEditorController.db.GetAllLevelIds();
            _allLevels.Clear();
            _allLevels.AddRange(levels);
            if (_allLevels.Count == 0)
            {
                Reset();
                return;
            }

            FilterCurrLevels();
        }

        // Initialize all level items.
        private void UpdateLevelList()
        {
            GameObject levelItem = null;

            // Update active level items.
            for (int i = 0, imax = _currLevels.Count; i < imax; i++)
            {
                // Existing children are reused; a new row is cloned from the previous one only
                // when the list outgrows the pool.
                if (levelItems.childCount > i)
                {
                    levelItem = levelItems.GetChild(i).gameObject;
                }
                else
                {
                    levelItem = GameObject.Instantiate(levelItem);
                    levelItem.transform.SetParent(levelItems, false);
                }

                levelItem.SetActive(true);
                UpdateLevelItem(i);
            }

            // Children beyond the filtered count are hidden and renamed, so active rows always
            // form a prefix of levelItems.
            for (int i = _currLevels.Count, imax = levelItems.childCount; i < imax; i++)
            {
                levelItem = levelItems.GetChild(i).gameObject;

                levelItem.name = "LevelItem";
                levelItem.SetActive(false);
            }

            // Calculate full height of items scrollable area.
            UpdateLevelListContentSize();
        }

        private void UpdateLevelListContentSize()
        {
            float spacing = levelItems.GetComponent<VerticalLayoutGroup>().spacing;
            Vector2 itemsSize = levelItems.sizeDelta;
            // Each row counts as 70 units plus spacing, minus one trailing spacing; 3 rows with
            // spacing 5 give 75 * 3 - 5 = 220.
            itemsSize.y = (70f + spacing) * _currLevels.Count - spacing;
            levelItems.sizeDelta = itemsSize;
        }

        private void ClearLevelItems()
        {
            GameObject levelItem = null;

            for (int i = 0, imax = levelItems.childCount; i < imax; i++)
            {
                levelItem = levelItems.GetChild(i).gameObject;
                if (levelItem.activeSelf)
                {
                    levelItem.name = "LevelItem";
                    levelItem.SetActive(false);
                }
                else
                {
                    // Active rows are contiguous from the start, so the first inactive child ends
                    // the loop.
                    break;
                }
            }

            Vector2 itemsSize = levelItems.sizeDelta;
            itemsSize.y = 0f;
            levelItems.sizeDelta = itemsSize;
        }

        private void UpdateLevelItem(int index)
        {
            RectTransform levelItem = levelItems.GetChild(index) as RectTransform;
            Image itemImage = levelItem.GetComponent<Image>();
            Text itemLevelId = levelItem.GetChild(0).GetComponent<Text>();
            Text itemAuthor = levelItem.GetChild(1).GetComponent<Text>();
            Text itemDate = levelItem.GetChild(2).GetComponent<Text>();
            Text itemTags = levelItem.GetChild(3).GetComponent<Text>();
            // The selector is turned off here, and ShowLevel re-lights it for the selected row.
            levelItem.Find("Selector").gameObject.SetActive(false);

            int levelId = _currLevels[index];
            MTJSONObject levelMetaInfo = LevelEditorController.db.ReadLevelMetaData(levelId);
            bool isEdited = LevelEditorController.IsLevelDataChanged(levelMetaInfo);
            bool isNew = LevelEditorController.IsNewLevelData(levelMetaInfo);

            string currAuthor = levelMetaInfo["currAuthor"].s;
            string[] predefTags = levelMetaInfo["predefTags"].s.Split(',');

            levelItem.name = "Level_" + levelId;
            // A Book pattern is passed to the controller, and the pattern it returns decides the
            // row colour.
            LELevelPattern pattern = DataUtil.ParseEnum<LELevelPattern>(levelMetaInfo.GetString("pattern", string.Empty));
            if (pattern == LELevelPattern.Book)
            {
                pattern = LevelEditorController.current.UpdateLevelMetaPattern(levelId, levelMetaInfo);
            }
            itemImage.color = LELevelModel.GetLevelPatternColor(pattern);

            itemLevelId.text = levelId.ToString();
            // Id colour is green for a new level, red for an edited one and black otherwise.
            itemLevelId.color = !isNew ? (isEdited ? Color.red : Color.black) : new Color(0f, 0.5882353f, 0f);
            itemAuthor.text = currAuthor;
            // lastTime is read as seconds since the Unix epoch and shown as a date; new levels
            // show no date.
            itemDate.text = !isNew ? new System.DateTime(1970, 1, 1).AddSeconds(levelMetaInfo["lastTime"].i).ToString("yyyy-MM-dd") : string.Empty;
            // The first two predefined tags are skipped: "a,b,c,d" displays as "[c] [d]".
            itemTags.text = "[" + string.Join("] [", predefTags, 2, predefTags.Length - 2) + "]";
        }

        private void ShowLevel(int level = 0, bool centerLevelItem = true)
        {
            if (_currLevels.Count == 0)
            {
                _currLevel = 0;
                _currLevelIndex = -1;
                return;
            }

            // A positive level selects that level. Zero keeps _currLevel, falling back to the
            // editor's open level when _currLevel is unset.
            if (level > 0)
            {
                // Query selected level from item click.
                _currLevel = level;
            }

            if (_currLevel <= 0)
            {
                // Refresh keeping current level.
                _currLevel = LevelEditorController.levelModel.id;
            }

            // Make sure _currLevelIndex is in range and _currLevels[_currLevelIndex] must be _currLevel.
            if (_currLevelIndex < 0 || _currLevelIndex >= _currLevels.Count || _currLevels[_currLevelIndex] != _currLevel)
            {
                // IndexOf yields -1 when the level is not in the filtered list.
                _currLevelIndex = _currLevels.IndexOf(_currLevel);
            }

            // Initialize current level index when nonexistent.
            if (_currLevelIndex == -1)
            {
                _currLevelIndex = 0;
                _currLevel = _currLevels[_currLevelIndex];
            }

            // Moves the Selector highlight from the previous row to the new one.
            if (_currLevelItem != null)
            {
                _currLevelItem.Find("Selector").gameObject.SetActive(false);
            }
            _currLevelItem = levelItems.GetChild(_currLevelIndex) as RectTransform;
            _currLevelItem.Find("Selector").gameObject.SetActive(true);

            // Display information panel.
            MTJSONObject levelMetaInfo = LevelEditorController.db.ReadLevelMetaData(_currLevel);
            string currUserTags = levelMetaInfo["currUserTags"].s;
            _currLevelTags.Clear();
            if (!string.IsNullOrEmpty(currUserTags))
            {
                _currLevelTags.AddRange(currUserTags.Split(','));
            }

            // Center current level item by moving vertical scroll view.
            if (centerLevelItem)
            {
                // Calculate normalized position in [0f, 1f], 0f for top and 1f for bottom.
                float viewHeight = (levelScroller.transform as RectTransform).rect.height;
                float contentHeight = levelItems.rect.height;
                float distance = contentHeight - viewHeight;
                // y is measured from the index fraction of the content, less half the view, then
                // clamped to the scrollable range. With 10 rows, content 700 and view 300, index 5
                // gives 0.5 * 700 - 150 = 200, or 0.5 normalized; index 2 gives 410, clamped to
                // 400, or 1.
                float y = (1f - 1f * _currLevelIndex / _currLevels.Count) * contentHeight - viewHeight * 0.5f;
                y = Mathf.Max(0f, Mathf.Min(y, distance));
                levelScroller.verticalNormalizedPosition = y / distance;
            }

            // Display level information.
            MTJSONObject levelData = LevelEditorController.db.ReadLevelData(_currLevel);
            // The version shown comes from the editor's model, not from the level data just read.
            int version = LevelEditorController.model.version;
            string[] seedIds = System.Array.ConvertAll(LELevelModel.GetAllSeedIds(levelData), System.Convert.ToString);
            textLevelInfo.text = string.Format("Version: {0}  Level: {1}  Seed: {2}", version, _currLevel, string.Join(",", seedIds));

            // Display level snapshot.
            imageSnapshot.sprite = LevelEditorController.db.ReadLevelSnapshot(_currLevel);

            UpdateTagItems();
        }

        private void InitDropdownTag()
        {
            // ALL must stay first, since OnDropdownTagValueChanged treats index 0 as no filter.
            List<string> optionData = new List<string>() {
                "ALL",
                "book",
                "teddy",
                "lights",
                "paint",
                "seed",
                "2color", "3color", "4color", "5color", "6color", "7color",
                "wall", "pretzel", "chain", "magic mirror", "waffle", "cupcake", "flower", "cotton candy", "popcorn bucket", "pp-bird", "conveyor", "teleporter", "dye rug"
            };

            dropdownTag.ClearOptions();
            dropdownTag.AddOptions(optionData);
            dropdownTag.value = 0;
            dropdownTag.RefreshShownValue();
            inputTag.text = string.Empty;
        }

        private void FilterCurrLevels()
        {
            if (_allLevels.Count == 0)
            {
                return;
            }

            _currLevels.Clear();

            if (string.IsNullOrEmpty(_currFilterTag))
            {
                _currLevels.AddRange(_allLevels);
            }
            else
            {
                LELevelDB db = LevelEditorController.db;
                for (int i = 0, imax = _allLevels.Count; i < imax; i++)
                {
                    int level = _allLevels[i];
                    MTJSONObject metaInfo = db.ReadLevelMetaData(level);
                    string predefTags = metaInfo["predefTags"].s;
                    string currUserTags = metaInfo["currUserTags"].s;
                    // Matching is by substring on the raw comma-joined strings, so the filter
                    // color also matches 2color.
                    if (predefTags.IndexOf(_currFilterTag) != -1 || currUserTags.IndexOf(_currFilterTag) != -1)
                    {
                        _currLevels.Add(level);
                    }
                }
            }

            // An empty result hides every row and clears the selection instead of building the
            // list.
            if (_currLevels.Count == 0)
            {
                ClearLevelItems();
                ResetCurrLevel();
            }
            else
            {
                UpdateLevelList();
            }
        }

        private void UpdateTagItems()
        {
            int existedTags = tagItems.childCount;
            int shownTags = _currLevelTags.Count;
            RectTransform tagItem = null;
            // The delete button width is taken from the first tag item, child 1, and reused for
            // every tag; child 0 is the new-tag input.
            float delItemWidth = (tagItems.GetChild(1).GetChild(0) as RectTransform).rect.width;

            for (int i = 0; i < shownTags; i++)
            {
                // Tag i lives at child i + 1 because child 0 is the new-tag input.
                int index = i + 1;
                if (index < existedTags)
                {
                    tagItem = tagItems.GetChild(index) as RectTransform;
                }
                else
                {
                    // When there are more tags than children, the previous tag item is cloned.
                    tagItem = GameObject.Instantiate(tagItem);
                    tagItem.SetParent(tagItems, false);
                }
                tagItem.gameObject.SetActive(true);

                tagItem.name = "Tag_" + i;

                Text textItem = tagItem.GetChild(1).GetComponent<Text>();
                textItem.text = _currLevelTags[i];

                Vector2 sizeDelta = tagItem.sizeDelta;
                // Width is delete button + 5 + text width + 5; for example, 30 + 5 + 60 + 5 = 100.
                sizeDelta.x = delItemWidth + 5f + textItem.preferredWidth + 5f;
                tagItem.sizeDelta = sizeDelta;
            }

            // Hide all unused tag items.
            for (int i = shownTags + 1; i < existedTags; i++)
            {
                // Hiding starts right after the last shown tag, at child shownTags + 1.
                tagItem = tagItems.GetChild(i) as RectTransform;
                tagItem.name = "TagItem";
                tagItem.gameObject.SetActive(false);
            }

            LayoutTagItems();
        }

        private void LayoutTagItems()
        {
            // Show InputNewTag item before first tag and move it to bottom.
            tagItems.GetChild(0).gameObject.SetActive(true);
            tagItems.GetChild(0).SetAsLastSibling();

            // Items flow left to right with 10-unit margins and wrap to a new row when the next
            // one would exceed the width minus both margins.
            const int kHorzMargin = 10;
            const int kVertMargin = 10;
            float allow = tagItems.rect.width - kHorzMargin * 2;
            float used = 0f;
            float offsetY = kVertMargin;
            int shownTags = tagItems.childCount;
            float tagItemHeight = (tagItems.GetChild(0) as RectTransform).rect.height;
            for (int i = 0; i < shownTags; i++)
            {
                RectTransform tagItem = tagItems.GetChild(i) as RectTransform;
                if (!tagItem.gameObject.activeSelf)
                {
                    // The first inactive child skips the remaining hidden items: after continue, i
                    // becomes shownTags - 1, the input item moved to the end, so it is laid out
                    // last.
                    i = shownTags - 2;
                    continue;
                }

                float itemWidth = tagItem.rect.width;
                Vector3 localPosition = tagItem.localPosition;

                // With a width of 300, allow is 280; at used 250, a 40-wide item starts a new row
                // one item height plus 10 lower.
                if (used + itemWidth > allow)
                {
                    offsetY += tagItemHeight + kVertMargin;
                    used = 0f;
                }

                localPosition.x = used + kHorzMargin;
                localPosition.y = -offsetY;
                tagItem.localPosition = localPosition;

                used += itemWidth + kVertMargin;
            }

            // Adds the final row's height so sizeDelta.y covers every row.
            offsetY += tagItemHeight + kVertMargin;
            Vector2 itemsSize = tagItems.sizeDelta;
            itemsSize.y = offsetY;
            tagItems.sizeDelta = itemsSize;

            // Restore InputNewTag item to first tag.
            tagItems.GetChild(shownTags - 1).SetAsFirstSibling();
        }

        private void ResetCurrLevel()
        {
            if (_currLevelItem != null)
            {
                _currLevelItem.Find("Selector").gameObject.SetActive(false);
            }

            // Returns to the no-selection state of level 0 and index -1, then hides every active
            // tag child, including the input item.
            _currLevel = 0;
            _currLevelIndex = -1;
            _currLevelItem = null;
            _currLevelTags.Clear();

            textLevelInfo.text = string.Empty;
            imageSnapshot.sprite = null;

            GameObject tagItem = null;
            int shownTags = tagItems.childCount;
            for (int i = 0; i < shownTags; i++)
            {
                tagItem = tagItems.GetChild(i).gameObject;
                if (tagItem.activeSelf)
                {
                    tagItem.name = (i < shownTags - 1) ? "TagItem" : "InputNewTag";
                    tagItem.SetActive(false);
                }
            }
        }

        // Provide a slight delay to disable blocking panel in order to avoid blinking.
        private IEnumerator HideBlockingPanel()
        {
            yield return new WaitForSeconds(0.5f);
            blockingPanel.SetActive(false);
        }

        #endregion
    }
}
