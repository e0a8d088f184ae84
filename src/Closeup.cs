/*
 * Plays a two-sided character dialogue overlay from config entries, where each entry gives a
 * speaker, character skins and a following entry id. ShowById resets both slots, works out which
 * side the current and previous speakers sit on, and starts the character and bubble animations.
 * From there Spine completion callbacks drive the flow: a finished bubble "show" starts the
 * typewriter text, a finished typewriter unblocks clicks, and a click moves on to nextId or hides.
 * The _currIndex field ties the subscribed callbacks to the active side, so
 * RemoveCompleteListeners must run before it changes.
 */
using UnityEngine;
using System;
using System.Collections;
using Spine;
using Spine.Unity;
using System.Text;

public class Closeup : MonoBehaviour {
	/// <summary>
	/// Raised from Hide when no next entry is chained; in the non-hold path it fires as soon as the
	/// hide animations start, before the content closes.
	/// </summary>
	public event System.EventHandler Hided;
	public static Closeup Current {
		get {
			return QuabeRex.SingleObject.Get<Closeup> ();
		}
	}
	public GameObject content;
	public UITextLanguage[] nameText;
	public UITextLanguage[] dialogText;
	public SkeletonGraphic[] dialogSpine;
	public SkeletonGraphic[] continueSpine;

	public SkeletonGraphic[] charactorLSpine;
	public SkeletonGraphic[] charactorRSpine;

	private CloseupItem _lastItem;
	private CloseupItem _item;
	/// <summary>
	/// Side of the current speaker: 0 when the entry's first object is "C1" (left bubble and "_l"
	/// animations), 1 otherwise, and -1 when no listeners are attached.
	/// </summary>
	private int _currIndex = -1;
	/// <summary>
	/// True while text is still animating or an advance or hide is under way; OnClick ignores
	/// clicks until ShowContinue clears it.
	/// </summary>
	private bool _block = true;
	private bool _isHiding;
	/// <summary>
	/// When set, the final Hide only raises Hided and leaves the overlay on screen; it stays set
	/// for later calls to the one-argument ShowById.
	/// </summary>
	private bool needHold;

	/// <summary>
	/// Outside a tutorial an escape press is treated as a click, which is still ignored while
	/// _block is set, and is reported as handled.
	/// </summary>
	public virtual bool CanEscape () {
		if (!TutorManager.isTutorAct ()) {
			OnClick ();
			return true;
		}
		return false;
	}

	public void ShowById (string id, bool _needHold) {
		needHold = _needHold;
		ShowById (id);
	}
	public void ShowById (string id) {
		// Keeping the previous entry lets the character animations compare old and new skins and
		// sides.
		_lastItem = _item;
		_item = CloseupConfig.Current.GetItem (id);
		_isHiding = false;
		_block = true;
		// Must run before _currIndex is reassigned below, because it unsubscribes from the spines
		// of the side that was active.
		RemoveCompleteListeners ();
		// Every array is read at indices 0 and 1, so each needs at least two elements.
		for (int i = 0; i < 2; ++i) {
			dialogSpine [i].gameObject.SetActive (false);
			dialogSpine [i].AnimationState.ClearTracks ();

			continueSpine [i].gameObject.SetActive (false);
			continueSpine [i].AnimationState.ClearTracks ();

			charactorLSpine [i].gameObject.SetActive (false);
			charactorLSpine [i].AnimationState.ClearTracks ();
			charactorRSpine [i].gameObject.SetActive (false);
			charactorRSpine [i].AnimationState.ClearTracks ();

			dialogText [i].text = string.Empty;
			nameText [i].text = string.Empty;
		}
		content.SetActive (true);

		#region speaker index
		// Side of the previous speaker (-1 if there is none) and the side opposite it, worked out
		// the same way as for the current entry.
		int _lastIndex = -1;
		int _unSpeakerIndex = -1;
		if (_lastItem != null) {
			if (_lastItem.objectId [0] == "C1") {
				_lastIndex = 0;
				_unSpeakerIndex = 1;//right
			} else {
				_lastIndex = 1;
				_unSpeakerIndex = 0;//left
			}
		}

		_currIndex = (_item.objectId [0] == "C1") ? 0 : 1;
		int _unspeakerIndex = (_currIndex == 0) ? 1 : 0;
		#endregion

		// Example: objectId ["C1","X"] gives _currIndex 0, so the left array shows "C1_"+anim[0]
		// as speaker and the right array shows "X_"+anim[1]; with a non-"C1" first object the pair
		// is mirrored.
		CharactorShowAnim (_currIndex == 0, charactorLSpine, _currIndex, _lastIndex);
		CharactorShowAnim (_currIndex == 1, charactorRSpine, _unspeakerIndex, _unSpeakerIndex);

		dialogSpine [_currIndex].AnimationState.Complete += OnDialogAnimComplete;
		// With no previous entry, CharactorShowAnim opens the bubble after the entrance animation.
		// On the same side, the open bubble just retypes. On a side change, the old bubble hides
		// and the new one opens after the hide's duration.
		if (_lastIndex < 0) {
			
		} else if (_currIndex == _lastIndex) {
			ShowText (_currIndex);
		} else {
			float _delay = HideDialog (_lastIndex);
			ShowDialog (_currIndex, _delay);
		}

		Tracker.Instance.Track ("dialogue", id);
	}

	public void Hide (bool playNext = true) {
		// Ignores calls while closed, without an entry, or already closing, so repeated clicks
		// can't start a second hide.
		if (!content.activeSelf || _item == null || _isHiding) {
			return;
		}
		_block = true;
		// A chained entry replaces the current one in place instead of closing the overlay.
		if (_item.nextId != string.Empty && playNext) {
			ShowById (_item.nextId);
		} else {
			if (needHold) {
				EventHandler handler = Hided;
				if (handler != null) {
					handler (this, EventArgs.Empty);
				}
			} else {
				// Only slot 0 of each side plays the hide while slot 1 switches off at once; the
				// speaker's slot 0 carries the listener that finally closes the overlay.
				_isHiding = true;
				HideDialog (_currIndex);
				charactorLSpine [1].gameObject.SetActive (false);
				charactorRSpine [1].gameObject.SetActive (false);

				PlayAnim (charactorLSpine [0], "hide_l", false, 0);
				PlayAnim (charactorRSpine [0], "hide_r", false, 0);
				EventHandler handler = Hided;
				if (handler != null) {
					handler (this, EventArgs.Empty);
				}
			}
		}
	}

	public void OnDialogAnimComplete (TrackEntry trackEntry) {
		// Only bubble opening animations ("show_l"/"show_r") start the text; the "hide_"
		// animations also complete here and are ignored.
		if (trackEntry.animation.Name.StartsWith ("show")) {
			ShowText (_currIndex);
		}
	}

	public void OnCharactorAnimComplete (TrackEntry trackEntry) {
		// Fires on the speaker's character skeleton; only the hide animation closes the overlay
		// and drops the entry, while entrance and change animations pass through.
		if (trackEntry.animation.Name.Contains ("hide")) {
			RemoveCompleteListeners ();
			content.SetActive (false);
			_item = null;
		}
	}

	/// <summary>
	/// Unsubscribes both completion callbacks from the side stored in _currIndex, then sets it to
	/// -1 so a second call does nothing.
	/// </summary>
	private void RemoveCompleteListeners () {
		if (_currIndex < 0) {
			return;
		}
		if (_currIndex == 0) {
			charactorLSpine [0].AnimationState.Complete -= OnCharactorAnimComplete;
		} else {
			charactorRSpine [0].AnimationState.Complete -= OnCharactorAnimComplete;
		}
		dialogSpine [_currIndex].AnimationState.Complete -= OnDialogAnimComplete;
		_currIndex = -1;
	}

	private void ShowDialog (int index, float delay) {
		dialogText [index].text = string.Empty;
		nameText [index].text = string.Empty;
		continueSpine [index].gameObject.SetActive (false);
		dialogSpine [index].gameObject.SetActive (true);
		// The delay lets the bubble wait for a character entrance or a previous bubble's hide
		// before opening.
		PlayAnim (dialogSpine [index], string.Format ("show_{0}", index == 0 ? "l" : "r"), false, delay);
	}

	private float HideDialog (int index) {
		dialogText [index].text = string.Empty;
		nameText [index].text = string.Empty;
		continueSpine [index].gameObject.SetActive (false);
		dialogSpine [index].gameObject.SetActive (true);
		// Returns the hide duration so ShowById can delay the next bubble by exactly that long.
		return PlayAnim (dialogSpine [index], string.Format ("hide_{0}", index == 0 ? "l" : "r"), false, 0);
	}

	private void ShowContinue (int index) {
		continueSpine [index].gameObject.SetActive (true);
		PlayAnim (continueSpine [index], "show", false, 0);
		AddAnim (continueSpine [index], "idle", true, 0);
		_block = false;
	}

	private void ShowText (int index) {
		dialogSpine [index].gameObject.SetActive (true);
		continueSpine [index].gameObject.SetActive (false);
		dialogText [index].text = string.Empty;
		// The name label uses a per-speaker localized key when the language table has one;
		// otherwise it takes the name stored on the user for that object.
		string status = _item.objectId[0];
		nameText [index].langKey = LangConfig.Current.HasLangByKey ("cu.objName." + status) ? 
									"cu.objName." + status : QuabeRex.Singleton<GameManager>.Instance.User.GetObjectName (status);
		nameText [index].Refresh ();
		StartCoroutine (UpdateText (index));
	}

	IEnumerator UpdateText (int index) {
		int textCharLength = 0;
		dialogText [index].langKeyTail = _item.id;
		StringBuilder sb = new StringBuilder ();
		sb.Capacity = dialogText [index].text.Length + 20;
		// Reads the full text and its wrapped line starts, then inserts a newline before each
		// wrapped line. It works backwards so earlier insert positions stay valid, and the partial
		// text then breaks at the same places as the full text.
		UILineInfo[] lines = dialogText [index].GetText ().cachedTextGeneratorForLayout.GetLinesArray ();
		sb.Append (dialogText [index].text);
		for (int i = lines.Length - 1; i > 0; i--) {
			sb.Insert (lines [i].startCharIdx, "\n");
		}
		dialogText [index].text = string.Empty;
		string viewText = sb.ToString ();
		while (true) {
			// Reveals two characters every 0.02 s. For a 7-character string it shows 2, 4 and 6
			// characters; then 8 is not below 7, so the loop ends and the full text is set.
			textCharLength += 2;
			if (textCharLength < viewText.Length) {
				dialogText [index].text = viewText.Substring (0, textCharLength);
				yield return new WaitForSeconds (0.02f);
			} else {
				break;
			}
		}
		dialogText [index].text = viewText;
		textCharLength = -1;
		ShowContinue (index);
	}

	private void CharactorShowAnim (bool isSpeaker, SkeletonGraphic[] charactor, int index, int lastIndex) {
		// The skin name is the object id plus "_" plus the entry's anim value; an empty object id
		// means this side has no character, so nothing is shown or subscribed.
		string currStatus = _item.objectId [index] == string.Empty ? string.Empty : _item.objectId [index] + "_" + _item.anim [index] as string;
		if (string.IsNullOrEmpty (currStatus)) {
			return;
		}
		charactor [0].gameObject.SetActive (true);
		charactor [0].Skeleton.SetSkin (currStatus);
		// With no previous entry the character plays its entrance; for the speaker, "l_s" is
		// queued after it and the bubble opens once both have run.
		if (lastIndex < 0) {
			// 當前人物 = 最新出場人物
			float _time = PlayAnim (charactor [0], "s_show", false, 0);
			//if speaker, 角色從未出場,則顯示角色
			if (isSpeaker) {
				_time += AddAnim (charactor [0], "l_s", false, 0);
				ShowDialog (_currIndex, _time);
			}
		} else {
			// 舊版 人物
			string lastStatus = _lastItem.objectId [lastIndex] == string.Empty ? string.Empty : _lastItem.objectId [lastIndex] + "_" + _lastItem.anim [lastIndex] as string;
			// Same skin as before: only a change of side plays a switch animation ("s_l" into
			// index 1, "l_s" into index 0); otherwise the pose is left as is.
			if (lastStatus.CompareTo (currStatus) == 0) {
				//Current person's chat
				if (lastIndex != index) { //人物配置為左右 <-> 右左
					if (index == 1)
						PlayAnim (charactor [0], "s_l", false, 0);
					else
						PlayAnim (charactor [0], "l_s", false, 0);
				}
			}
			//舊版 人物不等於新版 人物，顯示為新版人物
			else {
				//Next person's chat
				if (!string.IsNullOrEmpty (lastStatus)) {
					// Different skin: slot 1 takes the previous skin so the outgoing and incoming
					// characters animate together with the paired change animations.
					charactor [1].gameObject.SetActive (true);
					charactor [1].Skeleton.SetSkin (lastStatus);
				}
				//人物配置為左右 <-> 右左
				if (lastIndex != index) {
					if (index == 1) {
						PlayAnim (charactor [0], "s_l", false, 0);
						PlayAnim (charactor [1], "s_change_in", false, 0);
					} else {
						PlayAnim (charactor [0], "l_s", false, 0);
						PlayAnim (charactor [1], "l_change_in", false, 0);
					}
				} else if (index == 1) {
					PlayAnim (charactor [0], "l_change_out", false, 0);
					PlayAnim (charactor [1], "l_change_in", false, 0);
				} else {
					PlayAnim (charactor [0], "s_change_out", false, 0);
					PlayAnim (charactor [1], "s_change_in", false, 0);
				}
			}
		}
		if (isSpeaker) {
			// Only the speaker's skeleton is subscribed, so a single hide completion closes the
			// overlay.
			charactor [0].AnimationState.Complete += OnCharactorAnimComplete;
		}
	}

	private void Awake () {
		// A transparent overlay on the content catches clicks anywhere and routes them to OnClick.
		QuabeRex.UI.ModalOverlay _overlay = content.AddComponent<QuabeRex.UI.ModalOverlay> ();
		_overlay.color = new Color (0, 0, 0, 0);
		_overlay.clickHandler = OnClick;
	}

	private void Start () {
		// Starts hidden with empty labels until the first ShowById.
		content.SetActive (false);
		foreach (UITextLanguage name in dialogText) {
			name.text = string.Empty;
		}
		foreach (UITextLanguage t in nameText) {
			t.text = string.Empty;
		}
	}

	private void OnClick () {
		if (_block) {
			return;
		}
		Hide ();
	}

	#region animatioin control
	/// <summary>
	/// Replaces track 0 with a delayed animation and poses its first frame at once, so the start
	/// pose shows during the delay; returns the animation length in seconds.
	/// </summary>
	private float PlayAnim (SkeletonGraphic sg, string anim, bool loop, float delay) {
		Spine.Animation _anim;
		_anim = sg.SkeletonData.FindAnimation (anim);
		sg.AnimationState.SetAnimation (0, _anim, loop).Delay = delay;
		sg.Skeleton.PoseWithAnimation (_anim, 0);
		return _anim.Duration;
	}

	/// <summary>
	/// Queues the animation after the current one on track 0 and returns its length, which callers
	/// add up to time the bubble.
	/// </summary>
	private float AddAnim (SkeletonGraphic sg, string anim, bool loop, float delay) {
		Spine.Animation _anim;
		_anim = sg.SkeletonData.FindAnimation (anim);
		sg.AnimationState.AddAnimation (0, _anim, loop, delay);
		return _anim.Duration;
	}
	#endregion
}
