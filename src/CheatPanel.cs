/*
 * Builds a debug popup of cheat buttons and runs the action each button names. When the panel's
 * show effect starts, OnShowEffectStart fills the info texts and calls showContent. showContent
 * clears the bg container and adds one button per label from commonFun, plus the list for the
 * current scene: level, map, or otherwise launch. createButton wires every button to
 * onButtonClick, which switches on the button's label text, so each label constant is both the
 * caption and the dispatch key, and many actions read the shared _inputField as their argument.
 * Start and Update separately keep a ticking server clock and an editable user clock, anchored in
 * static fields so their values outlive the panel.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Net;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using Facebook.Unity;
using Google.GData.Spreadsheets;
using Google.GData.Client;
using Fabric.Crashlytics;
using UnityEngine.Events;


public class CheatPanel : PopupPanel
{
	/// <summary>
	/// Each constant is a button caption and also a case label in onButtonClick. Renaming one
	/// changes both the shown text and the match, and the values must stay distinct.
	/// </summary>
	private const string SIMPLE_HTTP_SERVER = "Simple HTTP Server";
	private const string FABRIC_C_SHARP_CRASH = "Fabric C-Sharp Crash";
	private const string FABRIC_PLATFORM_CRASH = "Fabric Platfom Crash";
	private const string CHANGE_RESOLUTION = "Change Resolution";
	private const string DELETE_DOWNLOADED_ASSETS = "Delete Downloaded Assets";
	private const string SIM_ALWAYS_WIN = "Sim Play Alway Win";
	private const string SIM_NORMAL = "Sim play";
	private const string SIM_STOP = "Sim Stop";
	private const string SIM_NEXT_LEVEL = "Sim Change Goto Next Level";
	private const string CLOSE_CHEAT = "Close Cheat";
	private const string CHANGE_CHEAT_VIEW_ACTIVE = "Change Cheat View Active";
	private const string CHANGE_CHEAT_INFO_ACTIVE = "Change Cheat Info Active";
	private const string CHANGE_SERVER = "Change Server";
	private const string SYNC_USER_DATA = "Sync User Data";
	private const string SYNC_USER_FULL_PULL = "Sync User Data Full Pull";
	private const string RESET_USER_DATA_LOCAL = "Reset Local User Data";
	private const string CHECK_MultiLang = "Check Multi Lang";
	private const string CHECK_MAPCONFIG = "Check Map Config";
	private const string SPEED_UP = "SPEED_UP";
	private const string SPEED_DOWN = "SPEED_DOWN";
	private const string ADD_STAR = "+50 Star";
	private const string RESET_STAR = "Reset Star";
	private const string ADD_CASH = "+10000 Cash";
	private const string RESET_CASH = "Reset Cash";
	private const string ADD_LIFE = "+1 Life";
	private const string MINUS_LIFE = "-1 Life";
	private const string ADD_STRIPE = "+ Start Stripe";
	private const string RESET_STRIPE = "Reset Start Stripe";
	private const string ADD_SQUARE = "+ Start Square";
	private const string RESET_SQUARE = "Reset Start Square";
	private const string ADD_COLOR = "+ Start Color Bomb";
	private const string RESET_COLOR = "Reset Start Color Bomb";
	private const string ADD_SPOON = "+ Spoon";
	private const string RESET_SPOON = "Reset Spoon";
	private const string UNLOCK_LV = "Unlock Level";
	private const string PLAY_LEVEL = "Play Level";
	private const string CHANGE_TUTOR_ENABLE = "Change Tutor Enable";
	private const string CHANGE_TUTOR_REPEAT = "Change Tutor Repeat";
	private const string SET_TUTO = "Set Tutor Step";
	private const string CHECK_TUTOR_IMAGE = "Check Tutor Images";
	private const string CUTSCENE_TUTOR_COMPLETE = "Cutscene Tutor Complete";
	private const string CHECK_LANG_CONFIG = "Check Show Lang";
	private const string SET_GROUP = "Set Group ID";
	private const string SET_SEED = "Set Seed";
	private const string FINISH_TASK = "Finish Task";
	private const string CHANGE_CONTROL_CHARACTOR_MOVE = "Change Control Charactor Move";
	private const string CHANGE_CONTROL_CHARACTOR = "Change Control Charactor";
	private const string RESET_GIFT_INDEX = "Reset Gift Index";
	private const string SET_MOVES = "Set Moves";
	private const string NOTIVE_SWAP = "Notive Swap";
	private const string SHUFFLE = "Shuflle";
	private const string RESTART_CURRENT_LEVEL = "Restart Level";
	private const string WIN_GAME = "win game";
	private const string SHOW_JAM_WIN = "Show jamming win";
	private const string SHOW_CELL_DIRECTION = "Show Directions";
	private const string SHOW_MULTIDROP_INFO = "Show MultiDropInfo";
	private const string CHANGE_UNLIMITED_ENERGY_TIME = "Unlimited Energy Time";
	private const string HOP_MODE = "HOP Mode";
	private const string CHANGE_VIEW_ALL_SKINS = "Change View All Skins";
	private const string VID_VISIT = "Visit UID";
	private const string REMOVE_DEFAULT_BIRD = "Remove Default Bird";
	private const string SIM_ROOM_COMPLETE = "SIM ROOM COMPLETE";
	private const string SET_WISHING_TREE_TAPS_COUTN = "Tree Taps Count";
	private const string TEST_NOTI = "Test Notification";
	private const string SET_LANGUAGE = "Set Language";
	private const string SHOW_ACHIVEMENT = "Show Achivement";
	private const string HIDE_GRASS = "Hide Grass";
	private const string Show_ADS = "Show Ads";
	private const string USE_DIY_GAME_SERVER = "Use Diy Game Server";
	private const string CHANGE_SKIN_PLAY_ANIM = "Change Skin Play Anim"; 
	
	/// <summary>
	/// These four captions carry Unity rich-text color tags inside the string itself. The switch
	/// compares the raw Text.text, so the tags are part of the key and must match exactly.
	/// </summary>
	private const string ASSIGN_BIRD_TYPE = "<color=#5B6674FF>Assign Bird Type</color>";
	private const string CHANGE_MAXOPENLEVEL = "<color=#8B3232FF>Change Max Open Level</color>";
	private const string ADDLOCALMAIL = "<color=#8B4232FF>add local mail</color>";
	private const string SET_GIFT_CD = "<color=#8B4242FF>Set Gift CD</color>";

	/// <summary>
	/// -28800 seconds is minus eight hours. GetTimeStringAmarican adds it to show a UTC epoch count
	/// in that zone, and the set-time handler subtracts it to turn typed zone time back into UTC
	/// epoch seconds.
	/// </summary>
	private const int TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS = -28800;

	/// <summary>
	/// Each clock is stored as a server second count plus the Time.realtimeSinceStartup moment it
	/// was received, and its current value is the count plus the seconds elapsed since then. They
	/// are static so a reopened panel shows the clock without asking the server again. -1 in either
	/// field means unknown, which stops Update and the set button from using it.
	/// </summary>
	private static float realTimeBeginPoint = -1;
	private static float userTimeBeginPoint = -1;
    private static int realtimeSeconds = -1;
	private static int userTimeSeconds = -1;

	/// <summary>
	/// Labels shown on every screen; showContent always adds these before the scene list.
	/// </summary>
	private string[] commonFun = new string[]{SET_GROUP, SET_SEED, HOP_MODE, UNLOCK_LV, FINISH_TASK, PLAY_LEVEL, SPEED_UP, SPEED_DOWN, ADD_CASH, RESET_CASH, ADD_STAR, RESET_STAR, ADD_LIFE, MINUS_LIFE, SYNC_USER_DATA, SYNC_USER_FULL_PULL, CHANGE_RESOLUTION, SIMPLE_HTTP_SERVER, CHANGE_CHEAT_VIEW_ACTIVE, CHANGE_CHEAT_INFO_ACTIVE };
	/// <summary>
	/// Shown when neither the level scene nor the map scene is active.
	/// </summary>
	private string[] launchFun = new string[] { CLOSE_CHEAT, CHANGE_TUTOR_ENABLE, CHANGE_TUTOR_REPEAT, SET_TUTO, CHANGE_SERVER, CHECK_LANG_CONFIG, CHECK_TUTOR_IMAGE, 
		CUTSCENE_TUTOR_COMPLETE, CHECK_MultiLang, CHECK_MAPCONFIG, DELETE_DOWNLOADED_ASSETS, RESET_USER_DATA_LOCAL, TEST_NOTI, SET_LANGUAGE, Show_ADS, SHOW_ACHIVEMENT, CHANGE_MAXOPENLEVEL, 
		FABRIC_C_SHARP_CRASH, FABRIC_PLATFORM_CRASH, USE_DIY_GAME_SERVER};

	/// <summary>
	/// Map-scene labels. A label listed both here and in launchFun still appears once per screen,
	/// because only one scene list is shown at a time.
	/// </summary>
	private string[] mapFun = new string[]{ADD_STRIPE, RESET_STRIPE, ADD_SQUARE, RESET_SQUARE, ADD_COLOR, RESET_COLOR,CHANGE_CONTROL_CHARACTOR_MOVE, CHANGE_CONTROL_CHARACTOR, 
		RESET_GIFT_INDEX, CHANGE_UNLIMITED_ENERGY_TIME, SIM_ROOM_COMPLETE, CHANGE_VIEW_ALL_SKINS, SET_WISHING_TREE_TAPS_COUTN, VID_VISIT, SET_LANGUAGE, Show_ADS, 
		SHOW_ACHIVEMENT, HIDE_GRASS, REMOVE_DEFAULT_BIRD, ASSIGN_BIRD_TYPE,  CHANGE_SKIN_PLAY_ANIM, ADDLOCALMAIL, SET_GIFT_CD};

    /// <summary>
    /// Level-scene labels; most of their actions go through LevelController.Current.
    /// </summary>
    private string[] sceneFun = new string[] { SIM_ALWAYS_WIN, SIM_NORMAL, SIM_STOP, SIM_NEXT_LEVEL, ADD_SPOON, RESET_SPOON, SET_MOVES, RESTART_CURRENT_LEVEL, SHUFFLE, NOTIVE_SWAP, SHOW_JAM_WIN, WIN_GAME, SHOW_CELL_DIRECTION, SHOW_MULTIDROP_INFO };

    /// <summary>
    /// Container that receives the generated buttons; clearBg empties it before every refill.
    /// </summary>
    [SerializeField]
	private Transform bg;

	public static bool cheatMove = false;
	public static bool isOutPutFile = false;

	private static bool checkMultiLangAuto = false;

	public static bool changeSkinPlayAnim = false;
	public static string diyGameServerURL = string.Empty;

	public static string langCode = string.Empty;


	public InputField _inputField;
	public Text _userId;
	public Text _groupId;
	public Text _seedId;
	public Text gameServerUrl;
	public Text levelInfoText;
	public Text commonText;

	public Text timeText;
	public InputField userTimeText;
	public Button userTimeSetButton;

	public static int wishingTapsCount = -1;

	/// <summary>
	/// Dictionary enumerators are structs, so this copy is kept in a field and passed by ref to
	/// GetData, which lets each CHECK_LANG_CONFIG click advance it. OnShowEffectStart restarts it
	/// from DataDefaultEnum every time the panel is shown.
	/// </summary>
	private Dictionary<string,MTJSONObject>.Enumerator langConfKeyEnum;	
	/// <summary>
	/// Created on the first SIMPLE_HTTP_SERVER click and reused afterwards; OnClose stops it.
	/// </summary>
	private SimpleHTTPServer _httpServer;

	public CheatPanel() : base()
	{
	}
	
	/// <summary>
	/// Escape closes the panel through OnClose, but only when the base class allows escaping.
	/// </summary>
	public override bool CanEscape()
	{
		if (! base.CanEscape())
			return false;
			
		OnClose();
		return true;
	}

	void Start()
	{
		// Lets the group text render the color tags that OnShowEffectStart writes into it.
		_groupId.supportRichText = true;

		SetCheatTime();
	}

	/// <summary>
	/// Wires the user-time field and button, then starts both clocks. Each clock is requested from
	/// GameServerHelper only while its static value is still -1.
	/// </summary>
	void SetCheatTime()
	{		
		// Update copies the placeholder into the empty field when it gains focus. If editing ends
		// with that text unchanged, clearing it lets the placeholder keep ticking.
		userTimeText.onEndEdit.AddListener(delegate(string _) {
			if (userTimeBeginPoint == -1 || userTimeSeconds == -1)
				return;

			if (userTimeText.text == userTimeText.placeholder.GetComponent<Text>().text)
				userTimeText.text = string.Empty;
		});

		userTimeSetButton.onClick.AddListener(delegate {
			if (userTimeBeginPoint == -1 || userTimeSeconds == -1)
				return;

			try{
				// DateTime.Parse throws FormatException on unreadable text, which the catch below
				// answers by clearing the field. Example: typing 1970/01/01 08:00:00 gives t =
				// 28800 seconds, so secondsSinceEpoch = 28800 + 28800 = 57600, which
				// GetTimeStringAmarican shows again as 08:00:00.
				TimeSpan t = DateTime.Parse(userTimeText.text) - new DateTime(1970, 1, 1);
            	int secondsSinceEpoch = (int)t.TotalSeconds - TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS;

				// Current server real time is the anchored count plus the seconds since it was
				// received. The offset sent is how far the requested user time lies from it; e.g.
				// 57600 requested against 50000 now gives 7600.
				int uptimeFromBeginPoint = realtimeSeconds + (int)(Time.realtimeSinceStartup - realTimeBeginPoint);
				int offset = secondsSinceEpoch - uptimeFromBeginPoint;
				GameServerHelper.Instance.SetUserTimeOffset(offset, (www) => {
					// Unity's overloaded equality makes a destroyed panel compare equal to null,
					// so callbacks arriving after the panel closed stop here instead of touching
					// destroyed UI.
					if (this == null)
						return;

					userTimeText.text = string.Empty;
					// The reply body is the new user time in seconds and becomes the new anchor.
					// An error or a non-integer body resets both fields to -1 and shows the error
					// as the placeholder.
					if (string.IsNullOrEmpty(www.error) && int.TryParse(www.text, out userTimeSeconds))
					{
						userTimeBeginPoint = Time.realtimeSinceStartup;
						RefreshUsertime(userTimeSeconds);
					}
					else
					{
						userTimeSeconds = -1;
						userTimeBeginPoint = -1;
						userTimeText.placeholder.GetComponent<Text>().text = www.error;
					}
				});
			}catch(FormatException){
				userTimeText.text = string.Empty;
			}
		});

		// With no cached server time, the panel shows -1 and fetches it. Otherwise it prints the
		// cached count, which Update replaces with the elapsed-adjusted value on the next frame.
		if (realtimeSeconds == -1)
		{
			timeText.text = "Time:-1";
			GameServerHelper.Instance.GetRealTime((www) => {
				if (this == null)
					return;

				if (string.IsNullOrEmpty(www.error) && int.TryParse(www.text, out realtimeSeconds))
				{
					realTimeBeginPoint = Time.realtimeSinceStartup;
					RefreshTime(realtimeSeconds);
				}
				else
				{
					realTimeBeginPoint = -1;
					realtimeSeconds = -1;
					timeText.text = "Time:" + www.error;
				}
			});
		}
		else
		{
			timeText.text = GetTimeStringAmarican(realtimeSeconds);
		}

		// The user clock follows the same pattern. Its text lives in the field's placeholder so
		// the user can type over it.
		if (userTimeSeconds == -1)
		{
			userTimeText.placeholder.GetComponent<Text>().text = "-1";

			GameServerHelper.Instance.GetUserTime((www) => {
				if (this == null)
					return;

				if (string.IsNullOrEmpty(www.error) && int.TryParse(www.text, out userTimeSeconds))
				{
					userTimeBeginPoint = Time.realtimeSinceStartup;
					RefreshUsertime(userTimeSeconds);
				}
				else
				{
					userTimeSeconds = -1;
					userTimeBeginPoint = -1;
					userTimeText.placeholder.GetComponent<Text>().text = www.error;
				}	
			});
		}
		else
		{
			RefreshUsertime(userTimeSeconds);
		}
	}

	/// <summary>
	/// Converts UTC epoch seconds into the -28800 second zone; e.g. 28800 becomes 1970/01/01
	/// 00:00:00.
	/// </summary>
	string GetTimeStringAmarican(int seconds)
	{
		DateTime days = new DateTime(1970, 1, 1).AddSeconds(seconds + TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS);
		return days.ToString("yyyy/MM/dd HH:mm:ss");
	}

	void RefreshTime(int time)
	{
		timeText.text = "Time:" + GetTimeStringAmarican(time);
	}

	void RefreshUsertime(int time)
	{
		userTimeText.placeholder.GetComponent<Text>().text = GetTimeStringAmarican(time);
	}

	void Update()
	{
		// Each frame, both clocks advance by the whole seconds elapsed since their anchors. The
		// int cast truncates, so the display changes once per second.
		if (realTimeBeginPoint != -1 && realtimeSeconds != -1)
		{
			RefreshTime(realtimeSeconds + (int)(Time.realtimeSinceStartup - realTimeBeginPoint));
		}

		if (userTimeBeginPoint != -1 && userTimeSeconds != -1)
		{
			// While the field is focused, the user clock stops refreshing so typing is not
			// overwritten. An empty field is seeded with the last shown time to edit from.
			if (userTimeText.isFocused)
			{
				if (string.IsNullOrEmpty(userTimeText.text))
				{
					userTimeText.text = userTimeText.placeholder.GetComponent<Text>().text;
				}
			}
			else
				RefreshUsertime(userTimeSeconds + (int)(Time.realtimeSinceStartup - userTimeBeginPoint));
		}
	}

	protected override void OnShowEffectStart ()
	{
		base.OnShowEffectStart();
		// The identity line shows the tracking, device and Facebook ids of the current user.
		_userId.text = string.Format ("TID:{0}\nDevID:{1}\nFBID:{2}\n", Tracker.Instance.TrackId.id, GameManager.Instance.User.devId, GameManager.Instance.User.fbId);
		int newVersion = GameManager.Instance.ReadLocalGroupId();
		int groupId = GameConfig.Instance.groupID;
		int newVersion2 = GameConfig.CONF_VERSIONS[groupId];
		int currentVersion = GameConfig.Instance.confVersion;
		// The group shows green when ReadLocalGroupId returns -1 and red for any stored value. The
		// version shows green only when the loaded confVersion equals the group's entry in
		// CONF_VERSIONS.
		var newred = newVersion == -1 ? "green" : "red";
		var currred = newVersion2 == currentVersion ? "green" : "red";

		_groupId.text = "Group: <color=" + newred + ">" + groupId + "</color>/<color=" + currred + ">" + currentVersion + "</color>";
		// Seed info needs a running level, so outside one the text is emptied.
		_seedId.text = LevelController.Current != null ? "Seed: " + LevelController.Current.level.seedId + "/" + LevelController.Current.conf.seeds.Count : string.Empty;
		gameServerUrl.text = GameServerHelper.Instance.GetUrl();
		levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;

		langConfKeyEnum = LangConfig.Current.DataDefaultEnum;
		
		gameServerUrl.text = GameServerHelper.Instance.GetUrl();

		// Picks the scene list; a scene that is neither level nor map falls through to launchFun.
		if (GameManager.Instance.isLevelScene())
		{
			showContent(sceneFun);
		}
		else if (GameManager.Instance.isMapScene())
		{
			showContent(mapFun);
		}
		else 
		{
			showContent(launchFun);
		}
	}
		
	/// <summary>
	/// Rebuilds the buttons with the common labels first and then the given list, so common actions
	/// keep the same position on every screen.
	/// </summary>
	private void showContent(string[] showList)
	{
		clearBg();
		for(int i = 0; i < commonFun.Length ; i++)
		{
			GameObject go = createButton(commonFun[i]);
			bg.AddChild(go.transform);
		}
        
		for(int i = 0; i < showList.Length ; i++)
		{
			GameObject go = createButton(showList[i]);
			bg.AddChild(go.transform);
		}
	}


	/// <summary>
	/// Instantiates the CheatButton prefab and writes the label into the Text on its first child.
	/// onButtonClick later reads a Text from the button's children to decide the action, so the
	/// prefab's label must stay its first Text.
	/// </summary>
	private GameObject createButton(string label)
	{
		GameObject btnObj = AssetUtility.InstantiatePrefab("Popup/CheatButton");
		Button button = btnObj.GetComponent<Button>();
		Transform btchild = button.transform.GetChild(0);
		GameObject go = btchild.gameObject;
		Text text = go.GetComponent<Text>();
		text.text = label;
		EventTriggerListener.Get(btnObj).onClick = onButtonClick;
		return btnObj;
	}

	/// <summary>
	/// Stops the HTTP server if one was created, then hands the panel to PopupPanelManager to hide.
	/// CanEscape and several actions close through here.
	/// </summary>
	public void OnClose()
	{
		if (_httpServer != null)
        {
            _httpServer.Stop();
        }
		PopupPanelManager.Current.HideCheatBox(this);
	}

	/// <summary>
	/// Dispatches on the caption of the clicked button. Actions that parse _inputField with
	/// Convert.ToInt32 throw on empty or non-numeric text; only SET_SEED catches that and restores
	/// the field.
	/// </summary>
	public void onButtonClick(GameObject go)
	{
		Text lable = go.GetComponentInChildren<Text>();
		switch(lable.text)
		{
			case CheatPanel.REMOVE_DEFAULT_BIRD:
				// Removes default-source birds from every MapAnimalArea in the scene.
				MapAnimalArea[] ao = FindObjectsOfType<MapAnimalArea>();
				foreach (MapAnimalArea area in ao) {
					area.RemoveMapBird(MapAnimalGenerateSource.Default);
				}
				break;
			case FABRIC_C_SHARP_CRASH:
				Fabric.Crashlytics.Crashlytics.ThrowNonFatal();
				break;
			
			case FABRIC_PLATFORM_CRASH:
				Fabric.Crashlytics.Crashlytics.Crash();
				break;
			
			case USE_DIY_GAME_SERVER:
				diyGameServerURL = _inputField.text;
			break;
			
			case CheatPanel.DELETE_DOWNLOADED_ASSETS:
				// Downloads are stopped before the folder is deleted. When the folder doesn't
				// exist nothing else happens and the game keeps running.
				AssetBundleManager.Instance.StopDownloadMissingAssets(false);
				if (Directory.Exists(AssetBundleManager.Instance.localAssetsPath))
				{
					Directory.Delete(AssetBundleManager.Instance.localAssetsPath, true);
					GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ServerUrlChanged, "All downloaded assets deleted. Please restart the game.");
				}
				break;

			case CheatPanel.SET_GROUP:
				SetGroupId();
				break;

			case CheatPanel.CHANGE_TUTOR_REPEAT:
				GameConfig.Instance.debugTutor = !GameConfig.Instance.debugTutor;
				break;
			
			case CheatPanel.CHANGE_TUTOR_ENABLE:
				GameConfig.Instance.enableTutor = !GameConfig.Instance.enableTutor;
				break;

			case CheatPanel.CHANGE_MAXOPENLEVEL:
			{
				CommonConfig.maxOpenedLevel = Convert.ToInt32(_inputField.text);	
			}
				break;
			case CheatPanel.ASSIGN_BIRD_TYPE:
				{
					BonusDataManager.Instance.Cheat_ASSIGN_BIRD_TYPE(_inputField.text);
				}
			break;
			case CheatPanel.UNLOCK_LV:
				UnlockLv();
				break;

			case CheatPanel.SET_TUTO:
				SetTutorial();
				break;

			case CheatPanel.SIM_ALWAYS_WIN:
				LevelController.Current.StartSim(true);
				break;

			case CheatPanel.SIM_NORMAL:
				LevelController.Current.StartSim(false);
				break;

			case CheatPanel.SIM_STOP:
				LevelController.Current.StopSim();
				break;

			case CheatPanel.CHANGE_SERVER:
			{
				// Toggling the server also drops cached friend models. The game then quits with an
				// alert so it restarts against the other URL.
				GameConfig.useCheatServer = !GameConfig.useCheatServer;
				GameManager.Instance.User.ClearFriendModels();
				GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ServerUrlChanged, "Change Server Url");
				break;
			}

			case CheatPanel.SPEED_UP:
			{
				// Adds one to the time scale; e.g. 0.25 becomes 1.25.
				float speed = Time.timeScale + 1;
				Time.timeScale = speed;
				levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;
				break;
			}

			case CheatPanel.SPEED_DOWN:
			{
				float speed = Time.timeScale;
				// Above 2 the scale drops by one; at or below 2 it halves. Example: 4 -> 3 -> 2 ->
				// 1 -> 0.5 -> 0.25, never reaching zero.
				if (speed/2 > 1)
					speed--;
				else
					speed /= 2;
				Time.timeScale = speed;
				levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;
				break;
			}
			case CheatPanel.SIM_NEXT_LEVEL:
			{
				// Flips between 0 and 1. RestartSimLv adds this to the index, so 1 walks forward
				// through levelIdList on each restart and 0 repeats the same level.
				_simLvOffset = (_simLvOffset + 1) % 2;
				break;
			}

			case CheatPanel.ADD_STAR:
			{
				GameManager.Instance.User.StarInfo.AddStar(50, TrackGotSource.Cheat);
				break;
			}

			case CheatPanel.RESET_STAR:
			{
				// Resets reduce by the current amount, leaving zero; the same pattern is used for
				// cash, start props and spoons below.
				GameManager.Instance.User.StarInfo.ReduceStar(GameManager.Instance.User.StarInfo.Star, UseStarSourceType.Cheat);
				break;
			}

			case CheatPanel.ADD_CASH:
				GameManager.Instance.User.AddCash(10000, TrackGotSource.Cheat);
				break;
			
			case CheatPanel.ADD_LIFE:
				GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.Cheat);
				break;
			
			case CheatPanel.MINUS_LIFE:
				GameManager.Instance.User.EnergyStatus.ReduceEnergy(1);
				break;
				
			case CheatPanel.PLAY_LEVEL:
				PlayLevel();
				break;

            case CheatPanel.CLOSE_CHEAT:
                if (MTCheat.Instance != null)
                {
                    MTCheat.Instance.DeleteLocalDataFile();
                }
                break;

			case CheatPanel.RESTART_CURRENT_LEVEL:
				GameManager.Instance.GotoLevelScene(GameManager.Instance.currLevel);
				break;

			case CheatPanel.SET_MOVES:
				SetMoves();
				break;

			case CheatPanel.SHUFFLE:
			{
				LevelController currLevelController = LevelController.Current;
				// Shuffles only while the level accepts input, stopping guide actions first. The
				// panel closes either way.
				if (currLevelController != null && currLevelController.IsOperatable())
				{
					currLevelController.StopGuideActions();
					currLevelController.DoShuffle();
				}
				OnClose();
				break;
			}

			case CheatPanel.NOTIVE_SWAP:
			{
				LevelController currLevelController = LevelController.Current;
				if (currLevelController != null && currLevelController.IsOperatable())
				{
					// Picks a random swappable pair within the grid's active range. The panel
					// closes only when a pair exists to hint.
					SwapablePair swapablePair = Engine.Instance.GetRandomSwapablePairs(Engine.Instance.grid, Engine.Instance.grid.activeRange);
					if (swapablePair != null)
					{
						currLevelController.ShowSwapHintAnim(swapablePair);
						OnClose();
					}
				}
				break;
			}

			case CheatPanel.RESET_CASH:
				GameManager.Instance.User.ReduceCash(GameManager.Instance.User.Cash, UseCashSourceType.Cheat, "-1");
				break;

			case CheatPanel.ADD_STRIPE:
				GameManager.Instance.User.AddStartProp(StartPropType.Stripe, 10, TrackGotSource.Cheat);
				break;

			case CheatPanel.ADD_SQUARE:
				GameManager.Instance.User.AddStartProp(StartPropType.Square, 10, TrackGotSource.Cheat);
				break;

			case CheatPanel.ADD_COLOR:
				GameManager.Instance.User.AddStartProp(StartPropType.ColorBomb, 10, TrackGotSource.Cheat);
				break;

			case CheatPanel.RESET_STRIPE:
				GameManager.Instance.User.ReduceStartProp(StartPropType.Stripe, GameManager.Instance.User.GetStartProp(StartPropType.Stripe), TrackGotSource.Cheat);
				break;

			case CheatPanel.RESET_SQUARE:
				GameManager.Instance.User.ReduceStartProp(StartPropType.Square, GameManager.Instance.User.GetStartProp(StartPropType.Square), TrackGotSource.Cheat);
				break;

			case CheatPanel.RESET_COLOR:
				GameManager.Instance.User.ReduceStartProp(StartPropType.ColorBomb, GameManager.Instance.User.GetStartProp(StartPropType.ColorBomb), TrackGotSource.Cheat);
				break;

			case CheatPanel.ADD_SPOON:
				GameManager.Instance.User.AddProp(PropsType.Spoon, 10, TrackGotSource.Cheat);
				break;

			case CheatPanel.RESET_SPOON:
				GameManager.Instance.User.ReduceProp(PropsType.Spoon, GameManager.Instance.User.GetProp(PropsType.Spoon), TrackGotSource.Cheat);
				break;

			case CheatPanel.SHOW_JAM_WIN:
				LevelController.Current.CheatShowJammingWin();
				OnClose();
				break;

			case CheatPanel.WIN_GAME:
				LevelController.Current.CheatWin();
				OnClose();
				break;
			case CheatPanel.SET_SEED:
				try
				{
					// A bad value is not kept: the field is rewritten with the seed already in
					// force.
					LevelController.diffCtrler.debugSeed = Convert.ToInt32(_inputField.text);
				}
				catch(Exception)
				{
					_inputField.text = LevelController.diffCtrler.debugSeed.ToString();
				}
				break;
			
			case CheatPanel.CHANGE_CONTROL_CHARACTOR:
				MapManager.Current.currControlCharactorId = _inputField.text;
				break;

			case CheatPanel.CHANGE_CHEAT_VIEW_ACTIVE:
				Cheat.Current.ShowView = !Cheat.Current.ShowView;
				break;

			case CheatPanel.CHANGE_CHEAT_INFO_ACTIVE:
				Cheat.Current.ChangeInfoActive();
				break;

			case CheatPanel.CHANGE_UNLIMITED_ENERGY_TIME:
				// Adds the entered amount of unlimited-energy time, then refreshes the energy
				// status from it.
				int time = Convert.ToInt32(_inputField.text);
				GameManager.Instance.User.EnergyStatus.AddUnLimitTime(time, TrackGotSource.Cheat);
				GameManager.Instance.User.EnergyStatus.UpdateUnlimitedEnergyTime(TrackGotSource.Cheat);
				break;

			case CheatPanel.SHOW_CELL_DIRECTION:
				LevelController.Current.CheatShowDirection();
				OnClose();
				break;
			
			case CheatPanel.SHOW_MULTIDROP_INFO:
				string message;
				// Reports, in order, the multi-drop debug text, a missing multi-drop mode, or a
				// missing generator.
				ItemGeneratorManager itemGeneratorManager = LevelController.Current.level.ItemGeneratorManager;
				if (itemGeneratorManager != null)
				{
					MultiDropMode multiDrop = itemGeneratorManager.multiDropMode;
					if (multiDrop != null)
					{
						message = multiDrop.GetDebugInfo();
					}
					else
					{
						message = "MultiDropMode not Found !!!";
					}
				}
				else
				{
					message = "Cannot find new Generator !!!";
				}
				commonText.text = message;
				break;

			case CheatPanel.SYNC_USER_DATA:
				{
					GameManager.Instance.MarkUserDataSyncIsDirty();
				}
				break;

			case CheatPanel.SYNC_USER_FULL_PULL:
				{
					// Round-trips the local user data through the server-override deserializer,
					// applying it as if the server had sent it.
					MTJSONObject userDataStr = GameManager.Instance.User.SerializeToJson(UserDataSerializeType.Local);
					GameManager.Instance.User.DeserializeFromJson(userDataStr, UserDataDeserializeType.ServerOverride);
				}
				break;
			
			case CheatPanel.CHECK_LANG_CONFIG:
			{
				string text;
                // Each click shows the next language entry. At the end the prompt is finished and
                // the enumerator restarts, so the next click begins again at the first entry.
                if (LangConfig.Current.GetData(ref langConfKeyEnum, out text, false))
				{
					{
						PromptInfo.Current.ShowPrompt(text,-1);
					}
				}
				else
                {
					PromptInfo.Current.PromptFinished();
					langConfKeyEnum = LangConfig.Current.DataDefaultEnum;
				}
				break;
			}

			case CheatPanel.CHECK_MultiLang:
			{
				UITextLanguage.useLongestText = !UITextLanguage.useLongestText;
				break;
			}
				
			case CheatPanel.CHECK_TUTOR_IMAGE:
			{
				string typeStr;
				// A passing check shows its text for 1.5 seconds; a failing one passes -1 as the
				// duration.
				if(TutorManager.Instance.CheckTutorImage(out typeStr))
				{
					PromptInfo.Current.ShowPrompt(typeStr, 1.5f);
				}
				else
				{
					PromptInfo.Current.ShowPrompt(typeStr,-1);
				}
				break;
			}
			case CheatPanel.RESET_USER_DATA_LOCAL:
			{
				GameManager.Instance.User.Reset();
				GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ResetUserData, "Reset User Data Only Local");
				break;
			}
			
			case CheatPanel.FINISH_TASK:
			{
				// Marks the entered task and the tasks it lists as finished, then refreshes the
				// map and, if present, the wishing tree.
				SetTaskFinishStatus(_inputField.text);
				MapManager.Current.UpdateViews();
				
				if(MapWishingTree.instance != null)
				{
					MapWishingTree.instance.Refresh();
				}
			}
			break;
			
			case CheatPanel.HOP_MODE:
			{
				SetHOPMode();
				break;
			}
			
			case CheatPanel.CHANGE_VIEW_ALL_SKINS:
				{
					GameManager.Instance.viewAllSkins = !GameManager.Instance.viewAllSkins;
				}
				break;
			case CheatPanel.VID_VISIT:
				{
					HopEnvController.Current.StartVisit(_inputField.text);
				}
				break;

            case CheatPanel.CHANGE_CONTROL_CHARACTOR_MOVE:
                cheatMove = !cheatMove;
                break;

			case CheatPanel.CUTSCENE_TUTOR_COMPLETE:
			{
				// Marks tutorial ids 0 through 49 as completed.
				for(int i = 0 ; i < 50 ; i ++)
				{
					GameManager.Instance.User.AddCompletedTutorialId(i);
				}
				break;
			}
			
			case CheatPanel.CHECK_MAPCONFIG:
			{
				MapConfigCheck();
				break;
			}
			
			case CheatPanel.RESET_GIFT_INDEX:
				{
					GameManager.Instance.User.StarInfo.GiftIndex = 0;
					break;
				}
			
			case CheatPanel.SIM_ROOM_COMPLETE:
			{
				// Runs as a coroutine because the screenshot must wait for the end of the frame.
				StartCoroutine(TakeScreenShot());
			}	
				break;

			case CheatPanel.SET_WISHING_TREE_TAPS_COUTN: 
			{
				SetWishingTreeTapsCount();
			}
				break;

		case CheatPanel.TEST_NOTI:
			string reStr = _inputField.text;
			int reInt = Convert.ToInt32(reStr);
			NotificationManager.Instance.TestNotification(reInt);
			break;

		case CheatPanel.SET_LANGUAGE:
			LangConfig.Current.SetCheatLangLey(_inputField.text);
			break;

		case CheatPanel.SHOW_ACHIVEMENT:
			UnitySocial.Instance.ShowAchievementsUI();
			break;

		case CheatPanel.CHANGE_RESOLUTION:
			GameManager.Instance.ChangeResolution();
			break;

		case CheatPanel.SIMPLE_HTTP_SERVER:
			if (_httpServer == null)
			{
				// Serves Application.persistentDataPath on port 8888. The server is created once,
				// and Start is called on every click.
				_httpServer = new SimpleHTTPServer(Application.persistentDataPath, 8888, 1);
			}
			_httpServer.Start();
			break;

		case CheatPanel.HIDE_GRASS:
			// GameObject.Find resolves only active objects by this hierarchy path.
			var hopEnv = GameObject.Find("HopEnv/DoorwayPrefab/Grass");
			hopEnv.SetActive(false);
			break;		
		
			
		case CheatPanel.SET_GIFT_CD:
			DiamondPayConfig.Current.Cheat_ScaleColdDownTime(this._inputField.text);
			break;

		case CheatPanel.ADDLOCALMAIL:
			MailManager.CheatMail(this._inputField.text);
			break;

		case CheatPanel.CHANGE_SKIN_PLAY_ANIM:
			changeSkinPlayAnim = !changeSkinPlayAnim;
			break;

		case CheatPanel.Show_ADS:
			// Shows a video ad only when one is already cached; the completion callback ignores
			// the result.
			if(HopVideoAds.instance.IsCached())
			{
				HopVideoAds.instance.Show(delegate(bool succ) {}, string.Empty);
			}
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// Stores only positive counts. Zero or negative input leaves the previous value, whose default
	/// is -1.
	/// </summary>
	private void SetWishingTreeTapsCount()
	{
		string text = _inputField.text;
		int tapsCount = Convert.ToInt32(text);
		if(tapsCount > 0)
		{
			wishingTapsCount = tapsCount;
		}
	}

	private IEnumerator TakeScreenShot()
	{
		// ReadPixels must run after rendering finishes so the captured frame is complete.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		// The texture is RGB24 without mipmaps, sized to the screen. Apply uploads the read pixels
		// before the texture is handed to RoomCompeleteBox through its static field.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		RoomCompeleteBox.screenShot = tex;
		PopupPanelManager.Current.ShowRoomCompeleteBox(string.Empty);
	}



	/// <summary>
	/// Logs every non-empty activeTasks entry of any map object that has no matching TaskConfig
	/// item; it changes no data.
	/// </summary>
	public static void MapConfigCheck()
	{
		foreach (var key in MapObjectConfig.Current.GetItemKeys())
		{
			MapObjectItem item = MapObjectConfig.Current.GetItem(key);
			for (int i = 0; i < item.activeTasks.Count; ++i)
			{
				if (item.activeTasks[i] != string.Empty && TaskConfig.Current.GetItem(item.activeTasks[i]) == null)
					MTDebug.LogError("[Cheat]MapConfigCheck: MapObjectItem activeTask = null! MapObjectItem = " + item.ToString());
			}
		}
	}

	/// <summary>
	/// Non-numeric text falls back to 1 move, and zero or negative values change nothing and leave
	/// the panel open. For example, '7' sets 7 moves and closes; '0' does nothing.
	/// </summary>
	private void SetMoves()
	{
		string text = _inputField.text;
		int move;
		if (!Int32.TryParse(text, out move))
		{
			move = 1;
		}
		if (move > 0)
		{
			LevelController.Current.level.moves = move;
			OnClose();
		}
	}

	/// <summary>
	/// _simLvIndex is the position in GameConfig.levelIdList for simulated play, and _simLvOffset
	/// is the step added on each RestartSimLv.
	/// </summary>
	private static int _simLvIndex = 0;
	private static int _simLvOffset = 0;

	/// <summary>
	/// Advances the index by the offset and loads that level, but only while the index is inside
	/// the list and the id is below 1000. Otherwise nothing loads, though the index has still
	/// moved.
	/// </summary>
	public static void RestartSimLv()
	{
		List<int> idList = GameConfig.Instance.levelIdList;
		_simLvIndex = _simLvIndex + _simLvOffset;
		if(_simLvIndex < idList.Count)
		{
			int simLevel = idList[_simLvIndex];
			if(simLevel < 1000)
				GameManager.Instance.GotoLevelScene(simLevel);
		}
	}

	/// <summary>
	/// Acts only when the target lies more than one past the highest reached level. With
	/// CurrMaxLevel 10, entering 11 does nothing and 12 calls LevelStatus.Reset(12).
	/// </summary>
	private void UnlockLv()
	{
		string text = _inputField.text;
		int lvlId = Convert.ToInt32(text);
		int userMaxLevelId = GameManager.Instance.User.CurrMaxLevel;
		if (lvlId > userMaxLevelId + 1)
		{
			GameManager.Instance.User.LevelStatus.Reset(lvlId);
		}
	}

	private void SetTutorial()
	{
		string text = _inputField.text;
		int tutIndex = Convert.ToInt32(text);
		GameManager.Instance.User.TutorIndex = tutIndex;
	}


	/// <summary>
	/// TryParse leaves 0 on unreadable text, so such input is treated as group 0. Valid ids run
	/// from -1 to CONF_VERSIONS.Length - 1, e.g. [-1, 2] for three versions. Every branch, success
	/// or refusal, ends in QuitGameWithAlert with its message.
	/// </summary>
	private void SetGroupId()
	{
		string text = _inputField.text;
		int currVersion = GameManager.Instance.ReadLocalGroupId();
		int gotoVersion = 0;
		int.TryParse(text, out gotoVersion);		
		string msg;
		if(gotoVersion != currVersion)
		{
			int groupCount = GameConfig.CONF_VERSIONS.Length;
			if(gotoVersion >= -1 && gotoVersion < groupCount)
			{
				if(GameManager.Instance.WriteLocalGroupId(gotoVersion))
                {
					msg = "Successfully! The group ID(" + currVersion + " --> " + gotoVersion + "). Please restart the game.";
				}
                else
                {
					msg = "Failed! Can not save the new group ID.";
				}
			}
            else
            {
				msg = "Failed! The group ID range is [-1, " + (groupCount - 1) + "].";
			}
		}
        else
        {
			msg = "The current group ID is already " + gotoVersion + ". Please input a new value.";
        }
		GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_GroupIdChanged, msg);
	}

    /// <summary>
    /// Sets the simulation index to the first position of the current level in levelIdList. If the
    /// level isn't listed, the index keeps its old value.
    /// </summary>
    public static void GetCurrentSimLvIndex()
    {
        List<int> idList = GameConfig.Instance.levelIdList;
        int currLv = GameManager.Instance.currLevel;
        for (int i = 0; i < idList.Count; ++i)
        {
            if (idList[i] == currLv)
            {
                _simLvIndex = i;
                return;
            }
        }
    }
	
	private void clearBg()
	{
		// Walks backwards so indices stay valid. Destroy takes effect at the end of the frame, so
		// the old children still exist while the new buttons are added.
		for(int i = bg.childCount-1 ; i >=0 ; i--)
		{
			Transform child = bg.GetChild(i);
			GameObject.Destroy(child.gameObject);
		}
	}
	
	private void PlayLevel()
	{
		string text = _inputField.text;
		int lvlId = Convert.ToInt32(text);
		// Ids below 1 are clamped to 1.
		if(lvlId < 1)
			lvlId = 1;
		GameManager.Instance.GotoLevelScene(lvlId);
	}

	private void SetHOPMode()
	{
		string text = _inputField.text;
		int mode = Convert.ToInt32(text);
		// Only 0 and 1 are accepted; any other number becomes 0.
		if(mode < 0 || mode > 1)
			mode = 0;
		GameConfig.HOP_TYPE = mode;
	}

    /// <summary>
    /// Finishes a task and, recursively, each task in its activeTaskArr. An already finished task
    /// returns at once, which also ends the recursion when tasks list each other. An id with no
    /// TaskConfig item is logged and skipped.
    /// </summary>
    public void SetTaskFinishStatus(string taskId)
    {
        TaskItem item = TaskConfig.Current.GetItem(taskId);
        if (item == null)
        {
            MTDebug.LogError("[CheatPanel]SetTaskFinishStatus: not found task config. taskId = " + taskId);
            return;
        }
        UserModel user = GameManager.Instance.User;
        TaskInfo info = user.GetTaskInfo(taskId);
        if (info.Status == TaskStatus.Finish)
        {
            return;
        }
        info.SetStatus(TaskStatus.Finish);
        for (int i = 0; i < item.activeTaskArr.Count; ++i)
        {
            TaskInfo activeInfo = user.GetTaskInfo(item.activeTaskArr[i]);
            if (activeInfo != null)
            {
                SetTaskFinishStatus(activeInfo.Id);
            }
        }
    }
}
