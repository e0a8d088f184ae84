/*
 * One selectable skin tile. UpdateItem must run first to supply the panel, skin status and skin.
 * UpdateSelected toggles the selected and unselected views. A click on an unselected tile clears
 * its new mark and asks the panel to select it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinChoiceItem : MonoBehaviour {
    public Image icon;
    [SerializeField, Tooltip("unselected view.")]
    private GameObject _unselected;
    [SerializeField, Tooltip("new skin.")]
    private GameObject _new;
    [SerializeField, Tooltip("selected view.")]
    private GameObject _selected;

    private SkinStatus _skinStatus;
    private SkinItem _skinItem;
    private SkinCustomizePanel _skinCustomizePanel;

    public void UpdateItem(SkinCustomizePanel skinCustomizePanel, SkinStatus skinStatus, SkinItem skinItem) {
        _skinCustomizePanel = skinCustomizePanel;
        _skinStatus = skinStatus;
        _skinItem = skinItem;
    }

    public void UpdateSelected(bool value) {
        _selected.SetActive(value);
        _unselected.SetActive(!value);
        // The new badge shows only on an unselected tile whose skin index is still listed as newly
        // unlocked.
        _new.SetActive(!value && _skinStatus.IsNewUnlockSkin(_skinItem.index));
    }

    public void OnClick() {
        if (_unselected.activeSelf) {
            SoundManager.Instance.ButtonOn();
            _skinStatus.RemoveNewUnlockSkin(_skinItem.index);
            _skinCustomizePanel.SelectItem(this);
        }
    }
}
