/*
 * Drives the social panel: a horizontally scrolling grid of friends, followed by a visit-neighbour
 * button and a Facebook connect or invite item. The grid keeps a fixed pool of layoutColCount
 * times layoutRowCount item views. These are built from itemPrefab on the first Show and move
 * between the invisible and visible linked lists as the scroll position changes.
 * RefreshEndlessGrid runs on every frame from Update. The friend list is re-read from the user,
 * filtered by Facebook login state, on Show, on friend-list events and on login changes. Each
 * re-read resizes the scroll area, repositions the two trailing buttons and resizes the mask. Show
 * and Hide slide the content with curve templates, and each call stops the templates left by the
 * previous one.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using System.Collections.Generic;
using UnityEngine.Events;
using QuabeRex.Actions;
using System;

public class MapUISocial : MapUIBase
{
    public enum AnimationState
    {
        Show,
        Still,
        Hide
    };

    public Transform content;
    public RectTransform facebookItem;
    public Button facebookItemConnect;      // 连接
    public Button facebookItemInvite;       // 邀请
    public RectTransform visitNeighbour;
    public Button visitNeighbourButton;
    public RectTransform itemHolder;
    public MapUISocialItem itemPrefab;
    /// <summary>
    /// Set to 1920 by 800 in Awake and used as the mask size once there are five or more friends.
    /// </summary>
    private Vector2 contentDefaultSize;
    /// <summary>
    /// Read from the prefab's sizeDelta on the first Show; Show uses its zero value to detect that
    /// first run.
    /// </summary>
    private float layoutItemWidth;
    private float layoutItemHeight;
    /// <summary>
    /// The prefab's anchored position, the origin of the grid that UpdateItemTrans and the button
    /// placement measure from.
    /// </summary>
    private Vector2 firstItemAnchorPos;

    public CanvasGroupFade visitorGroup;
    public Text visitorTotal;
    public Text visitorNew;

    #region Endless Scroll 无限滚动

    public float scaleWhenItemLessThan6 = 1.2f;    // 没有朋友时访问按钮/Facebook按钮/背景图的放大系数

    /// <summary>
    /// In the code, layoutRowCount is the number of items stacked in each column (index %
    /// layoutRowCount picks the row). layoutColCount is the number of columns kept alive at once.
    /// The pool size is their product, 15 with the defaults.
    /// </summary>
    public int layoutColCount = 3;          // 一列 3 个
    public int layoutRowCount = 5;          // 一行 5 个

    /// <summary>
    /// Remember the previous frame's visible window so a non-forced refresh rebinds only the
    /// indexes that newly entered it.
    /// </summary>
    private int layoutVisibleMinItemIndexPre = -1;                      //上一帧可视范围内最小元素Index
    private int layoutVisibleMaxItemIndexPre = -1;                      //上一帧可视范围内最大元素Index

    // items cache
    public LinkedList<MapUISocialItem> endlessItemsInvisible = new LinkedList<MapUISocialItem>();
    public LinkedList<MapUISocialItem> endlessItemsVisible = new LinkedList<MapUISocialItem>();

    #endregion

    private ScrollRect _scrollRect;
    private List<FriendModel> friends;
    private bool _isAction = false;
    /// <summary>
    /// Set when the visit tutorial begins, consumed once by CheckAutoScroll, and cleared on Hide.
    /// </summary>
    private bool _tutoScrollToVisitButton;
    /// <summary>
    /// True between Show and Hide, so a tutorial that begins while the panel is hidden waits for
    /// the next Show to scroll.
    /// </summary>
    private bool _isShow;
    private AnimationState _animState = AnimationState.Hide;

    #region Animation

    /// <summary>
    /// Maps each running slide template to the target it was made for, so ClearCurveTemplates can
    /// stop it.
    /// </summary>
    Dictionary<CurveTemplate, Transform> _currCurveTemplates = new Dictionary<CurveTemplate, Transform>();

    private float delayGap = 0.04f;		// 动画分帧延时间隔，防止一瞬间卡住

    #endregion

    protected override void Awake()
    {
        base.Awake();

        ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString(), FBLogStateChanged);

        // 朋友--某个朋友送过礼物的时候，可以直接刷新对应的朋友，而不必刷新整个朋友界面
        EventManager.RegisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, RefreshFriendViewAfterFriendsChanged);      // 获得朋友并进行体力同步--重置朋友列表
        EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, RefreshFriendViewAfterFriendsChanged);    // 没有友

        // This ScrollRect is disabled during the tutorial scroll and has horizontal dragging
        // switched by friend count.
        _scrollRect = content.GetComponentInChildren<ScrollRect>();

        contentDefaultSize = new Vector2( 1920, 800);

        // 连通 Facebook
        facebookItemConnect.onClick.AddListener(() => {
            Tracker.Instance.StartFbLogin(SocialTrackSource.SocialPanel, FBLoginTrackAction.ClickEntry);
            // The click is tracked before the active check, so it is recorded even when login
            // cannot start; the connectivity call shows a notice when offline.
            if (!FacebookHelper.Instance.active)
                return;

            if (NetworkStatus.Instance.IsConnectivityWithFailedNotice())
            {
                // The connecting overlay is hidden again by RefreshFaceButtonsState when the
                // login-state binding fires with a value.
                ConnectingServerCanvas.instance.Show();
				FacebookHelper.Instance.LogIn(SocialTrackSource.SocialPanel, true);
            }
        });

        // 邀请好友
        facebookItemInvite.onClick.AddListener(() => {
            if (!FacebookHelper.Instance.active)
                return;

            if (NetworkStatus.Instance.IsConnectivityWithFailedNotice())
            {
                FacebookHelper.Instance.InviteFriends(SocialTrackSource.SocialPanel);
            }
        });

        // 访问
        visitNeighbourButton.onClick.AddListener(() =>
        {
            HopEnvController.Current.StartVisit(string.Empty);
        });

        // A tutorial begin requests the auto-scroll, and its end re-enables the ScrollRect that
        // CheckAutoScroll disabled.
        visitNeighbour.GetComponent<TutorialedObj>().onBegin += VisitNeighbourTutoBegin;
        visitNeighbour.GetComponent<TutorialedObj>().onEnd += TutoEnd;
    }

    void TutoEnd()
    {
        _scrollRect.enabled = true;
    }

    void VisitNeighbourTutoBegin()
    {
        _tutoScrollToVisitButton = true;
        if (_isShow)
            CheckAutoScroll();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        ModelBinder.UnbindProp(ModelPropKey.FacebookLoginLogout.ToString(), FBLogStateChanged);

        EventManager.UnregisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, RefreshFriendViewAfterFriendsChanged);
        EventManager.UnregisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, RefreshFriendViewAfterFriendsChanged);

        visitNeighbour.GetComponent<TutorialedObj>().onBegin -= VisitNeighbourTutoBegin;
        visitNeighbour.GetComponent<TutorialedObj>().onEnd -= TutoEnd;
    }

    public void Update()
    {
        //检查请求中的朋友是否刷新成功
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.A))
        {
            // Debug builds only: A adds a randomly named test friend, C clears all friends, H
            // hides the panel and S shows it.
            GameManager.Instance.User.AddFriendModel("testfriend"+UnityEngine.Random.Range(0,10000000));
        }
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.C))
        {
            GameManager.Instance.User.ClearFriendModels();
        }

        // Non-forced pass on every frame, so only views whose index enters or leaves the window
        // are touched.
        RefreshEndlessGrid(false);

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.H)) {
            Hide(HopEnvStatus.Cutscene, String.Empty, CutsceneStartType.Block);
        } else if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.S)) {
            Show();
        }
    }

    /// <summary>
    /// 根据朋友列表刷新Grid(网格)显示数据
    /// forceUpdate 是否强制刷新，即不参考 layoutVisibleItemIndexPre ，条件 item.index >= _index && item.index <= _index + count - 1
    /// </summary>
    public void RefreshEndlessGrid(bool forceUpdate)
    {
        // Truncation gives whole columns scrolled off. With width 200 and x at -450, 2.25 becomes
        // 2 and the minimum is 10; the maximum is 10+15-1=24 with the defaults. A positive x
        // (overscroll) gives a result at or below zero, which is clamped to 0.
        int visibleMinItemIndex = (int)(-itemHolder.anchoredPosition.x / layoutItemWidth) * layoutRowCount;//　当前列已经滚动出去的个数
        int visibleMaxItemIndex = visibleMinItemIndex + layoutRowCount * layoutColCount - 1;    // 最大可视的个数

        // 边界处理　将最大最小控制在区间内
        if (visibleMinItemIndex < 0)
            visibleMinItemIndex = 0;
        // With 3 friends the maximum becomes 2; with none it becomes -1, so the loops below bind
        // nothing.
        if (visibleMaxItemIndex >= friends.Count)
            visibleMaxItemIndex = friends.Count - 1;

        // 检测是否要回收已经出界的元素
        var node = endlessItemsVisible.First;
        while (node != null)
        {
            // Next is read before Remove, because a removed node no longer links to the rest of
            // the list.
            var next = node.Next;

            // 强制回收　或者　已经出界的缓存回收
            if (forceUpdate || node.Value.index < visibleMinItemIndex || node.Value.index > visibleMaxItemIndex)
            {
                endlessItemsInvisible.AddLast(node.Value);  // 回收
                node.Value.gameObject.SetActive(false);     // 强制回收的话，这里会锁定不可见的缓存
                endlessItemsVisible.Remove(node);
            }

            node = next;
        }

        // 检测是否有进入显示范围的我们还没有缓存
        LinkedList<int> awakeItemOfIndexes = new LinkedList<int>();  // 新进入可视范围的 Index

        for (int itemIndex = visibleMinItemIndex; itemIndex <= visibleMaxItemIndex; itemIndex++)
        {
            // Indexes that were already inside last frame's window still have a bound, visible
            // view and are skipped. Going from 0–14 to 5–19 rebinds only 15–19, after views 0–4
            // were recycled above.
            if (forceUpdate || itemIndex < layoutVisibleMinItemIndexPre || itemIndex > layoutVisibleMaxItemIndexPre)
            {
                awakeItemOfIndexes.AddLast(itemIndex);
            }
        }

        // 解决折叠时只刷新缓存可见 Item 创建缓存、移除缓存
        foreach (int itemIndex in awakeItemOfIndexes)
        {
            // add
            MapUISocialItem item = endlessItemsInvisible.Last.Value;
            endlessItemsInvisible.RemoveLast();
            item.gameObject.SetActive(true);
            // Setting model also hooks the friend's waiting-server callback to this view.
            item.model = friends[itemIndex];
            item.index = itemIndex;
            item.UpdateUI();
            UpdateItemTrans(item);
            endlessItemsVisible.AddLast(item);
        }


        // 强制刷新的话，重置所有元素的位置
        if (forceUpdate)
        {
            foreach (MapUISocialItem item in endlessItemsInvisible)
            {
                // 必须在这里统一处理掉，由于ScrollRect是受限的，当它在init的过程中Content.y坐标变化的话会导致缓存不正确
                RectTransform contentItem = item.transform.GetChild(0).GetComponent<RectTransform>();
                contentItem.anchoredPosition = Vector3.zero;
            }
        }

        // Stored after binding so the next frame compares against the window just drawn.
        layoutVisibleMaxItemIndexPre = visibleMaxItemIndex;
        layoutVisibleMinItemIndexPre = visibleMinItemIndex;
    }

    public void UpdateItemTrans(MapUISocialItem item)
    {
        // With 5 rows, index 7 lands in column 7/5=1, row 7%5=2, that is one width right of and
        // two heights below the first slot.
        item.GetComponent<RectTransform>().anchoredPosition = new Vector2(
            firstItemAnchorPos.x + item.index / layoutRowCount * layoutItemWidth,
            firstItemAnchorPos.y - item.index % layoutRowCount * layoutItemHeight);
    }

    private void RefreshFaceButtonsState(object obj=null)
    {
        // A non-null value means the call came from the login-state binding, which ends the
        // connecting overlay opened by the connect button.
        if(obj != null)
            ConnectingServerCanvas.instance.Hide();

        if (FacebookHelper.Instance.IsLoggedIn)
        {
            facebookItemConnect.gameObject.SetActive(false);
            facebookItemInvite.gameObject.SetActive(true);
        }
        else
        {
            // Logged out: each refresh records the connect entry being shown.
            Tracker.Instance.StartFbLogin(SocialTrackSource.SocialPanel, FBLoginTrackAction.ShowEntry);
            facebookItemConnect.gameObject.SetActive(true);
            facebookItemInvite.gameObject.SetActive(false);
        }
    }

    public override void Show()
    {
        base.Show();

        _isShow = true;

        // 每次显示时（可能刚连通Facebook）都检查是否有图片丢失
        FacebookHelper.Instance.CheckDownloadPicture();

        // The prefab itself becomes the first pool member, and the loop adds
        // layoutColCount*layoutRowCount-1 clones, 14 with the defaults.
        if (layoutItemWidth == 0)
        {
            // 首次打开的时候 itemPrefab 还处于激活状态我们要把它掏出来隐藏掉并且缓存为 inVisible
            RectTransform itemTrans = itemPrefab.GetComponent<RectTransform>();
            layoutItemWidth = itemTrans.sizeDelta.x;
            layoutItemHeight = itemTrans.sizeDelta.y;
            itemPrefab.gameObject.SetActive(false);

            itemPrefab.box = this;

            endlessItemsInvisible.AddLast(itemPrefab);

            int newItemCount = layoutColCount * layoutRowCount;
            firstItemAnchorPos = itemTrans.anchoredPosition;
            for (int i = 0; i < newItemCount - 1; i++)
            {
                MapUISocialItem newItem = (MapUISocialItem)Instantiate(itemPrefab);
                Transform itemTrans1 = newItem.transform;
                // Each clone is parented under itemHolder with z, rotation and scale reset, so it
                // lays out like the prefab.
                itemTrans1.SetParent(itemHolder);
                itemTrans1.localPosition = new Vector3(itemTrans1.localPosition.x, itemTrans1.localPosition.y, 0);
                itemTrans1.localRotation = Quaternion.identity;
                itemTrans1.localScale = Vector3.one;

                newItem.box = this;

                endlessItemsInvisible.AddLast(newItem);
            }
        }

        // RefreshFriendView must run before the forced grid refresh, which reads friends. It also
        // resets the scroll to the origin, so the window starts at index 0.
        RefreshVisitCountView();
        RefreshFriendView();
        RefreshEndlessGrid(true);
        RefreshFaceButtonsState();

        visitorGroup.FadeInAnim();

        // Stops the slide templates left by an earlier Show or Hide before starting the slide-in
        // from 1920 to the right.
        ClearCurveTemplates();
        _isAction = true;

        float delayTime = 0f;

        CreateCurveTemplateIn(content, delayTime, 1920f);

        // Performs a tutorial scroll that was requested while the panel was hidden.
        CheckAutoScroll();
    }

    /// <summary>
    /// 当打开邻居界面，跳转到邻居按钮
    /// </summary>
    private void CheckAutoScroll()
    {
        if (_tutoScrollToVisitButton)
        {
            _scrollRect.enabled = false;
            _tutoScrollToVisitButton = false;

            // The flag is cleared and the ScrollRect stays disabled here; TutoEnd turns it back
            // on.
            if (friends.Count < 6)      // 没有按钮时无需自动滚动
                return;

            // Child 1 is the same mask that the friend refresh resizes, used here as the visible
            // width.
            RectTransform buttonRect = transform.GetChild(1).GetComponent<RectTransform>();
            float itemHolderWidth = itemHolder.sizeDelta.x;    // 表格宽
            float buttonRectWidth = buttonRect.rect.width;         //  视区宽
            if (itemHolderWidth > buttonRectWidth)
            {
                // With a holder 2430 wide and a viewport of 1920, maxX is 510. A button at 800 is
                // clamped to 510, so after 1.2 s the holder eases 510 to the left over 0.6 s
                // without passing the end.
                float maxX = itemHolderWidth - buttonRectWidth;
                float neighborButtonX = visitNeighbour.anchoredPosition.x;          // 访问按钮距离当前位置
                if (neighborButtonX > maxX)     // 如果访问按钮靠后，那么只滚动到最大距离，否则距离照旧
                    neighborButtonX = maxX;

                itemHolder.gameObject.RunActions(
                    new QuabeRex.Actions.MTDelayTime(1.2f),
                    new MTEaseOut(new MTUIAnchorPositionChangeTo(0.6f, new Vector2(itemHolder.anchoredPosition.x - neighborButtonX, itemHolder.anchoredPosition.y)), 1));
            }
        }
    }

    private void RefreshVisitCountView()
    {
        visitorTotal.text = GameManager.Instance.User.currentVisitCount.ToString();
        int newVisitCount = GameManager.Instance.User.NewVisitCount;
        // The badge's parent is hidden when there are no new visits, while the number is still
        // written.
        visitorNew.transform.parent.gameObject.SetActive(newVisitCount > 0);
        visitorNew.text = newVisitCount.ToString();
    }

    private void FBLogStateChanged(object obj = null)
    {
        // Returns when the component is destroyed or not active in the hierarchy, so hidden panels
        // do not rebuild.
        if (Equals(null) || gameObject == null || !gameObject.activeInHierarchy)
        {
            return;
        }
        RefreshFaceButtonsState(obj);
        // The friend filter depends on the login state, so the list is re-read after every login
        // change.
        RefreshFriendViewAfterFriendsChanged(GameManager.Instance.User);
    }

    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        base.Hide(delay, status, cutscene, type);

        _isShow = false;
        _tutoScrollToVisitButton = false;

        GameManager.Instance.User.ResetlastVisitCount();

        visitorGroup.FadeOutAnim();

        ClearCurveTemplates();

        // Slides 3500 left over 0.3 s; unlike the slide-in, the start position is not moved first.
        CreateCurveTemplateOut(content, 0f, 3500f);
        base.Hide(delay, status, cutscene, type);
    }

    private void AdapteBaseFriendCount()
    {
        // Fewer than 5 friends turns horizontal dragging off.
        if(friends.Count < 5)       // 没有那么长，取消可拖
        {
            _scrollRect.horizontal = false;
        }
        else
        {
            _scrollRect.horizontal = true;
        }
    }

    public void RefreshFriendViewAfterFriendsChanged(UserModel userModel)
    {
        if (Equals(null) || gameObject == null || !gameObject.activeInHierarchy)
            return;

        // Events for any UserModel other than the current user are ignored.
        if (!userModel.CurrUser)
        {
            return;
        }

        //在显示朋友时考虑facebook是否连通  06/28 2015
        friends = userModel.GetFriendsByType(FriendActionType.None, string.Empty, FacebookHelper.Instance.IsLoggedIn ? FriendType.All : FriendType.NotFBFriends);

        if (friends == null)
            friends = new List<FriendModel>();

        AdapteBaseFriendCount();

        // Slots are the friends plus the visit button and the Facebook item. With 7 friends and 5
        // rows, ceil(9/5)=2 columns, so the width is 2*width+30.
        itemHolder.sizeDelta = new Vector2(Mathf.CeilToInt((friends.Count + 2) * 1.0f / layoutRowCount) * layoutItemWidth + 30.0f, itemHolder.sizeDelta.y);

        // 更新按钮的位置
        visitNeighbour.anchoredPosition = new Vector2(
            firstItemAnchorPos.x + friends.Count / layoutRowCount * layoutItemWidth,
            firstItemAnchorPos.y - friends.Count % layoutRowCount * layoutItemHeight);
        facebookItem.anchoredPosition = new Vector2(
            firstItemAnchorPos.x + (friends.Count + 1) / layoutRowCount * layoutItemWidth,
            firstItemAnchorPos.y - (friends.Count + 1) % layoutRowCount * layoutItemHeight);

        // 由于访问邻居按钮并不在固定位置，所以我们在这里需要根据是否有朋友的情况调整一层遮罩的大小
        RectTransform mask = transform.GetChild(1).GetComponent<RectTransform>();

        // One column plus the side margin on both sides. The height covers the friends plus the
        // two buttons; firstItemAnchorPos.y is negated, so with 0 friends the height is -2y plus
        // two item heights.
        if (friends.Count < 2)      // 少于两个按钮，往小了缩
        {
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, firstItemAnchorPos.x * 2 + layoutItemWidth);
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -firstItemAnchorPos.y * 2 + layoutItemHeight * (friends.Count + 2));
        }
        else if (friends.Count < 5)     // 少于五个按钮，按最小的 2 列显示
        {
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, firstItemAnchorPos.x * 2 + layoutItemWidth * 2);
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentDefaultSize.y);
        }
        else        // 否则和默认大小保持一致
        {
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentDefaultSize.x);
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentDefaultSize.y);
        }

        // Unlike RefreshFriendView, the scroll position is kept and the forced grid refresh
        // happens here.
        RefreshEndlessGrid(true);
    }

    public void RefreshFriendView()
    {
        //在显示朋友时考虑facebook是否连通  06/28 2015
		friends = GameManager.Instance.User.GetFriendsByType(FriendActionType.None, string.Empty, FacebookHelper.Instance.IsLoggedIn ? FriendType.All : FriendType.NotFBFriends);

        if (friends == null)
            friends = new List<FriendModel>();

        AdapteBaseFriendCount();


        #region 刷新滚动列表

        // Resets the scroll to the origin and leaves the grid refresh to the caller, as Show does
        // right after.
        itemHolder.anchoredPosition = Vector2.zero;

        itemHolder.sizeDelta = new Vector2(Mathf.CeilToInt((friends.Count + 2) * 1.0f / layoutRowCount) * layoutItemWidth + 30.0f, itemHolder.sizeDelta.y);

        // 更新按钮的位置
        visitNeighbour.anchoredPosition = new Vector2(
            firstItemAnchorPos.x + friends.Count / layoutRowCount * layoutItemWidth,
            firstItemAnchorPos.y - friends.Count % layoutRowCount * layoutItemHeight);
        facebookItem.anchoredPosition = new Vector2(
            firstItemAnchorPos.x + (friends.Count + 1) / layoutRowCount * layoutItemWidth,
            firstItemAnchorPos.y - (friends.Count + 1) % layoutRowCount * layoutItemHeight);

        // 由于访问邻居按钮并不在固定位置，所以我们在这里需要根据是否有朋友的情况调整一层遮罩的大小
        RectTransform mask = transform.GetChild(1).GetComponent<RectTransform>();

        if (friends.Count < 2)      // 少于两个按钮，往小了缩
        {
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, firstItemAnchorPos.x * 2 + layoutItemWidth);
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -firstItemAnchorPos.y * 2 + layoutItemHeight * (friends.Count + 2));
        }
        else if (friends.Count < 5)     // 少于五个按钮，按最小的 2 列显示
        {
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, firstItemAnchorPos.x * 2 + layoutItemWidth * 2);
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentDefaultSize.y);
        }
        else        // 否则和默认大小保持一致
        {
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentDefaultSize.x);
            mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentDefaultSize.y);
        }


        #endregion
    }

    #region Animation

    private CurveTemplate CreateCurveTemplateIn(Transform target, float delayTime, float distanceX)
    {
        CurveTemplate template = AssetUtility.CreateCurveTemplate("window2_in");
        template.target = target;
        template.info.delay = delayTime;
        template.info.duration = 1;

        template.info.distanceX = -distanceX;
        // The target is moved distanceX to the right before the template runs with the negated
        // distance over one second.
        template.target.GetComponent<RectTransform>().anchoredPosition = Vector3.right * distanceX;

        template.isExecute = true;
        // Each call makes a new template, so Add never meets a duplicate key.
        _currCurveTemplates.Add(template, template.target);

        return template;
    }

    private CurveTemplate CreateCurveTemplateOut(Transform target, float delayTime, float distanceX)
    {
        CurveTemplate template = AssetUtility.CreateCurveTemplate("window2_out");
        template.target = target;
        template.info.delay = delayTime;
        template.info.duration = 0.3f;

        template.info.distanceX = -distanceX;

        template.isExecute = true;
        _currCurveTemplates.Add(template, template.target);

        return template;
    }

    private void ClearCurveTemplates()
    {
        var enumerator = _currCurveTemplates.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Only templates still pointing at their recorded target are stopped, then the map is
            // emptied for the next Show or Hide.
            if (enumerator.Current.Key.target == enumerator.Current.Value)
            {
                enumerator.Current.Key.isExecute = false;
            }
        }
        _currCurveTemplates.Clear();
    }

    #endregion
}
