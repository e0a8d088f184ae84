/*
 * Shows one recycled cell of the social grid, bound by MapUISocial to a FriendModel and a grid
 * index. Assigning model also hooks this cell onto the friend's waiting-server callback, so a
 * server reply redraws the gift state. The gift button disables itself and marks the friend
 * waiting before sending energy, and the visit button starts a visit to the friend's Id.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class MapUISocialItem : MonoBehaviour
{
    private FriendModel _model;
    /// <summary>
    /// Grid slot set by MapUISocial; it decides the cell's position and when the cell is recycled.
    /// </summary>
    public int index;

    [HideInInspector]
    public MapUISocial box;

    public HeadIcon headIcon;
    public Text fullName;
    public Text levelText;
    public Button sendGiftButton;
    public GameObject sendedObj;
    public Button visitButton;

    public FriendModel model
    {
        get
        {
            return _model;
        }
        set
        {
            _model = value;
            // Plain assignment replaces any callback already on the friend rather than adding one.
            _model.waitingServerOverEvent = WatingServerOver;
        }
    }

    private void Awake()
    {
        sendGiftButton.onClick.AddListener(() => {

            //在邻居界面赠送体力时如果没有网络则不赠送
            if (NetworkStatus.Instance.IsConnectivityWithFailedNotice())
            {
                // Disabled before sending so repeated taps send once; RefreshGiftState re-enables
                // it from WaitingServer.
                sendGiftButton.interactable = false;
                model.WaitingServer = true;
				GameManager.Instance.User.SendGift(model, SysteItemType.Energy, 0, SocialTrackSource.SocialPanel);
            }
        });

        visitButton.onClick.AddListener(() => {
            HopEnvController.Current.StartVisit(model.Id);
        });
    }

    public void RefreshGiftState()
    {
        if (model.GiftSended)
        {
            sendedObj.SetActive(true);
            sendGiftButton.gameObject.SetActive(false);
        }
        else
        {
            sendedObj.SetActive(false);
            sendGiftButton.gameObject.SetActive(true);
            // Unsent gifts show the button, disabled while the friend is still waiting on the
            // server.
            sendGiftButton.interactable = !model.WaitingServer;
        }
    }

    public void UpdateUI()
    {
        RefreshGiftState();

        headIcon.SetFaceBookId(model.FbId, model.AvatarId);
        fullName.text = model.AutomaticName;
        levelText.text = string.Empty + model.MaxLevel;
    }

    void WatingServerOver()
    {
        RefreshGiftState();
    }
}
