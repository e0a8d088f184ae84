/*
 * Shows one character slot's portrait, name and new-info marker, and opens that character's info
 * box on click. Display clears the stored id first, so a slot shown hidden keeps no id, and
 * UpdatedInfo and OnClick then do nothing for it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoHeadIcon : MonoBehaviour 
{
	[SerializeField]
	Image head;
	[SerializeField]
	UITextLanguage name;
	[SerializeField]
	GameObject notiIcon;
	string characterId;

	public void Display(string cid, bool highLight, bool hide, Sprite headIcon)
	{
		characterId = null;
		notiIcon.SetActive(highLight);
		
		var icon = headIcon;
		if (icon == null)
		{
			// Fallback portrait used when the caller passes no sprite.
			icon = Resources.Load<Sprite>("CharacterInfoHead/HeadIcon_Unkown");
		}

		if (hide)
		{
			name.text = "???";
		}
		else
		{
			characterId = cid;
			var data = CharacterInfoConfig.Current.characterInfos[cid];
			name.langKey = data.name;
			name.Refresh();
		}

		head.sprite = icon;		
	}

	public void UpdatedInfo()
	{
		if (string.IsNullOrEmpty(characterId))
		{
			return;
		}

		CharacterInfoModel model;
		if (QuabeRex.Singleton<GameManager>.Instance.User.KnownCharacters.TryGetValue(characterId, out model))
		{
			notiIcon.SetActive(model.NewInfoToCheck);
		}
	}

	public void OnClick()
	{
		if (string.IsNullOrEmpty(characterId))
		{
			return;
		}

		// Passes whether the new-info marker is showing right now.
		PopupPanelManager.Current.ShowCharacterInfoBox(new CharacterInfoBoxData(characterId, notiIcon.activeSelf));
	}
}
