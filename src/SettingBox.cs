/*
 * Settings popup. On show it sets up the support badge, the achievement button, the Facebook
 * buttons and head image, the name lock states, and the music and sound toggles. It also binds to
 * Facebook login/logout and picture changes so the buttons and head image follow later updates,
 * and OnHideEffectStart unbinds both. Update checks HopHelpshift each frame for the new-message
 * badge. The remaining public methods are handlers that open other panels, start Facebook login or
 * logout, or write audio settings to the user model.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingBox : PopupPanel
{
    public NameItem[] nameItems;
    public GameObject facebookDisconnectedButton;
    public GameObject facebookConnectedButton;
    public GameObject rateButton;
    public GameObject achievementButton;
    public Toggle musicToggle;
    public Toggle soundToggle;
    public Image userFacebookHeadImg;
    public Image userFacebookHeadImgMM;
    public Spine.Unity.SkeletonGraphic newSupportCautionAnim;

    private void Update()
    {
        // SetActive is called only when the badge state differs from the HopHelpshift flag. A null
        // instance counts as no new message.
        if ((HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage) != newSupportCautionAnim.gameObject.activeSelf)
        {
            newSupportCautionAnim.gameObject.SetActive(HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        newSupportCautionAnim.gameObject.SetActive(HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage);
        achievementButton.SetActive(QuabeRex.Singleton<UnitySocial>.Instance.Activeable);
        FacebookHelper.Instance.CheckDownloadPicture();
        RefreshFaceButtonsState(FacebookHelper.Instance.IsLoggedIn);
        QuabeRex.ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString(), OnFacebookLoginLogoutChanged);
        QuabeRex.ModelBinder.BindProp(ModelPropKey.Picture.ToString(), FaceBookIconDownloaded);
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        // Each name item shows its lock view or its unlock view, based on ObjectNameConfig for the
        // current user. This is checked only when the panel is shown.
        for (int i = 0; i < nameItems.Length; i++)
        {
            bool unlocked = ObjectNameConfig.Current.IsUnlocked(nameItems[i].name, user);
            nameItems[i].lockView.SetActive(!unlocked);
            nameItems[i].unlockView.SetActive(unlocked);
        }
        musicToggle.isOn = user.MusicEnabled;
        soundToggle.isOn = user.SoundEnabled;
        RefreshFacebookImg();
    }

    private void RefreshFacebookImg()
    {
        // Without an active helper or a login, both head images hide. Otherwise the user's picture
        // is shown, or headImgMM in its place when no picture is available.
        if (!FacebookHelper.Instance.isActiveAndEnabled)
        {
            userFacebookHeadImgMM.gameObject.SetActive(false);
            userFacebookHeadImg.gameObject.SetActive(false);
            return;
        }
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            userFacebookHeadImgMM.gameObject.SetActive(false);
            userFacebookHeadImg.gameObject.SetActive(false);
            return;
        }
        Sprite headImg = FacebookHelper.Instance.GetUserFacebookHeadImg();
        userFacebookHeadImg.sprite = headImg;
        userFacebookHeadImg.gameObject.SetActive(headImg != null);
        userFacebookHeadImgMM.gameObject.SetActive(headImg == null);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.FacebookLoginLogout.ToString(), OnFacebookLoginLogoutChanged);
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.Picture.ToString(), FaceBookIconDownloaded);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideSettingBox(this, PopupPanelCloseType.Close);
    }

    public void OnUserInfo()
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.escapeEvent = delegate
        {
        };
        // The alert text lists the user's devId and fbId on two lines.
        alertInfo.content = string.Format("DevId:{0}\nFBId:{1}", QuabeRex.Singleton<GameManager>.Instance.User.devId, QuabeRex.Singleton<GameManager>.Instance.User.fbId);
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserId, alertInfo, AlertType.Close);
    }

    public void OnAchievement()
    {
        QuabeRex.Singleton<UnitySocial>.Instance.ShowAchievementsUI();
    }

    public void OnChangeName(int index)
    {
        PopupPanelManager.Current.ShowInputNameBox(nameItems[index].name);
    }

    /// <summary>
    /// Takes object so the login/logout binding value can be passed straight through. That value is
    /// cast to bool, so it must be one.
    /// </summary>
    public void RefreshFaceButtonsState(object isLoggedIn)
    {
        if (!FacebookHelper.Instance.active)
        {
            facebookDisconnectedButton.SetActive(false);
            facebookConnectedButton.SetActive(false);
            return;
        }
        if ((bool)isLoggedIn)
        {
            facebookConnectedButton.SetActive(true);
            facebookDisconnectedButton.SetActive(false);
        }
        else
        {
			// A ShowEntry tracking call is made each time the connect button is shown.
			Tracker.Instance.StartFbLogin(SocialTrackSource.SettingPanel, FBLoginTrackAction.ShowEntry);
            facebookConnectedButton.SetActive(false);
            facebookDisconnectedButton.SetActive(true);
        }
    }

    public void ConnectFaceBook()
    {
        Tracker.Instance.StartFbLogin(SocialTrackSource.SettingPanel, FBLoginTrackAction.ClickEntry);
        // The overlay shown here is hidden by OnFacebookLoginLogoutChanged when the login state
        // changes.
        if (QuabeRex.Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice())
        {
			ConnectingServerCanvas.instance.Show ();
			FacebookHelper.Instance.LogIn (SocialTrackSource.SettingPanel, true);
        }
    }
    public void OnFacebookLoginLogoutChanged(object changeValue)
    {
		ConnectingServerCanvas.instance.Hide ();
        RefreshFaceButtonsState(changeValue);
        RefreshFacebookImg();
    }

    public void DisConnectFaceBook()
    {
        FacebookHelper.Instance.LogOut(FBLogoutSource.SettingBox);
    }

    public void OnRate()
    {
		PopupPanelManager.Current.ShowEvaluationBox();
    }

    public void OnMusic(bool value)
    {
        // Reads the toggle's isOn instead of the value argument.
        QuabeRex.Singleton<GameManager>.Instance.User.MusicEnabled = musicToggle.isOn;
    }

    public void OnSound(bool value)
    {
        QuabeRex.Singleton<GameManager>.Instance.User.SoundEnabled = soundToggle.isOn;
    }

    private void FaceBookIconDownloaded(object changeValue)
    {
        if (!FacebookHelper.Instance.isActiveAndEnabled || !FacebookHelper.Instance.IsLoggedIn)
        {
            return;
        }
        // The picture binding passes the fbId whose picture arrived. The head image updates only
        // when that fbId is the current user's and the panel is active.
        if (string.IsNullOrEmpty(QuabeRex.Singleton<GameManager>.Instance.User.fbId) || !gameObject.activeSelf)
        {
            return;
        }
        string updatedFbid = (string)changeValue;
        if (updatedFbid == QuabeRex.Singleton<GameManager>.Instance.User.fbId)
        {
            var headImg = FacebookHelper.Instance.GetUserFacebookHeadImg();
            userFacebookHeadImg.sprite = headImg;
            userFacebookHeadImg.gameObject.SetActive(headImg != null);
            userFacebookHeadImgMM.gameObject.SetActive(headImg == null);
        }
    }

    public void OnSupport()
    {
        if (HopHelpshift.Instance == null)
        {
            // With no HopHelpshift instance, an error is logged and nothing opens.
            Debug.LogError("HopHelpshift instance is null");
            return;
        }
        if (HopHelpshift.Instance.hasNewMessage)
        {
            HopHelpshift.Instance.ShowConversation();
        }
        else
        {
            HopHelpshift.Instance.ShowFAQs();
        }
    }
}
