/*
 * Fills a character detail popup from the CharacterInfoBoxData passed in the popup's anim info.
 * Name, relationship, biography and large head icon come from CharacterInfoConfig, and the known
 * fun facts come from CharacterInfoManager. Opening the panel also clears the new-info flag on the
 * user's known-character entry. Fun facts are laid out by writing into one template object and
 * cloning it for each extra fact.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Payload handed to the panel; cid keys every lookup in OnShowEffectStart.
/// </summary>
public class CharacterInfoBoxData {
    public string cid;
    public bool highLight;

    public CharacterInfoBoxData(string cid, bool highLight) {
        this.cid = cid;
        this.highLight = highLight;
    }
}

public class CharacterInfoPanel : PopupPanel {
    [SerializeField]
    private UITextLanguage fullName;
    [SerializeField]
    private Text relation;
    [SerializeField]
    private Text biography;
    [SerializeField]
    Image headIcon;
    [SerializeField]
    private GameObject funFact;

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
        // The popup data must be a CharacterInfoBoxData; any other type leaves data null, and
        // data.cid then throws.
        var data = _popupPanelAnimInfo.data as CharacterInfoBoxData;
        var lang = LangConfig.Current;
        CharacterInfoItem characterInfoItem;
        var characterInfoConfig = CharacterInfoConfig.Current;
        if (characterInfoConfig.characterInfos.TryGetValue(data.cid, out characterInfoItem)) {
            this.fullName.langKey = characterInfoItem.fullName;
            this.fullName.Refresh();
            this.relation.text = lang.GetLangByKey(characterInfoItem.relationship);
            this.biography.text = lang.GetLangByKey(characterInfoItem.biography);
            headIcon.sprite = Resources.Load<Sprite>("CharacterInfoHead/LargeHeadIcon_" + data.cid);
        }

        CharacterInfoModel characterInfoModel;
        if (QuabeRex.Singleton<GameManager>.Instance.User.KnownCharacters.TryGetValue(data.cid, out characterInfoModel)) {
            // Viewing the panel counts as checking the new info, so the flag is cleared here.
            characterInfoModel.NewInfoToCheck = false;
        }

        CharacterInfoDataBasedOnTask characterInfoDataBasedOnTask;
        if (CharacterInfoManager.Current.infos.TryGetValue(data.cid, out characterInfoDataBasedOnTask)) {
            if (characterInfoDataBasedOnTask.funfactsKnown.Count > 0) {
                for (var i = 0; i < characterInfoDataBasedOnTask.funfactsKnown.Count; i++) {
                    var text = characterInfoConfig.funfacts[characterInfoDataBasedOnTask.funfactsKnown[i]].text;
                    string funfactText = lang.GetLangByKey(text);
                    var f = funFact;
                    // The first fact writes into the template. Each later fact clones it under the
                    // same parent, with z, rotation and scale reset. Three known facts give the
                    // template plus two clones.
                    if (i > 0) {
                        var newFunfact = GameObject.Instantiate(funFact);
                        newFunfact.transform.SetParent(funFact.transform.parent);
                        newFunfact.transform.localPosition = new Vector3(newFunfact.transform.localPosition.x, newFunfact.transform.localPosition.y, 0f);
                        newFunfact.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        newFunfact.transform.localScale = Vector3.one;
                        f = newFunfact;
                    }
                    f.GetComponentInChildren<Text>().text = funfactText;
                }
            } else {
                // With no known facts the template is hidden. If the cid has no entry at all, the
                // template is left untouched.
                funFact.SetActive(false);
            }
        }
    }

    public void OnClose() {
        PopupPanelManager.Current.HideCharacterInfoBox(this);
    }

    /// <summary>
    /// Escape is refused when the base class refuses it; otherwise the panel closes and escape is
    /// reported handled.
    /// </summary>
    public override bool CanEscape() {
        if (!base.CanEscape())
            return false;
        OnClose();
        return true;
    }
}
