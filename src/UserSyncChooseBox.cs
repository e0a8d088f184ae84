/*
 * Popup where the player picks between the server save and the local progress. On show it takes
 * the server JSON from the popup data and fills the six level, cash and star labels. It also
 * builds the tracking strings. OnServer opens the confirm box with this popup as its data, and
 * that box later calls ConfirmServerUseServerData. OnLocal only tracks the choice and closes.
 * Destroying the popup clears GameServerHelper's IsSyncing flag on every path.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class UserSyncChooseBox : PopupPanel
{
    public const string MAX_LEVEL = "99999";
    public Text serverLevelNum;
    public Text serverGoldNum;
    public Text serverStarNum;
    public Text localLevelNum;
    public Text localGoldNum;
    public Text localStarNum;

    private MTJSONObject _serverJS;
    private string _trackLocalData;
    private string _trackServerData;

    protected override void OnDestroy()
    {
        GameServerHelper.Instance.IsSyncing = false;
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        _serverJS = _popupPanelAnimInfo.data as MTJSONObject;
        UserModel.UpdateJson(_serverJS, UserDataDeserializeType.ServerOverride);
        LangConfig langConfig = LangConfig.Current;
        // GetInt falls back to 0 when a key is absent.
        serverLevelNum.text = _serverJS.Get("levelStatus").GetInt("level", 0).ToString();
        serverGoldNum.text = _serverJS.GetInt("cash", 0).ToString();
        serverStarNum.text = _serverJS.Get("starInfo").GetInt("base", 0).ToString();
        // The local level is shown as CurrMaxLevel + 1, while the server level is shown as stored.
        localLevelNum.text = (GameManager.Instance.User.CurrMaxLevel + 1).ToString();
        localGoldNum.text = GameManager.Instance.User.Cash.ToString();
        localStarNum.text = GameManager.Instance.User.StarInfo.Star.ToString();
        // Tracking strings take the form level.cash.stars, e.g. "12.500.30".
        _trackServerData = serverLevelNum.text + "." + serverGoldNum.text + "." + serverStarNum.text;
        _trackLocalData = localLevelNum.text + "." + localGoldNum.text + "." + localStarNum.text;
        base.OnShowEffectStart();
    }

    public override bool CanEscape()
    {
        // Escape is always allowed, but this method neither tracks a choice nor hides the panel.
        return true;
    }

    public void ConfirmServerUseServerData()
    {
        Tracker.Instance.TrackSyncChoose(true, _trackLocalData, _trackServerData);
        // Overwrites the live user from the saved server JSON, then notifies listeners. The map
        // scene is reloaded only when it is the current scene.
        GameManager.Instance.User.DeserializeFromJson(_serverJS, UserDataDeserializeType.ServerOverride);
        GameManager.Instance.OnUserDataUpdated();
        if (GameManager.Instance.isMapScene())
        {
            GameManager.Instance.GotoMapScene();
        }

        PopupPanelManager.Current.HideUserSyncChooseBox(this);
    }

    public void OnServer()
    {
        PopupPanelManager.Current.ShowUserSyncConfirmBox(this);
    }

    public void OnLocal()
    {
        Tracker.Instance.TrackSyncChoose(false, _trackLocalData, _trackServerData);
        PopupPanelManager.Current.HideUserSyncChooseBox(this);
    }
}
