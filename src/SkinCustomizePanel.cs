/*
 * Panel that lists the skin choices for one skin ID and previews a choice on the linked map
 * environment objects. On confirm, it applies an owned skin, grants a free initial skin, spends
 * cash, or opens the diamond shop. Show fills _skinItems and the pooled SkinChoiceItem views.
 * SelectItem, SetIndex, Hide and the click handlers all index _skinItems, so Show must run first.
 * Hide plays the element animations and calls the base Hide only after the longest one ends. Until
 * then, _hideAction marks a hide in progress, and Show reads that mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;

[RequireComponent(typeof(ToggleGroup))]
public class SkinCustomizePanel : ContentUIBase<SkinCustomizePanel>
{
	/// <summary>
	/// Above this many items the list scrolls horizontally and shows edge arrows. For example, 7
	/// items scroll, while 6 do not.
	/// </summary>
	public static int MaxCount = 6;
	public UIElementEffect[] buttonUIElementEffects;
	public UIElementEffect skinInfo;
	public ScrollRect scrollRect;
	public GameObject leftView;
	public GameObject rightView;

	public Transform itemsHolder;
	public List<SkinChoiceItem> items;

	#region local Variables
	[SerializeField, Tooltip("selected view.")]
	private Transform _selected;

	[SerializeField, Tooltip("Content of details for owned skin.")]
	private GameObject _owned;
	[SerializeField, Tooltip("name of owned skin.")]
	private UITextLanguage _nameOwned;

	[SerializeField, Tooltip("Content of details for unowned skin.")]
	private GameObject _unowned;
	[SerializeField, Tooltip("name of unowned skin.")]
	private UITextLanguage _nameUnowned;
	[SerializeField, Tooltip("References to Text component of coin num.")]
	private Text _coinNum;

	[SerializeField, Tooltip("Reference to cancel button.")]
	private GameObject _cancel;

	/// <summary>
	/// Not null only while Hide waits for its animations to end.
	/// </summary>
	private MTActionState _hideAction = null;

	private SkinStatus _skinStatus;
	/// <summary>
	/// Position in _skinItems of the previewed item, not the skin's index value.
	/// </summary>
	private int _index;
	private SkinCustomizePanelEntry _entry;
	private int _toggleCount;
	private int _selectedIndex;
	private string _skinId = string.Empty;

	private List<SkinItem> _skinItems = new List<SkinItem>();

	/// <summary>
	/// Dot-joined item names, which are the skin index values, sent with every tracking call.
	/// </summary>
	private string _validSkins = string.Empty;
	#endregion

	public static string UpdateEditerSkinEvent = "UpdateEditerSkin";

	public void Show (string skinId, bool allowCancel, SkinCustomizePanelEntry entry)
	{
		bool playAnim = true;

		// Re-showing while the panel is visible cancels any pending hide and restores the map
		// skins. It also logs the previous session as closed. The buttons animate again only if a
		// hide had already started.
		if (IsShow) {
			playAnim = (_hideAction != null);
			MTActionManager.StopAction(_hideAction);
			_hideAction = null;
			RecoverSkin();
			Tracker.Instance.TrackSkinCustomize(_skinId, _entry, _toggleCount, 
			                                    _skinStatus.CurrSkin, false,
			                                    false, false, _validSkins);
		} else {
			base.Show ();
		}

		//init buttons
		if (playAnim) {
			for (int i = 0; i < buttonUIElementEffects.Length; i++) {
				buttonUIElementEffects[i].ShowAnim();
			}
		}

		//init skin info
		skinInfo.ShowAnim();

		//data
		_skinId = skinId;


		// With viewAllSkins set, every configured skin is listed; otherwise only the user's
		// unlocked skins for this ID.
		if (GameManager.Instance.viewAllSkins) {
			_skinItems = SkinConfig.Current.GetItems (_skinId);
		} else {
			_skinItems = MapManager.Current.User.GetUnlockSkins (_skinId);
		}

		_skinStatus = MapManager.Current.User.GetSkinStatus (_skinId);

		_entry = entry;
		// SelectItem adds one per click, so the first click makes this 0.
		_toggleCount = -1;

		//init items
		int minNewIndex = -1;		
		for (int i = 0; i < _skinItems.Count; i++) {
			SkinChoiceItem item = null;
			if(i < items.Count)
			{
				item = items[i];
			}
			else
			{
				// Extra views are cloned from items[0], so the list must hold at least one
				// template item. The clones stay in the pool for later shows.
				GameObject obj = GameObject.Instantiate(items[0].gameObject) as GameObject;
				obj.transform.SetParent(itemsHolder);
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.Euler(Vector3.zero);

				item = obj.GetComponent<SkinChoiceItem>();
				items.Add(item);
			}


			item.gameObject.SetActive(true);
			item.name = _skinItems[i].index.ToString();

			// For example, items named 0, 2 and 5 appended to an empty string give "0.2.5".
			if (_validSkins.Length == 0) {
				_validSkins = item.name;
			} else {
				_validSkins = _validSkins + "." + item.name;
			}


			item.icon.overrideSprite = AssetUtility.CreateSkinImage(_skinItems[i].icon);
			item.UpdateItem(this, _skinStatus, _skinItems[i]);

			// Keeps the index value of the first newly unlocked skin in list order.
			if (_skinStatus.IsNewUnlockSkin (_skinItems[i].index) && minNewIndex == -1) {
				minNewIndex = _skinItems[i].index;
			}

			// If no item matches the current skin, _index keeps its earlier value.
			if (_skinStatus.CurrSkin == _skinItems[i].index) {
				_index = i;
				item.UpdateSelected(true);
			} else {
				item.UpdateSelected(false);
			}
		}

		for (int i = _skinItems.Count; i < items.Count; i++) {
			items[i].gameObject.SetActive(false);
		}

		SetIndex (_index);
		for (int i = 0; i < _skinItems[_index].objs.Count; i++) {
			MapEnviromentObject mapObj = MapManager.Current.Environments[_skinItems[_index].objs[i]];
			MapObjectSeletedEffect.Selected(mapObj.gameObject);
		}

		this.gameObject.RunActions(
			new MTDelayTime(0.0f),
			new MTCallFunc(delegate { 
				// Scrolls to the first new skin if one was found, otherwise to the current skin's
				// position.
				MoveToIndex(minNewIndex == -1 ? _index : minNewIndex);
		}));

		scrollRect.horizontal = (_skinItems.Count > MaxCount);

		_cancel.SetActive (allowCancel);

		Tracker.Instance.TrackSkinCustomize (_skinId, _entry, 0, 0, 
		                                     false, false , true, _validSkins);
	}
	
	/// <summary>
	/// Each active item is updated: only the clicked one is marked selected. Its skin is previewed
	/// on the map and its objects are highlighted.
	/// </summary>
	public void SelectItem (SkinChoiceItem item)
	{
		_toggleCount++;
		

		for (int i = 0; i < _skinItems.Count; i++) {
			if (items[i] == item) {
				SetIndex (i);

				items[i].UpdateSelected(true);
				SetSkin(_skinItems[i]);
				for (int j = 0; j < _skinItems[_index].objs.Count; j++) {
					MapEnviromentObject mapObj = MapManager.Current.Environments[_skinItems[_index].objs[j]];
					MapObjectSeletedEffect.Selected(mapObj.gameObject);
				}
			} else {
				items[i].UpdateSelected(false);
			}
		}
	}
	
	public void SetIndex (int index)
	{
		_index = index;

		_nameOwned.langKeyTail = _skinItems[index].GetKey();
		_nameUnowned.langKeyTail = _skinItems[index].GetKey();

		_coinNum.text = _skinItems[index].coinCost.ToString();

		// Counts as owned when already bought, or when the status still offers the free initial
		// skin and this item is initFree. The flag picks which detail block, owned or unowned, is
		// shown.
		bool isOwn = _skinStatus.IsOwnSkin(_skinItems[index].index) || (_skinStatus.IsInitFree() && _skinItems[index].initFree);
		_owned.SetActive (isOwn);
		_unowned.SetActive (!isOwn);

		MoveToIndex (index);
	}

	/// <summary>
	/// Searches by skin index value and scrolls to the matching position; if none matches, nothing
	/// happens.
	/// </summary>
	public void MoveToSkin(int skin)
	{
		for (int i = 0; i < _skinItems.Count; i++) {
			if (_skinItems[i].index == skin) {
				MoveToIndex (i);

				break;
			}
		}
	}

	private void MoveToIndex(int index)
	{
		// Example: 10 items at index 3 give 3 / 9 ≈ 0.333. The last item maps to 1, the far right
		// end.
		scrollRect.horizontalNormalizedPosition = index * 1.0f / (_skinItems.Count - 1);
		UpdateSelectedView ();
	}

	public override void Hide ()
	{
		// Removes the highlight from the previewed skin's objects before the animations start.
		for (int j = 0; j < _skinItems[_index].objs.Count; j++) {
			MapEnviromentObject mapObj = MapManager.Current.Environments[_skinItems[_index].objs[j]];
			MapObjectSeletedEffect.Cancel(mapObj.gameObject);
		}

		// Each HideAnim returns its duration, and the wait is the longest of them.
		float time = this.skinInfo.HideAnim();
		for (int i = 0; i < buttonUIElementEffects.Length; i++) {
			time = Mathf.Max(this.buttonUIElementEffects[i].HideAnim(), time);
		}

		_hideAction = this.gameObject.RunActions(
			new MTDelayTime(time),
			new MTCallFunc(delegate {
				// Only now does the panel actually hide, and it raises UpdateEditerSkinEvent with
				// an empty string.
				base.Hide();
				EventManager.ExecuteEvent<string>(UpdateEditerSkinEvent, string.Empty);
				_hideAction = null;
			}));
	}

	public void OnClickCancel ()
	{
		SoundManager.Instance.ButtonOff();

		// Puts the map objects back before hiding, dropping the preview.
		RecoverSkin ();
		Hide ();

		Tracker.Instance.TrackSkinCustomize (_skinId, _entry, _toggleCount, 
		                                     _skinStatus.CurrSkin, false, false , false, _validSkins);
	}

	public void OnClickConfirm ()
	{
		SoundManager.Instance.ButtonOn();

		UserModel user = GameManager.Instance.User;

		SkinItem skin = _skinItems[_index];

		// This compares CurrSkin with skin.index, as the branches below do.
		bool updateNoti = (_skinStatus.CurrSkin != skin.index);
		// Read once before the branches run, so the achievement check below uses the status as it
		// was when Confirm was pressed.
		bool initSkin = _skinStatus.IsInitFree();

		// Branch order: owned skin, then free initial skin, then cash purchase, then the diamond
		// shop. For example, with Cash 500 and coinCost 300, the third branch spends 300.
		if (_skinStatus.IsOwnSkin (skin.index)) {
			Tracker.Instance.TrackSkinCustomize (_skinId, _entry, _toggleCount, skin.index, 
			                                     false, (_skinStatus.CurrSkin != skin.index), false, _validSkins);
			_skinStatus.CurrSkin = skin.index;

			SetSkin (skin);
			Hide ();
		} else if (initSkin && skin.initFree) {
			_skinStatus.GotSkin (skin.index, TrackGotSource.Edit, false);
			_skinStatus.CurrSkin = skin.index;

			// The true flag makes SetSkin play the skeleton animation instead of the normal one.
			SetSkin (skin, true);
			Hide ();

			Tracker.Instance.TrackSkinCustomize (_skinId, _entry, _toggleCount, 
			                                     _skinStatus.CurrSkin, true, true, false, _validSkins);
		} else if (user.Cash >= skin.coinCost) {
			user.ReduceCash(skin.coinCost, UseCashSourceType.ChangeSkin, skin.GetKey());

			_skinStatus.GotSkin (skin.index, TrackGotSource.Edit, false);
			_skinStatus.CurrSkin = skin.index;

			SetSkin (skin);
			Hide ();

			Tracker.Instance.TrackSkinCustomize (_skinId, _entry, _toggleCount, 
			                                     _skinStatus.CurrSkin, true, true, false, _validSkins);
		} else {
			// Nothing changed, so no achievement and no cutscene change follow.
			updateNoti = false;

			PopupPanelManager.Current.ShowDiamondShopBox (new DiamondShopBoxInfo (PaySourceVia.BuySkin, null, null));
		}

		if (updateNoti) {
			if (initSkin) {
				UnitySocial.Instance.TryGotFirstEditerAchievement();
			}

			// Queues the chosen skin's cutscene on the map manager.
			if(MapManager.Current != null)
				MapManager.Current.NextCutsceneId = skin.CutsceneId;
		}
	}

	public void ListenerMethod(UnityEngine.Vector2 value)
	{
		if (_skinItems.Count > MaxCount) {
			// The thresholds sit just inside 0 and 1, so an arrow hides at its end of the scroll
			// even with small float error.
			leftView.SetActive (value.x > 0.001f);
			rightView.SetActive (value.x < 0.999f);
		} else {
			leftView.SetActive(false);
			rightView.SetActive (false);
		}

		UpdateSelectedView ();
	}
	
	private void UpdateSelectedView ()
	{
		Vector3 pos = _selected.localPosition;
		// The marker's x is the item's x plus the holder's x. The holder moves as the list
		// scrolls, so the marker follows the item.
		pos.x = items[_index].transform.localPosition.x + itemsHolder.localPosition.x;
		_selected.localPosition = pos;
		
		Rect maskRect = (itemsHolder.parent as RectTransform).rect;
		// The marker is hidden once its x falls outside the parent mask's horizontal bounds.
		_selected.gameObject.SetActive (maskRect.min.x < pos.x && maskRect.max.x > pos.x);
	}
	#region unity
	void SkinInfoActionFinishCallback (bool interrupt)
	{
		// Announces UI_VIEW_SHOW_FINISHED only when the skin info's show animation ends without
		// interruption.
		if (!interrupt && this.skinInfo.IsShowAction) {
			QuabeRex.EventManager.ExecuteEvent<string>("UI_VIEW_SHOW_FINISHED", this.gameObject.name);
		}
	}
	
	void Awake ()
	{
		skinInfo.actionFinishCallback += SkinInfoActionFinishCallback;
		
		scrollRect.onValueChanged.AddListener(ListenerMethod);
		// Calls the base Hide directly because the overridden Hide indexes _skinItems, which is
		// still empty at Awake.
		base.Hide ();
	}
	#endregion
	private void SetSkin (SkinItem skinItem, bool isInitSkin = false)
	{
		// The CheatPanel flag forces the initial-skin animation for every change.
		if(CheatPanel.changeSkinPlayAnim)
			isInitSkin = true;

		if (skinItem != null) {
			for (int i = 0; i < skinItem.objs.Count; i++)
			{
				MapEnviromentObject mapObj = MapManager.Current.Environments[skinItem.objs[i]];
			
				mapObj.SetSkin (skinItem.index);
				if (isInitSkin) {
					mapObj.PlaySkeletonAnim(mapObj.MapObjectItem.skinAnim);
				}
				else
				{	
					mapObj.PlayAnim(mapObj.MapObjectItem.skinAnim);
				}
			}
		}
	}

	private void RecoverSkin ()
	{
		// Uses the object list of the first item, so _skinItems must not be empty.
		SkinItem skinType = _skinItems[0];
		if (skinType != null) {
			for (int i = 0; i < skinType.objs.Count; i++)
			{
				MapEnviromentObject mapObj = MapManager.Current.Environments[skinType.objs[i]];
				mapObj.RecoverSkin();
			}
		}
	}
}
