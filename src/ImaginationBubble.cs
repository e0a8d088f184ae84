/*
 * Image bubble that loads a sprite by name from the Resources folder ImaginationBubble, sets how
 * long it shows, and starts the show at once if there is no delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImaginationBubble : Bubble<ImaginationBubble>
{
	Image _image;

	[SerializeField]
	[Tooltip("Dislay duration used when autoStop is toggled.")]
	float _duration = 1f;

	public void Image(float delayTime,string spriteName, bool autoStop,bool usePadding)
	{
		_image.overrideSprite = UnityEngine.Resources.Load<Sprite>("ImaginationBubble/" + spriteName);
		IsActive = true;
		_delayTime = delayTime;
		_usePadding = usePadding;
		if(autoStop)
		{
			_showTime = _duration;
		} else {
			_showTime = -1;
		}
		if (_delayTime <= 0)
		{
			ShowAnim ();
		}
		Update ();
	}

	protected override void Awake ()
	{
		base.Awake ();
		// The image is found under content here, so Image must not be called before Awake has run.
		_image = content.transform.Find("BackgroundImage/ImaginationImage").GetComponent<Image>();
	}
}
