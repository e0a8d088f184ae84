/*
 * Positions a UI bubble over a world-space target each frame and runs it through an optional
 * delay, a visible phase and a timed hide. Update drives the whole cycle. A null target, or the
 * base HideAnim when the show time runs out, sets IsActive to false; that resets the timers and
 * pause flag, deactivates the object and destroys it unless isCache is set. While shown,
 * UpdatePosition maps the target into canvas units plus _offset. UpdateBackgroundImagePosition
 * then keeps the background image inside the canvas padding when _usePadding is on. Subclasses set
 * _delayTime and _showTime and override ShowAnim and HideAnim.
 */
using UnityEngine;

using UnityEngine.UI;

[ExecuteInEditMode]
public class Bubble<T> : MonoBehaviour where T : Bubble<T>
{	
	public GameObject content;		// 渐隐所在 gameObject
	public GameObject target;
	[SerializeField]
	protected Vector2 _offset;		// 相对于 target 的偏移

	protected RectTransform _rectTransform;			// 自己的 RectTransformer
	protected RectTransform _backgroundImageRectTransform; 		// 背景图的 RectTransformer
	
	/// <summary>
	/// A value of -1 means no delay is pending; Update counts it down only while it is above zero.
	/// </summary>
	protected float _delayTime = -1;	// 延迟时间
	/// <summary>
	/// A value of -1 means no timed hide; Update counts it down only after any delay has ended.
	/// </summary>
	protected float _showTime = -1;		// 显示时间
	protected bool _usePadding;			//移动出屏幕闲置空间
	
	public bool isCache = true;		// 缓存
	
	private Vector2 _backgroundImagePositionBak;
	
	/// <summary>
	/// Compares the horizontal centre of the background image, in canvas units (bubble position
	/// plus background position plus half its width), with the target's canvas x.
	/// </summary>
	public bool IsBackgroundImageOnLeftOfTarget {
		get {
			return
				(_rectTransform.anchoredPosition.x + _backgroundImageRectTransform.anchoredPosition.x + _backgroundImageRectTransform.sizeDelta.x / 2) < TargetScreenPosition.x;
			
		}
	}
	
	private Vector2 TargetScreenPosition {
		get {
			// Viewport coordinates run 0 to 1 from the bottom-left, so scaling by the canvas rect
			// gives canvas units; for example x 0.25 on an 800-wide canvas becomes 200, and depth
			// is dropped.
			Vector3 viewportPos = Camera.main.WorldToViewportPoint (target.transform.position);
			viewportPos.z = 0;
			Rect rect = BubbleExtension.canvasRectTransform.rect;                    
			viewportPos.x *= rect.width;
			viewportPos.y *= rect.height;
			
			return viewportPos;
		}
	}

	public Vector2 DirectionToTarget { 
		get {  
			// Centre of the background image in canvas units, from the two anchored positions plus
			// half the background size.
			Vector2 screenPosition =
				(_backgroundImageRectTransform.anchoredPosition + _rectTransform.anchoredPosition + _backgroundImageRectTransform.sizeDelta / 2)
				;
			return TargetScreenPosition - screenPosition;
		} 
	}
	
	private bool _isActive;
	protected bool IsActive {
		get {
			return _isActive;
		}
		set {
			// The setter acts only on a real change, so repeated assignments don't reset timers or
			// destroy the object twice.
			if (_isActive != value) {
				_isActive = value;

				// Init
				_delayTime = -1f;
				_showTime = -1f;
				_pause = false;
				
				gameObject.SetActive (_isActive);
				
				// Destory When Finish
				if (!_isActive) {
					// With isCache off, hiding destroys the bubble, so callers must not keep using
					// it afterwards.
					if (!isCache) {
						Destroy (gameObject);
					}
				}
			}
		}
	}
	
	// Pause
	bool _pause;
	public virtual void PauseOrResume (bool pause)
	{
		// Requests are ignored while inactive, and every change of IsActive clears the flag again.
		if (IsActive && _pause != pause) {
			_pause = pause;
		}
	}
	
	// Awake
	protected virtual void Awake ()
	{
		_rectTransform = GetComponent<RectTransform> ();
		// Requires a child named "BackgroundImage" directly under content; Find returns null
		// otherwise and the GetComponent call throws.
		_backgroundImageRectTransform = content.transform.Find ("BackgroundImage").GetComponent<RectTransform> ();
		
		// The layout position is saved once and reused as the base every frame, so clamping never
		// accumulates.
		_backgroundImagePositionBak = _backgroundImageRectTransform.anchoredPosition;
	}
	
	// Update
	protected virtual void Update ()
	{
		// A missing or destroyed target ends the bubble.
		if (target == null) {
			IsActive = false;
			return;
		}
		
		// Pausing hides only the content and returns before the timers, so both stay frozen.
		if (_pause) {
			content.gameObject.SetActive (false);
			return;
		}
		
		// Delay Time
		if (_delayTime > 0) {
			// For example, with 0.5 s of delay and 0.2 s frames the bubble stays hidden for two
			// frames; on the third the value reaches -0.1, ShowAnim runs and the content appears
			// in that same frame.
			_delayTime -= Time.deltaTime;
			if (_delayTime > 0) {
				content.gameObject.SetActive (false);
				return;
			} else {
				ShowAnim ();
			}
		}

		// Update Views If Active
		content.gameObject.SetActive (true);
		UpdateViews ();
		
		// Show Time
		if (_showTime > 0) {
			_showTime -= Time.deltaTime;
			// The value is reset to -1 so HideAnim fires only once per timed show.
			if (_showTime <= 0) {
				_showTime = -1f;
				HideAnim ();
			}
		}
	}
	
	/// <summary>
	/// Updates the views while active
	/// </summary>
	protected virtual void UpdateViews ()
	{
		UpdatePosition ();		// 更新位置。
		UpdateBackgroundImagePosition ();	// 更新背景图 Position。
	}

	private void UpdatePosition ()
	{
		_rectTransform.anchoredPosition = TargetScreenPosition + _offset;
	}

	private void UpdateBackgroundImagePosition ()
	{
		// Works in canvas space: the absolute background position is the bubble position plus the
		// saved offset; it is clamped, then turned back into an offset from the bubble.
		Vector2 pos = _rectTransform.anchoredPosition + _backgroundImagePositionBak;
		if (_usePadding) {
			// Keeps the image's anchored corner inside the padded canvas; for example, with canvas
			// width 800, right padding 20 and image width 200, x can be at most 580.
			pos.x = Mathf.Clamp (pos.x, BubbleExtension.padding.left, BubbleExtension.canvasRectTransform.sizeDelta.x - BubbleExtension.padding.right - _backgroundImageRectTransform.sizeDelta.x);
			pos.y = Mathf.Clamp (pos.y, BubbleExtension.padding.bottom, BubbleExtension.canvasRectTransform.sizeDelta.y - BubbleExtension.padding.top - _backgroundImageRectTransform.sizeDelta.y);	
		}
		_backgroundImageRectTransform.anchoredPosition = pos - _rectTransform.anchoredPosition;
	}
	
	/// <summary>
	/// Shows this bubble
	/// </summary>
	protected virtual void ShowAnim ()
	{
	}
	
	/// <summary>
	/// Hides this bubble
	/// </summary>
	protected virtual void HideAnim ()
	{
		// The base version deactivates at once through IsActive, which also clears the timers and
		// the pause flag.
		IsActive = false;
	}
	
	/// <summary>
	/// Stop this bubble
	/// </summary>
	public virtual void Stop ()
	{
		HideAnim ();
	}
}
