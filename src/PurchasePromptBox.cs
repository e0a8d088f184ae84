/*
 * Shows the outcome of an in-app purchase. On each show, UpdateInfo fills either the success view
 * (item icon, diamond amount, unlimited-energy time and one extra award) or the failure view
 * (texts chosen by the result type). UpdatePurchaseResult then grants the awards and saves, or it
 * drops a stored failed result. A delay entry is registered on the gold display for granted
 * diamonds. OnContinue removes that entry, flies the diamonds and hides the panel once the
 * animation ends, and _coldIsFlying stops repeated taps from starting a second flight.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Purchase;

public class PurchasePromptBox : PopupPanel
{
    public GameObject failedView;
    public GameObject succView;
    public Image succIcon;
    public UITextLanguage succName;
    public Button succButton;
    public FlyProp flyProp;
    public UITextLanguage failedTitle;
    public UITextLanguage failedDes;
    public UITextLanguage failedButton;
    private PurchasePromptBoxInfo _info;
    public GameObject infoUnlimite;
    public GameObject infoGold;
    public GameObject infoItem;
    /// <summary>
    /// Reset on each show so that the fly path can run once per showing.
    /// </summary>
    private bool _coldIsFlying = false;
    /// <summary>
    /// Handle returned by goldPropertyView.AddDelayInfo. It stays null unless the shown purchase
    /// granted diamonds.
    /// </summary>
    private PropertyViewDelayInfo<int> _goldDelayInfo;
    public void UpdateInfo(PurchasePromptBoxInfo info)
    {
        _info = info;
        if (info.type == MTPurchaseResult.Success)
        {
            Sprite iconSprite = AssetUtility.CreateIconImage(info.item.icon);
            float iconW = iconSprite.rect.width;
            float iconH = iconSprite.rect.height ;
            RectTransform imgRT = succIcon.GetComponent<RectTransform>();
            float imgW = imgRT.sizeDelta.x;
            // Keeps the image width and scales the height to the sprite's aspect ratio. For
            // example, a 200x100 sprite in a 150-wide image gives a height of 75.
            imgRT.sizeDelta = new Vector2(imgW, imgW * iconH / iconW);
            succIcon.sprite = iconSprite;
            
            int gold = info.item.GetAwardNum(SysteItemType.Diamond);
            if(gold > 0)
            {
                infoGold.transform.GetComponentInChildren<Text>().text = gold.ToString();
            }
            else {
                infoGold.gameObject.SetActive(false);
            }

            int unlimit = info.item.GetAwardNum(SysteItemType.UnlimitEnergy);
            if (unlimit > 0)
            {
                infoUnlimite.transform.GetComponentInChildren<Text>().text = UserInfo.FormatUnlimitedTime(unlimit);
            }
            else
            {
                infoUnlimite.gameObject.SetActive(false);
            }

            // Only the first award that is neither Diamond nor UnlimitEnergy is shown, because the
            // loop breaks after filling infoItem. With no such award, infoItem stays hidden.
            var awardItems = info.item.awardItems;
            infoItem.SetActive(false);
            for (int i = 0; i < awardItems.Count ; i++ )
            {
                SystemAwardItem item = awardItems[i];
                if (item.type == SysteItemType.Diamond || item.type == SysteItemType.UnlimitEnergy)
                {
                    continue;
                }
                infoItem.SetActive(true);
                Image itemIcon = infoItem.GetComponentInChildren<Image>();
                itemIcon.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
                itemIcon.SetNativeSize();
                infoItem.GetComponentInChildren<Text>().text = "X" + item.num.ToString();
                break;
            }

            succName.langKeyTail = info.item.iapKey;

            succView.SetActive(true);
            failedView.SetActive(false);
        }
        else
        {
            succView.SetActive(false);
            failedView.SetActive(true);

            // Any result other than Invalid or ServerError uses the "failed" key tail, and the
            // same tail is set on the title, the description and the button.
            string langKeyTail = "failed";
            if (info.type == QuabeRex.Purchase.MTPurchaseResult.Invalid)
            {
                langKeyTail = "invalid";
            }
            else if (info.type == QuabeRex.Purchase.MTPurchaseResult.ServerError)
            {
                langKeyTail = "serverError";
            }

            failedTitle.langKeyTail = langKeyTail;
            failedDes.langKeyTail = langKeyTail;
            failedButton.langKeyTail = langKeyTail;
        }
        // Granting or cleanup runs after the view is filled, on every call to UpdateInfo.
        UpdatePurchaseResult();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnContinue();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        this._coldIsFlying = false;
        this._goldDelayInfo = null;
        this.UpdateInfo(_popupPanelAnimInfo.data as PurchasePromptBoxInfo);
    }

    public void OnContinue()
    {
        // The fly path needs both a success result and a flyProp. Otherwise the panel hides at
        // once.
        if (_info.type == MTPurchaseResult.Success && flyProp != null)
        {
            if (this._coldIsFlying)
            {
                return;
            }
            this._coldIsFlying = true;
            // The fly amount is the purchase's diamond award. The delay entry added in
            // UpdatePurchaseResult is removed before the flight starts.
            this.flyProp.item.num = _info.item.GetAwardNum(SysteItemType.Diamond);
            if (this._goldDelayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(this._goldDelayInfo);
            }
            // Hiding waits for the fly callback, so the panel stays open until the animation
            // finishes.
            this.flyProp.Fly(() => 
                {
                    PopupPanelManager.Current.HidePurchasePromptBox(this, _info);
                },null);
        }
        else
        {
            PopupPanelManager.Current.HidePurchasePromptBox(this, _info);
        }
    }

    private void UpdatePurchaseResult()
    {
        var billingHelper = PurchaseBillingHelper.Instance;
        if (_info.type == MTPurchaseResult.Success)
        {
            // Called with the item's iapID and 0 before any award is granted. Its return value is
            // not used here.
            billingHelper.GetFristPurchaseResult(_info.item.iapID, 0);

            for (int i = 0; i < _info.item.awardItems.Count; i++)
            {
                var awardItem = _info.item.awardItems[i];
                GameManager.Instance.User.GetAward(awardItem,TrackGotSource.IAP);
                if (awardItem.type == SysteItemType.Diamond)
                {
                    SoundManager.Instance.PlayPurchaseCoins();
                    // The delay is float.MaxValue, so the entry stays until OnContinue removes it.
                    _goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, awardItem.num);
                }
            }

            // The purchase record is added and the data saved only after the loop has granted
            // every award.
            GameManager.Instance.User.AddPurchaseRecord(_info.item);
            GameManager.Instance.SaveData();
        }
        else
        {
            // Per call, only the first non-success result stored for this iapID is removed.
            // Success entries and any later failures stay.
            var resultList = billingHelper.GetPurchaseResults(_info.item.iapID);
            for (int i = 0; i < resultList.Count; i++)
            {
                var result = resultList[i];
                if (result.code != MTPurchaseResult.Success)
                {
                    billingHelper.RemovePurchaseResult(result);
                    break;
                }
            }
        }
    }
}
