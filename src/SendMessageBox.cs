/*
 * Friend list popup for sending gifts or asking for them. On show it builds messageList from the
 * user's friends: all friends when logged in to Facebook, otherwise only the Handbook type. It
 * sizes itemHolder to fit every row and lays the entries out as an endless grid. A fixed pool of
 * rows*cols SendMessageItem objects moves between an invisible and a visible linked list each
 * frame, so only entries inside the scrolled-in window are bound. Send or Ask submits the selected
 * friend IDs and closes the panel, and reopens EnergyBox when the panel was opened from there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;
public class SendMessageBox : PopupPanel
{
    /// <summary>
    /// Rows and columns covered by the pool. Their product is the number of item objects created in
    /// Awake and the width of the visible index window.
    /// </summary>
    public int layoutRowCount = 5;
    public int layoutColCount = 3;
    public RectTransform itemHolder;
    /// <summary>
    /// Visible index window from the previous refresh. A value of -1 means nothing is bound, so the
    /// next refresh binds every index in the window.
    /// </summary>
    private int layoutVisibleMinItemIndexPre = -1;
    private int layoutVisibleMaxItemIndexPre = -1;
    private int layoutVisibleMinItemIndex = -1;
    private int layoutVisibleMaxItemIndex = -1;
    public GameObject selectAllView;
    public Text titleSend;
    public Text titleAsk;
    private SendMessageInfo _info;
    public SendMessageItem itemPrefab;
    public float layoutItemWidth;
    public float layoutItemHeight;
    private Vector3 firstItemPos;
    public GameObject sendButton;
    public GameObject askButton;
    public GameObject inviteButton;
    public GameObject loginButton;

    /// <summary>
    /// Items move between these two lists instead of being created or destroyed, and together the
    /// lists hold the whole pool.
    /// </summary>
    public LinkedList<SendMessageItem> endlessItemsInvisible        = new LinkedList<SendMessageItem>();
    public LinkedList<SendMessageItem> endlessItemsVisible          = new LinkedList<SendMessageItem>(); 
    private List<SendMessageItem.Info> messageList= new List<SendMessageItem.Info>();
    /// <summary>
    /// When positive, replaces the real friend list with that many placeholder entries built from
    /// the current user, both in Awake and after each show.
    /// </summary>
    public int testCount = 0;

    protected override void Awake()
    {
        base.Awake();
        inviteButton.GetComponent<Button>().onClick.AddListener(OnInvite);
        loginButton.GetComponent<Button>().onClick.AddListener(OnLogin);
        askButton.GetComponent<Button>().onClick.AddListener(OnAsk);
        sendButton.GetComponent<Button>().onClick.AddListener(OnSend);
        // The prefab itself is the first pooled item, and it starts hidden. Its start position
        // becomes the grid origin, and count - 1 clones fill the rest of the pool.
        itemPrefab.gameObject.SetActive(false);
         itemPrefab.box = this;
        endlessItemsInvisible.AddLast(itemPrefab);
        int count = layoutRowCount * layoutColCount;
        firstItemPos = itemPrefab.transform.localPosition;
        for (int i = 0; i < count - 1; i++)
        {
            SendMessageItem item = GameObject.Instantiate(itemPrefab) as SendMessageItem;
            item.box = this;
            endlessItemsInvisible.AddLast(item);
            // add for parent itemHolder
            item.transform.SetParent(itemHolder);
            // Set after parenting so that each clone has unit local scale under itemHolder.
            item.transform.localScale = Vector3.one;
        }
        if (testCount>0)
        {
            messageList = new List<SendMessageItem.Info> (testCount);
            for (int i=0;i<testCount;i++)
            {
                messageList.Add(new SendMessageItem.Info(i, new FriendModel(GameManager.Instance.User), true));
            }
            // The height fits every row. For example, 10 entries in 3 columns need CeilToInt(3.33)
            // = 4 rows, so the height is 4 * layoutItemHeight.
            itemHolder.sizeDelta = new Vector2(itemHolder.sizeDelta.x, Mathf.CeilToInt(messageList.Count * 1.0f / layoutColCount) * layoutItemHeight);
        }
    }
    void FacebookLoginResult(bool success)
    {
        RefreshButtonsState();
    }
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        FacebookHelper.Instance.CheckDownloadPicture();
        // OnHideEffectStart undoes these bindings and event registrations, and each show adds them
        // again.
        ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString(), OnFacebookLoginLogoutChanged);
        EventManager.RegisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, RefreshFriendViewAfterFriendsChanged);
        EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, RefreshFriendViewAfterFriendsChanged);
        _info = _popupPanelAnimInfo.data as SendMessageInfo;
        // Friends come from the user model, filtered by action and type. A null list counts as
        // empty.
        List<FriendModel> friendList = GameManager.Instance.User.GetFriendsByType(_info.actionType, _info.type, FacebookHelper.Instance.IsLoggedIn ? FriendType.All : FriendType.Handbook);
        int count = friendList == null ? 0 : friendList.Count;
        messageList = new List<SendMessageItem.Info>(count);
        for (int i = 0; i < count; i++)
        {
            messageList.Add(new SendMessageItem.Info(i, friendList[i], true));
        }

        itemHolder.sizeDelta = new Vector2(itemHolder.sizeDelta.x, Mathf.CeilToInt(messageList.Count * 1.0f / layoutColCount) * layoutItemHeight);
        RefreshButtonsState();
        if (testCount>0)
        {
            messageList = new List<SendMessageItem.Info>(testCount);
            for (int i=0;i<testCount;i++)
            {
                messageList.Add(new SendMessageItem.Info(i, new FriendModel(GameManager.Instance.User), true));
            }
            itemHolder.sizeDelta = new Vector2(itemHolder.sizeDelta.x, Mathf.CeilToInt(messageList.Count * 1.0f / layoutColCount) * layoutItemHeight);
        }
        if (_info.actionType == FriendActionType.Send)
        {
            titleSend.gameObject.SetActive(true);
            titleAsk.gameObject.SetActive(false);
        }
        else
        {
            titleSend.gameObject.SetActive(false);
            titleAsk.gameObject.SetActive(true);
        }
        // Reset then refresh. Setting the previous window to -1 makes RefreshEndlessGrid bind
        // every visible index to the new list. SelectAll then marks every entry selected and
        // updates the toggle and the button.
        ResetEndlessGrid();
        RefreshEndlessGrid();
        SelectAll(true);
    }
    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        ModelBinder.UnbindProp(ModelPropKey.FacebookLoginLogout.ToString(), OnFacebookLoginLogoutChanged);
        EventManager.UnregisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, RefreshFriendViewAfterFriendsChanged);
        EventManager.UnregisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, RefreshFriendViewAfterFriendsChanged);
    }
    public void RefreshFriendViewAfterFriendsChanged(UserModel userModel)
    {
        // Events for a model that is not the current user are ignored.
        if(!userModel.CurrUser)return;
        // Rebuilds the list the way OnShowEffectStart does, but without the testCount override or
        // the SelectAll call.
        List<FriendModel> friendList = GameManager.Instance.User.GetFriendsByType(this._info.actionType, this._info.type, FacebookHelper.Instance.IsLoggedIn ? FriendType.All : FriendType.Handbook);
        int count = (friendList == null ? 0 : friendList.Count);
        this.messageList = new List<SendMessageItem.Info>(count);
        for (int i = 0; i < count; i++)
        {
            messageList.Add(new SendMessageItem.Info( i, friendList[i], true));
        }
        itemHolder.sizeDelta = new Vector2(itemHolder.sizeDelta.x, Mathf.CeilToInt(this.messageList.Count * 1.0f / this.layoutColCount) * this .layoutItemHeight);
        RefreshButtonsState();
        ResetEndlessGrid();
        this.RefreshEndlessGrid();
    }
    public void OnFacebookLoginLogoutChanged(object changeValue)
    {
        ConnectingServerCanvas.instance.Hide();//是否链接成功都将停止链接
        RefreshButtonsState();
    }
    private void RefreshButtonsState()
    {
        // With no entries, send and ask are hidden and the panel offers Facebook login or, if
        // already logged in, an invite. Each time the login button is shown, a ShowEntry tracking
        // call is made.
        if (messageList.Count == 0)
        {
            sendButton.SetActive(false);
            askButton.SetActive(false);
            if (FacebookHelper.Instance.IsLoggedIn)
            {//FB已经登陆
                loginButton.SetActive(false);
                inviteButton.SetActive(true);
            }
            else
            {//FB未登录
				Tracker.Instance.StartFbLogin(_info.actionType == FriendActionType.Send ? SocialTrackSource.SendContacts : SocialTrackSource.AskContacts, FBLoginTrackAction.ShowEntry);
                loginButton.SetActive(true);
                inviteButton.SetActive(false);
            }
        }
        else
        {
            loginButton.SetActive(false);
            inviteButton.SetActive(false);
            if (_info.actionType == FriendActionType.Ask)
            {
                sendButton.SetActive(false);
                askButton.SetActive(true);
            }
            else if (_info.actionType == FriendActionType.Send)
            {
                sendButton.SetActive(true);
                askButton.SetActive(false);
            }
        }
        RefreshButtonInteractable();
    }
    /// <summary>
    /// The grid is refreshed every frame, so scrolling itemHolder rebinds items without needing a
    /// scroll callback.
    /// </summary>
    public void Update()
    {
        RefreshEndlessGrid();
    }
    public void RefreshEndlessGrid()
    {
        // The window comes from the scroll offset. With layoutItemHeight 100, 3 columns and 5
        // rows, anchoredPosition.y 250 gives row 2, so min = 6 and max = 6 + 15 - 1 = 20. With 10
        // entries, max is clamped to 9. An empty list gives max -1, so no index is bound.
        layoutVisibleMinItemIndex = (int)(itemHolder.anchoredPosition.y / layoutItemHeight) * layoutColCount;
        layoutVisibleMaxItemIndex = layoutVisibleMinItemIndex + layoutRowCount * layoutColCount - 1;
        if (layoutVisibleMinItemIndex < 0)
        {
            layoutVisibleMinItemIndex = 0;
        }
        if (layoutVisibleMaxItemIndex >= messageList.Count)
        {
            layoutVisibleMaxItemIndex = messageList.Count - 1;
        }
        // remove invisible
        LinkedListNode<SendMessageItem> pNode = endlessItemsVisible.First;
        LinkedListNode<SendMessageItem> curNode;
        // Next is read before removal because Remove unlinks pNode. Items leaving the window go
        // back to the invisible pool.
        while (pNode != null && pNode.Value != null)
        {
            curNode = pNode.Next;
            if (pNode.Value.info.index < layoutVisibleMinItemIndex
                || pNode.Value.info.index > layoutVisibleMaxItemIndex)
            {
                endlessItemsInvisible.AddLast(pNode.Value);
                endlessItemsVisible.Remove(pNode);
            }
            pNode = curNode;
        }

        LinkedList<int> addIndex = new LinkedList<int>();
        // create
        for (int i = layoutVisibleMinItemIndex; i <= layoutVisibleMaxItemIndex; i++)
        {
            // Only indices outside the previous window count as new. Items already showing indices
            // inside it keep their binding.
            if (i < layoutVisibleMinItemIndexPre || i > layoutVisibleMaxItemIndexPre)
            {
                addIndex.AddLast(i);
            }
        }
        // add visible
        foreach (int value in addIndex)
        {
            // Items are taken from the tail of the invisible list. The window never spans more
            // than rows*cols indices, which equals the pool size.
            SendMessageItem item = endlessItemsInvisible.Last.Value;
            endlessItemsInvisible.RemoveLast();
            item.gameObject.SetActive(true);
            item.info = messageList[value];
            UpdateItemTrans(item);
            endlessItemsVisible.AddLast(item);
        }
        // finish refresh
        layoutVisibleMaxItemIndexPre = layoutVisibleMaxItemIndex;
        layoutVisibleMinItemIndexPre = layoutVisibleMinItemIndex;
    }

    private void ResetEndlessGrid()
    {
        // Returns every visible item to the pool, hidden. The previous window is then set to -1,
        // so the next RefreshEndlessGrid treats every index in its window as new.
        foreach (SendMessageItem item in endlessItemsVisible)
        {
            item.gameObject.SetActive(false);
            endlessItemsInvisible.AddLast(item);
        }
        endlessItemsVisible.Clear();
        layoutVisibleMinItemIndexPre = -1;
        layoutVisibleMaxItemIndexPre = -1;
    }

    public void UpdateItemTrans(SendMessageItem item)
    {
        // Index 7 with 3 columns lands in column 1, row 2. That gives x = first.x +
        // layoutItemWidth and y = first.y - 2 * layoutItemHeight.
        item.transform.localPosition =
            new Vector3(
                firstItemPos.x + (item.info.index%layoutColCount) * layoutItemWidth,
                firstItemPos.y - (item.info.index/layoutColCount) * layoutItemHeight,
                0
                );
    }
    public void OnSelectAllChanged()
    {
        // The active state of selectAllView stands for select-all, so a tap inverts it.
        SelectAll(!selectAllView.activeSelf);
    }
    private void RefreshButtonInteractable()
    {
        // The button for the current action is made interactable only when at least one entry is
        // selected. An empty list leaves it off.
        var button = _info.actionType == FriendActionType.Ask ? askButton.GetComponent<Button>() : sendButton.GetComponent<Button>();
        int count = messageList.Count;
        if (messageList == null || count == 0)
        {
            button.interactable = false;
        }
        for (int i = 0; i < count; i++)
        {
            if (messageList[i].selected)
            {
                button.interactable = true;
                return;
            }
        }
        button.interactable = false;
    }

    public void OnItemSelectedChanged()
    {
        RefreshButtonInteractable();
        // Select-all turns on only when every entry is selected. It turns off when entries differ
        // or when all are unselected, and with no entries it keeps its current state.
        bool all = selectAllView.activeSelf;
        int count = messageList.Count;
        if (count > 0)
        {
            all = messageList[0].selected;
        }
        for (int i = 1; i < count; i++)
        {
            if (all != messageList[i].selected)
            {
                selectAllView.SetActive(false);
                return;
            }
        }
        selectAllView.SetActive(all);
    }
    
    public void OnClose()
    {
        BaseClose(PopupPanelCloseType.Close);
    }

    public void OnSend()
    {
        if (Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice())
        {
			UserModel user = GameManager.Instance.User;
            int count = messageList.Count;
            List<string> selectedUserIds = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                var sendMessageItemInfo = messageList[i];
                var friendModel = sendMessageItemInfo.friendModel;
                // Entries that are unselected, have no friend model, or whose friend already has
                // GiftSended set are left out of the request.
                if (sendMessageItemInfo.selected && friendModel != null && !friendModel.GiftSended)
                {
                    selectedUserIds.Add(friendModel.Id);
                }
            }
			// The SendGift callback hides the connecting overlay. The panel closes right away
			// without waiting for that callback.
			ConnectingServerCanvas.instance.Show ();
			GameManager.Instance.User.SendGift(selectedUserIds, SysteItemType.Energy, 0, _info.actionType == FriendActionType.Ask ? SocialTrackSource.AskContacts : SocialTrackSource.SendContacts, () =>
            {
				ConnectingServerCanvas.instance.Hide ();
            });
            BaseClose(PopupPanelCloseType.OK);
        }
    }

    public void OnAsk()
    {
        if (Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice())
        {
            UserModel user = GameManager.Instance.User;
            int count = messageList.Count;
            List<string> selectedUserIds = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                var sendMessageItemInfo = messageList[i];
                var friendModel = sendMessageItemInfo.friendModel;
                // Same as OnSend, except that friends already asked (GiftAsked) are skipped and
                // AskGift is called.
                if (sendMessageItemInfo.selected && friendModel != null && !friendModel.GiftAsked)
                {
                    selectedUserIds.Add(friendModel.Id);
                }
            }
			ConnectingServerCanvas.instance.Show ();
			GameManager.Instance.User.AskGift(selectedUserIds, SysteItemType.Energy, 0, _info.actionType == FriendActionType.Ask ? SocialTrackSource.AskContacts : SocialTrackSource.SendContacts, succ =>
            {
				ConnectingServerCanvas.instance.Hide ();
            });
            BaseClose(PopupPanelCloseType.OK);
        }
    }

    public void OnInvite()
    {
        if (Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice())
        {
			FacebookHelper.Instance.InviteFriends (_info.actionType == FriendActionType.Send ? SocialTrackSource.SendContacts : SocialTrackSource.AskContacts);
        }
    }

    public void OnLogin()
    {
		// The ClickEntry tracking call runs before the connectivity check. The overlay shown below
		// is hidden by OnFacebookLoginLogoutChanged.
		Tracker.Instance.StartFbLogin(_info.actionType == FriendActionType.Send ? SocialTrackSource.SendContacts : SocialTrackSource.AskContacts, FBLoginTrackAction.ClickEntry);
        if (Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice())
        {
			ConnectingServerCanvas.instance.Show ();
			FacebookHelper.Instance.LogIn (_info.actionType == FriendActionType.Send ? SocialTrackSource.SendContacts : SocialTrackSource.AskContacts, true);
        }
    }

    private void BaseClose(PopupPanelCloseType closeType)
    {
        // When this panel was opened from EnergyBox, that box is shown again with its saved data
        // before this panel hides.
        if (_info.backType== typeof(EnergyBox))
        {
            PopupPanelManager.Current.ShowEnergyBox((EnergyBoxInfo)_info.data, PopupPanelWayType.Recover);
        }
        PopupPanelManager.Current.HideSendMessageBox(this, _info, closeType);
    }
    public void SelectAll(bool selected)
    {
        selectAllView.SetActive(selected);
        // Each entry is read, changed and stored back, so the change stays in the list even if
        // Info is a value type. Visible items are updated directly because they are only rebound
        // when they scroll.
        for (int i = messageList.Count; i-- > 0;)
        {
            var item = messageList[i];
            item.selected = selected;
            messageList[i] = item;
        }
        foreach (SendMessageItem item in endlessItemsVisible)
        {
            item.SetSelected(selected);
        }
        RefreshButtonInteractable();
    }
    public override bool CanEscape()
    {
        // Escape closes the panel like the close button, unless the base panel refuses it.
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
