/*
 * Runs the overlay shown while visiting another player's map: it fills in the host's name and
 * avatar, shows an add-friend button only for random visits, and broadcasts active on Show and
 * inactive on leaving. When an indicator raises FoundUnlockSkinEvent, the found skin is unlocked
 * for the local user and an unlock panel shows its icon and name.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class MapUIVisit : MapUIBase 
{
    public static string FoundUnlockSkinEvent = "MapUIVisitFoundUnlockSkinEvent";
    public static string ActiveUpdateEvent = "MapUIVisitActiveUpdateEvent";
    public Text userName;
    public HeadIcon userIcon;
	
	public UIElementEffect unlockView;
	public Image unlockIcon;
	public UITextLanguage unlockDes;

    public GameObject addFriendButton;

    protected override void Awake()
    {
        base.Awake();
        EventManager.RegisterEvent<string>(FoundUnlockSkinEvent, FoundUnlockSkin);
    }

    protected override void OnDestroy()
    {
        EventManager.UnregisterEvent<string>(FoundUnlockSkinEvent, FoundUnlockSkin);
        base.OnDestroy();
    }
	
	public override void Show ()
	{
		base.Show ();
		userIcon.SetFaceBookId(HopEnvController.Current.VisitFbId, HopEnvController.Current.VisitAvatarId);
        VisitFriendType type = HopEnvController.Current.VisitFriendType;
        addFriendButton.SetActive(type == VisitFriendType.ServerRandom || type == VisitFriendType.LocalRandom);

        string name = HopEnvController.Current.VisitFbName;
        // An empty visit name falls back to the map user's player name.
        if(string.IsNullOrEmpty(name))
        {
            name = MapManager.Current.User.PlayerName;
        }
        userName.text = name;
		EventManager.ExecuteEvent<bool>(MapUIVisit.ActiveUpdateEvent, true);
	}
	
	public void FoundUnlockSkin(string id)
	{
		// Status and item come from the map's user, while the unlock is recorded on the game
		// manager's user with Visit as its source.
		SkinStatus skinStatus = MapManager.Current.User.GetSkinStatus(id);
		SkinItem item = SkinConfig.Current.GetItem(id, skinStatus.CurrSkin);
		unlockDes._arg = item.Name;
		unlockDes.Refresh();
		unlockIcon.sprite = AssetUtility.CreateSkinImage(item.icon);
		GameManager.Instance.User.GetSkinStatus(id).UnlockSkin(skinStatus.CurrSkin, TrackGotSource.Visit, true);
        Singleton<UnitySocial>.Instance.TryGotVisitUnlockSkinAchievement(id);
        unlockView.ShowAnim();
	}
	
	public void OnBackClick()
	{
        SoundManager.Instance.ButtonOff();
        EventManager.ExecuteEvent<bool>(MapUIVisit.ActiveUpdateEvent, false);
        HopEnvController.Current.FinishedVisit();
	}

    public void OnAddClick()
    {
        Tracker.Instance.AddFriends(AddFriendSource.RandomVisitAddButton, SocialAction.Send);
        GameServerHelper.Instance.RequestFriend(HopEnvController.Current.VisitId);
        // The button stays hidden after one request until the next Show decides again.
        addFriendButton.SetActive(false);
        PromptInfo.Current.ShowPrompt(LangConfig.Current.GetLangByKey("AddFriendSendedToast", null, null), 1.5f);
    }

}
