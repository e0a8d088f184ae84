/*
 * Dims the screen behind the topmost active sibling box that carries UIBoxOverlayInfo. Awake
 * registers this object with the UI manager cache and adds a black ModalOverlay and an ImageFade
 * only when that succeeds. UpdateView scans siblings from last to first. It moves the overlay and
 * then the found box to the end of the sibling list, or fades out and deactivates when it finds
 * none. It always raises the update event, and the changed event only when the chosen box differs;
 * overlay clicks go to that box.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.UI;

public class UIBoxOverlay : MonoBehaviour, UICacheInfo
{
	private ModalOverlay _overlay;
	private ImageFade _imageFade;
	public static string UIBoxOverlayInfoUpdateEvent = "UIBoxOverlayInfoUpdate";
	public static string UIBoxOverlayInfoChangedEvent = "UIBoxOverlayInfoChangedEvent";

	UIHolderType UICacheInfo.HolderType ()
	{
		return UIHolderType.Box;
	}

	bool UICacheInfo.GlobalCache ()
	{
		return true;
	}

	GameObject UICacheInfo.CacheGameObject()
	{
		return gameObject;
	}

	public static UIBoxOverlay Current {
		get {
			if (Singleton<UIManager>.Instance == null) {
				return null;
			}
			return Singleton<UIManager>.Instance.GetCacheGameObject<UIBoxOverlay> ();
		}
	}

	public static void StaticUpdateView ()
	{
		UIBoxOverlay current = Current;
		if (current != null) {
			current.UpdateView ();
		}
	}

	private void Awake ()
	{
		// A false result returns before the overlay and fade components are added.
		if (!Singleton<UIManager>.Instance.AddCacheGameObject<UIBoxOverlay> (this)) {
			return;
		}

		_overlay = gameObject.AddComponent<ModalOverlay> ();
		_overlay.color = Color.black;
		_overlay.clickHandler = OverlayClickHandler;
		_imageFade = gameObject.AddComponent<ImageFade> ();
	}

	/// <summary>
	/// The box currently being covered; HasBox and overlay clicks read it.
	/// </summary>
	private UIBoxOverlayInfo _lastUIBoxOverlayInfo;

	public static bool HasBox ()
	{
		UIBoxOverlay current = Current;
		return current != null && current._lastUIBoxOverlayInfo != null;
	}

	private void UpdateView ()
	{
		UIBoxOverlayInfo lastInfo = _lastUIBoxOverlayInfo;
		_lastUIBoxOverlayInfo = null;
		Transform parent = transform.parent;
		// Scans from the last child, which draws on top, so the first active box found is the
		// topmost one.
		for (int i = parent.childCount; i > 0; i--) {
			int index = i - 1;
			GameObject obj = parent.GetChild (index).gameObject;
			if (obj.activeSelf) {
				_lastUIBoxOverlayInfo = obj.GetComponent<UIBoxOverlayInfo> ();
				if (_lastUIBoxOverlayInfo != null) {
					_imageFade.AlpValue = _lastUIBoxOverlayInfo.alphaValue;
					_imageFade.StopActionAnim ();
					_imageFade.FadeInAnim (null, false);
					// The overlay goes last first, then the box is moved after it, leaving the box
					// drawn just above the overlay.
					transform.SetAsLastSibling ();
					break;
				}
			}
		}
		if (_lastUIBoxOverlayInfo != null) {
			if (_lastUIBoxOverlayInfo.gameObject.activeSelf) {
				_lastUIBoxOverlayInfo.transform.SetAsLastSibling ();
			}
			gameObject.SetActive (true);
		} else {
			// The fade callback deactivates the overlay when the fade ends.
			_imageFade.FadeOutAnim (FadeOutAnim);
		}
		
		EventManager.ExecuteEvent (UIBoxOverlayInfoUpdateEvent);
		// For example, closing the only box raises both events, while reopening the same box
		// raises only the update event.
		if (lastInfo != _lastUIBoxOverlayInfo) {
			EventManager.ExecuteEvent (UIBoxOverlayInfoChangedEvent);
		}
	}

	public void FadeOutAnim ()
	{
		gameObject.SetActive (false);
	}

	public void OverlayClickHandler ()
	{
		if (_lastUIBoxOverlayInfo != null) {
			_lastUIBoxOverlayInfo.ActiveBoxOverlayClick ();
		}
	}
}
