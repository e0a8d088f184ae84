/*
 * Energy popup with two layouts. When energy is full it offers sending energy to friends;
 * otherwise it shows the refill countdown with buy and ask-friends buttons. It binds to the user
 * energy property so the view refreshes on every change. Buying spends diamonds to fill energy or,
 * when diamonds are short, hands over to the diamond shop. Each exit passes the EnergyBoxInfo from
 * the show data, whose backType decides whether the level start box is reopened.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 生命开始界面
/// </summary>
public class EnergyBox : PopupPanel
{
    private RectTransform _mainContentRect;
    public GameObject fullView;
    public GameObject countdownView;
    public GameObject titleFull;
    public GameObject titleCountDown;
    public Text countdownText;
    public Text countdownBuyButtonCostText;
    public GameObject countdownAskButton;
    public GameObject fullSendButton;
    public FlyProp flyProp;

    public float panelHeight1 = 809;
    public float panelHeight2 = 930;

    /// <summary>
    /// Taken from the show data and handed to the next popups so they can return to this box.
    /// </summary>
    private EnergyBoxInfo _energyBoxInfo;
    [SerializeField] private AdsButtonEnergy _adsButton;

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    protected override void Awake()
    {
        base.Awake();
        // Cached before the binding below, since its callback runs UpdateView, which resizes this
        // rect.
        _mainContentRect = mainContent as RectTransform;
        LangConfig lang = LangConfig.Current;
        countdownBuyButtonCostText.text = string.Format("{0}", CommonConfig.diamondPriceOfFullEnergy);
        ModelBinder.BindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);
        bool fbActived = FacebookHelper.Instance.active;
        // Friend buttons are shown only when the Facebook helper reports active, checked once in
        // Awake.
        fullSendButton.SetActive(fbActived);
        countdownAskButton.SetActive(fbActived);
    }

    protected override void OnDestroy()
    {
        // Removes the handler registered in Awake so energy changes no longer reach a destroyed
        // panel.
        ModelBinder.UnbindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _adsButton.CheckVisibleAndSetActive(true);
        flyProp.gameObject.SetActive(true);
        //我们采取返回回调代替强制返回上个界面的方式，目前来看是可行的
        _energyBoxInfo = _popupPanelAnimInfo.data as EnergyBoxInfo;
        UpdateView();
    }

    private void UpdateView()
    {
        EnergyStatus info = GameManager.Instance.User.EnergyStatus;
        LangConfig lang = LangConfig.Current;
        if (info.IsFull)
        {
            fullView.SetActive(true);
            countdownView.SetActive(false);
            titleFull.SetActive(true);
            titleCountDown.SetActive(false);
            // Panel height follows the layout: panelHeight1 when full, panelHeight2 during the
            // countdown.
            _mainContentRect.sizeDelta = new Vector2(_mainContentRect.sizeDelta.x, panelHeight1);
        }
        else
        {
            fullView.SetActive(false);
            countdownView.SetActive(true);
            titleFull.SetActive(false);
            titleCountDown.SetActive(true);
            countdownText.text = StringUtil.FormatTime(info.lastEnergyCount);
            _mainContentRect.sizeDelta = new Vector2(_mainContentRect.sizeDelta.x, panelHeight2);
        }
    }

    /// <summary>
    /// 点击购买
    /// </summary>
    public void OnBuy()
    {
        //购买，消耗钻石
        UserModel user = GameManager.Instance.User;
        int cost = CommonConfig.diamondPriceOfFullEnergy;
        if (cost > user.Cash)
        {
            // Not enough diamonds: the shop gets this box's info and type so it can come back, and
            // this box hides with Recover.
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.EnergyBox, _energyBoxInfo,
                typeof (EnergyBox)));
            PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto,
                EnergyBoxGotoType.Diamond.ToString());
        }
        else
        {
            user.ReduceCash(cost, UseCashSourceType.EnergyBuy, "-1");
            var curr = user.EnergyStatus.Energy;
            user.EnergyStatus.FullEnergy();
            // The gain is measured as a difference; for example, energy going from 2 to 5 flies 3.
            curr = user.EnergyStatus.Energy - curr;
            flyProp.item.num = curr;
            flyProp.Fly();
            CheckClose(PopupPanelCloseType.OK);
        }
    }

    /// <summary>
    /// 点击直接向好友索要
    /// </summary>
    public void OnAskFriends()
    {
        PopupPanelManager.Current.ShowSendMessageBox(new SendMessageInfo(typeof (EnergyBox), _energyBoxInfo,
            FriendActionType.Ask, UserModel.GetSystemId(SysteItemType.Energy, 0), null));
        PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto,
            EnergyBoxGotoType.AskFriend.ToString());
    }
    /// <summary>
    /// 点击将满生命值状态点击发送给好友
    /// </summary>
    public void OnSendFriends()
    {
        PopupPanelManager.Current.ShowSendMessageBox(new SendMessageInfo(typeof(EnergyBox), _energyBoxInfo,
            FriendActionType.Send, UserModel.GetSystemId(SysteItemType.Energy, 0), null));
        PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto,
            EnergyBoxGotoType.AskFriend.ToString());
    }


    /// <summary>
    /// Chooses how the box leaves. When opened from LevelStart, it reopens the start box if energy
    /// is above zero, goes to the map when energy is zero in a level scene, and hides with Recover.
    /// For any other source it hides with Normal.
    /// </summary>
    private void CheckClose(PopupPanelCloseType type)
    {
        //判断一下如果是第一次显示确保前面有打开开始界面
        PopupPanelWayType wayType = PopupPanelWayType.Recover;
        if (_energyBoxInfo.backType == typeof (LevelStart))
        {
            if (GameManager.Instance.User.EnergyStatus.Energy > 0)
            {
                PopupPanelManager.Current.ShowStartBox(LevelStart.LevelId, PopupPanelWayType.Recover);
            }
            else if (GameManager.Instance.isLevelScene())
            {//退回地图开启关卡
                GameManager.Instance.GotoMapScene();
            }
        }
        else
        {
            wayType = PopupPanelWayType.Normal;
        }
        PopupPanelManager.Current.HideEnergyBox(this, wayType, type);
    }

    public void OnClose()
    {
        CheckClose(PopupPanelCloseType.Close);
    }

    //处理返回键
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}

/// <summary>
/// 购买提示信息
/// </summary>
public class EnergyBoxInfo
{
    //返回回调类型
    public System.Type backType;

    public EnergyBoxInfo(System.Type backType_)
    {
        backType = backType_;
    }
}
