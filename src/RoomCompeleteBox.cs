using UnityEngine;
using System;
using System.Collections;
using QuabeRex;
using UnityEngine.UI;

public class RoomCompeleteBox : PopupPanel, UICacheInfo
{
	public const string ROOM_COMPELETE_BOX_COLOSED = "ROOM_COMPELETE_BOX_COLOSED";
	public GameObject share;
	public GameObject close;
	public RawImage showScreenShot;

	public static Texture2D screenShot;

	public Image blurBg;
	public RawImage screenShotImg;
	Material _blurMaterial;
	string uploadedImageUrl;

	private string _areaName = string .Empty;

	public RectTransform _charactor;


	UIHolderType UICacheInfo.HolderType()
	{
		return UIHolderType.Box;
	}

	bool UICacheInfo.GlobalCache()
	{
		return false;
	}

	GameObject UICacheInfo.CacheGameObject()
	{
		return this.gameObject;
	}

	public static RoomCompeleteBox Current
	{
		get
		{
			return UIManager.Instance.GetCacheGameObject<RoomCompeleteBox>();
		}
	}

	protected override void Awake()
	{
		if (!UIManager.Instance.AddCacheGameObject<RoomCompeleteBox>(this))
			return;
			
		base.Awake();
		Vector2 size = screenShotImg.rectTransform.sizeDelta;
		size.y= size.x * Screen.height/Screen.width;
		screenShotImg.rectTransform.sizeDelta = size;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
		{			
			_areaName = _popupPanelAnimInfo.data.ToString();
		}



		float max = (16 / 9.0f);
		float min = (4 / 3.0f);

		float aspect = Screen.width * 1.0f / Screen.height;
		float s = 1 + (max - aspect) / (max - min) * 0.2f;

		_charactor.localScale = new Vector3(s, s, 1);

		RectTransform imgRect = screenShotImg.GetComponent<RectTransform>();
		Vector2 size = imgRect.sizeDelta;
		size.y= size.x * Screen.height/Screen.width;
		imgRect.sizeDelta = size;

		screenShotImg.texture = screenShot;
		uploadedImageUrl = null;
		if(!FacebookHelper.Instance.IsLoggedIn)
			Tracker.Instance.StartFbLogin(SocialTrackSource.RoomCompletePanel , FBLoginTrackAction.ShowEntry);	


	}

	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		GetComponent<Animator>().SetTrigger("Hide");
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		StartCoroutine(CaptureScreenAtPosRoutine());
	}

	protected override void OnHideEffectDone()
	{
		base.OnHideEffectDone();
		screenShotImg.texture = null;
		UnityEngine.Object.Destroy(screenShot);
		screenShot = null;
		_screenshot = null;

		EventManager.ExecuteEvent(ROOM_COMPELETE_BOX_COLOSED);
	}

	public override bool CanEscape()
	{
		if(!base.CanEscape())
			return false;

		OnClose();
		return true;
	}

	public void OnShare()
	{
		if(!FacebookHelper.Instance.IsLoggedIn)
			Tracker.Instance.StartFbLogin(SocialTrackSource.RoomCompletePanel , FBLoginTrackAction.ClickEntry);
		if(!NetworkStatus.Instance.IsConnectivityWithFailedNotice())
			return;

		if (_screenshot == null)
			return;

		Tracker.Instance.Share(SocialTrackSource.RoomCompletePanel, ShareAction.ShowEntry);

		if(!FacebookHelper.Instance.IsLoggedIn)
		{
			ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString() , OnLogin);
			FacebookHelper.Instance.LogIn(SocialTrackSource.RoomCompletePanel, false);
			return;
		}

		UploadImage();
	}

	void OnLogin(object changeValue)
	{
		ModelBinder.UnbindProp(ModelPropKey.FacebookLoginLogout.ToString() , OnLogin);
		if(!isActiveAndEnabled)
			return;

		
		if(FacebookHelper.Instance.IsLoggedIn)
			UploadImage();
	
	}

	void UploadImage()
	{
		string title = string.Empty;
		string content = string.Empty;
		if(!string.IsNullOrEmpty(_areaName))
		{
			title = LangConfig.Current.GetLangByKey("FB.share.areaComplete.Title").Replace("[room]", _areaName);
			content = LangConfig.Current.GetLangByKey("FB.share.areaComplete.Description").Replace("[room]", _areaName);

			title = title + " " + content;
		}


		FacebookHelper.Instance.UpLoadImage(_screenshot, SocialTrackSource.RoomCompletePanel, title, (string url) => 
		{ 
			uploadedImageUrl = url;
			if(string.IsNullOrEmpty(uploadedImageUrl))
			{
				AlertInfo info = new AlertInfo();
				info.content = LangConfig.Current.GetLangByKey("notice.fb.connectFailed");
				PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_FBFailed, info, AlertType.Close);
			}
			else
			{
				Tracker.Instance.Share(SocialTrackSource.RoomCompletePanel, ShareAction.ShareSucc);
				OnClose();

			}



		});
	}

	public void OnClose()
	{
		if(IsShowOrHide())
			return;
		PopupPanelManager.Current.HideRoomCompeleteBox(this);
	}

	public IEnumerator TakeScreenShot()
	{
		Camera cam = Camera.main;
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
		cam.targetTexture = rt;
		yield return new WaitForEndOfFrame();//We should only read the screen after all rendering is complete

		int width=Screen.width;
		int height=Screen.height;

		// Create a texture the size of the screen, RGB24 format
		Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		RenderTexture prevActive = RenderTexture.active;
		RenderTexture.active = rt;
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		RenderTexture.active = prevActive;
		cam.targetTexture = null;
		rt.Release();
		Destroy(rt);
		// Encode texture into PNG
		Destroy(tex);
		_screenshot = tex.EncodeToPNG();
	}

	public IEnumerator CaptureScreenAtPosRoutine()
	{		
		RenderTexture rtFull = RenderTexture.GetTemporary(Screen.width, Screen.height);
		rtFull.isPowerOfTwo=false;

		Camera _camera = Camera.main;
		_camera.targetTexture = rtFull;

		share.SetActive(false);
		close.SetActive(false);

		yield return new WaitForEndOfFrame ();

		share.SetActive(true);
		close.SetActive(true);

		RenderTexture currentActiveRT = RenderTexture.active;
		RenderTexture.active = rtFull;

		Texture2D regionTex = new Texture2D(rtFull.width, rtFull.height, TextureFormat.RGB24, false);
		regionTex.ReadPixels(new Rect(0.0f, 0.0f, regionTex.width, regionTex.height), 0, 0);

		regionTex.Apply();

		_screenshot = regionTex.EncodeToJPG();

		RenderTexture.active = currentActiveRT;
		_camera.targetTexture = null;
		RenderTexture.ReleaseTemporary(rtFull);

		DestroyImmediate(regionTex);

	}

	private byte[] _screenshot;
	
	
	void Update ()//this method is for android back key
	{
		if(ConnectingServerCanvas.instance.IsShowing)
			return;
		if (IsShowOrHide())
			return;

		#if UNITY_ANDROID || UNITY_STANDALONE || UNITY_EDITOR
				if(Input.GetKeyUp (KeyCode.Escape))
				{
					OnClose();
				}
		#endif
	}
}
