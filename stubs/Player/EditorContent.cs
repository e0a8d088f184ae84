// Stand-in for the level editor's scene file: LevelEditorScene's panels and palette.
using LevelEditor;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameScenes;

public static class EditorContent {
    public static void LevelEditorScene() {
        MainCamera();
        GameObject root = Inactive("LevelEditor");
        root.AddComponent<LEAssets>();
        LevelEditorController editor = root.AddComponent<LevelEditorController>();
        Set(editor, "_grid", Child(root, "Grid", typeof(LEGridView)).GetComponent<LEGridView>());
        root.SetActive(true);

        GameObject canvas = Inactive("EditorUI");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        GameObject toolbar = Child(canvas, "Toolbar", typeof(RectTransform));
        Button(toolbar, "Levels", editor.OnButtonLevelsClick);
        Button(toolbar, "Save", editor.OnButtonSaveClick);
        Button(toolbar, "Test", editor.OnButtonTestClick);
        Button(toolbar, "Back", editor.OnButtonBackClick);
        Palette(Child(canvas, "Palette", typeof(RectTransform)), editor);
        PropertyPanel(Child(canvas, "PropertyPanel", typeof(RectTransform), typeof(PropertyViewManager)));
        LevelListPanel(Child(canvas, "LevelListPanel", typeof(RectTransform), typeof(Image)));
        CommonInputPanel(Child(canvas, "CommonInputPanel", typeof(RectTransform)));
        AlertPanel(Child(canvas, "AlertPanel", typeof(RectTransform)));
        canvas.SetActive(true);
    }

    // The brushes: a tap passes its property to the controller; "Select" passes none.
    private static void Palette(GameObject palette, LevelEditorController editor) {
        UnityEventTools.AddObjectPersistentListener<LECellProperty>(Button(palette, "Select").onClick, editor.SetBrush, null);
        foreach (ElementColor color in new[] { ElementColor.Red, ElementColor.Blue, ElementColor.Green, ElementColor.Yellow, ElementColor.Purple }) {
            LEElement element = Brush<LEElement>(palette, "Jelly_" + color, editor);
            Set(element, "_type", ElementType.Jelly);
            Set(element, "_color", color);
        }
        Set(Brush<LEAddition>(palette, "Tiles", editor), "_type", AdditionType.Tiles);
        Set(Brush<LECollection>(palette, "ToyDuck", editor), "_type", CollectionType.ToyDuck);
        Brush<LETeleporter>(palette, "Teleporter", editor);
        Brush<LECamera>(palette, "Camera", editor);
        Brush<LEShaft>(palette, "Shaft", editor);
        Brush<LEDisable>(palette, "Disable", editor);
    }

    private static T Brush<T>(GameObject palette, string name, LevelEditorController editor) where T : LECellProperty {
        Button button = Button(palette, name);
        T brush = Child(button.gameObject, "Brush", typeof(RectTransform), typeof(T)).GetComponent<T>();
        UnityEventTools.AddObjectPersistentListener<LECellProperty>(button.onClick, editor.SetBrush, brush);
        return brush;
    }

    // The selected cell's property rows, made from the templates.
    private static void PropertyPanel(GameObject panel) {
        PropertyViewManager manager = panel.GetComponent<PropertyViewManager>();
        GameObject templates = Child(panel, "Templates", typeof(RectTransform));
        GameObject title = manager.titleViewTemplate = Child(templates, "Title", typeof(RectTransform));
        Child(title, "Text", typeof(RectTransform), typeof(Text));
        Child(title, "Icon", typeof(RectTransform), typeof(Image));
        GameObject dropdown = Child(templates, "Dropdown", typeof(RectTransform), typeof(PropertyDropdownView));
        Child(dropdown, "Text", typeof(RectTransform), typeof(Text));
        Child(dropdown, "Dropdown", typeof(RectTransform), typeof(Dropdown));
        manager.dropdownViewTemplate = dropdown.GetComponent<PropertyDropdownView>();
        GameObject input = Child(templates, "Input", typeof(RectTransform), typeof(PropertyInputView));
        Child(input, "Text", typeof(RectTransform), typeof(Text));
        Child(input, "Input", typeof(RectTransform), typeof(InputField));
        manager.inputViewTemplate = input.GetComponent<PropertyInputView>();
        templates.SetActive(false);
        manager.content = (RectTransform)Child(panel, "Content", typeof(RectTransform)).transform;
    }

    // The level list: filter, items, the selected level's info, snapshot and tags, and its actions.
    private static void LevelListPanel(GameObject go) {
        LELevelListPanel panel = go.AddComponent<LELevelListPanel>();
        panel.blockingPanel = Child(go, "Blocking", typeof(RectTransform), typeof(Image));
        panel.dropdownTag = Child(go, "DropdownTag", typeof(RectTransform), typeof(Dropdown)).GetComponent<Dropdown>();
        panel.dropdownTag.captionText = Child(panel.dropdownTag.gameObject, "Label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        panel.dropdownTag.onValueChanged.AddListener(panel.OnDropdownTagValueChanged);
        panel.inputTag = Child(go, "InputTag", typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
        Button(go, "Go", panel.OnButtonLevelGoClick);
        Button(go, "All", panel.OnButtonLevelAllClick);

        panel.levelScroller = Child(go, "LevelScroller", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        panel.levelItems = (RectTransform)Child(panel.levelScroller.gameObject, "LevelItems", typeof(RectTransform), typeof(VerticalLayoutGroup)).transform;
        Button item = Button(panel.levelItems.gameObject, "LevelItem");
        foreach (string text in new[] { "Id", "Author", "Date", "Tags" }) {
            Child(item.gameObject, text, typeof(RectTransform), typeof(Text));
        }
        Child(item.gameObject, "Selector", typeof(RectTransform), typeof(Image));
        UnityEventTools.AddObjectPersistentListener<RectTransform>(item.onClick, panel.OnLevelItemClick, (RectTransform)item.transform);
        item.gameObject.SetActive(false);

        panel.textLevelInfo = Child(go, "LevelInfo", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        panel.imageSnapshot = Child(go, "Snapshot", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        panel.tagScroller = Child(go, "TagScroller", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        panel.tagItems = (RectTransform)Child(panel.tagScroller.gameObject, "TagItems", typeof(RectTransform)).transform;
        InputField newTag = Child(panel.tagItems.gameObject, "InputNewTag", typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
        UnityEventTools.AddObjectPersistentListener<InputField>(newTag.onEndEdit, panel.OnInputNewTagEndEdit, newTag);
        GameObject tag = Child(panel.tagItems.gameObject, "TagItem", typeof(RectTransform), typeof(Image));
        UnityEventTools.AddObjectPersistentListener<RectTransform>(Button(tag, "Delete").onClick, panel.OnButtonDelTagClick, (RectTransform)tag.transform);
        Child(tag, "Text", typeof(RectTransform), typeof(Text));
        tag.SetActive(false);

        Button(go, "New", panel.OnButtonLevelNewClick);
        panel.pullAllAlertIcon = Child(Button(go, "PullAll", panel.OnButtonPullAllClick).gameObject, "AlertIcon", typeof(RectTransform), typeof(Image));
        Button(go, "PushAll", panel.OnButtonPushAllClick);
        Button(go, "Help", panel.OnButtonHelpClick);
        Button(go, "Close", panel.OnButtonCloseClick);
        Button(go, "Reset", panel.OnButtonResetClick);
        Button(go, "Push", panel.OnButtonPushClick);
        Button(go, "Edit", panel.OnButtonEditClick);
        Button(go, "SaveAs", panel.OnButtonSaveAsClick);
        Button(go, "SaveFor", panel.OnButtonSaveForClick);
    }

    private static void CommonInputPanel(GameObject go) {
        LECommonInputPanel panel = go.AddComponent<LECommonInputPanel>();
        panel.contentPanel = Child(go, "Content", typeof(RectTransform), typeof(Image));
        panel.textTitle = Child(panel.contentPanel, "Title", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        panel.textName = Child(panel.contentPanel, "Name", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        panel.inputValue = Child(panel.contentPanel, "Input", typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
        Button(panel.contentPanel, "OK", panel.OnButtonOKClick);
        Button(panel.contentPanel, "Close", panel.OnButtonCloseClick);
    }

    private static void AlertPanel(GameObject go) {
        LEAlertPanel panel = go.AddComponent<LEAlertPanel>();
        panel.textMessage = Child(go, "Message", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        Button(go, "OK", panel.OnButtonOKClick);
        panel.buttonCancel = Button(go, "Cancel", panel.OnButtonCancelClick).gameObject;
    }

    private static Button Button(GameObject parent, string name, UnityAction handler = null) {
        Button button = Child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        if (handler != null) {
            button.onClick.AddListener(handler);
        }
        return button;
    }
}
