/*
 * Shows a gift-pack offer popup built from the DiamondPayItem in the show data. It looks up that
 * item's IAP entry for prices and awards, and starts the store purchase with itself as the
 * listener. While a purchase runs, the Purchasing flag hides the buttons, spins a loading image
 * and blocks closing. The finished callback shows a result prompt and hides the popup.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 礼包代码
/// </summary>
public class CoinSaleGiftBoxPop : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Text Price1;
    public Text Price2;
    public Text OriginalPrice;
    public GameObject[] GiftBg;
    public Text UnlimiLife;
    public Text Gold;
    public GameObject ItemGameObject;
    public Image ItemIcon;
    public Text ItemText;
    private DiamondPayItem payItem;
    private IAPItem iapItem;
    public GameObject LoadingImage;
    public GameObject ButtonContent;
    /// <summary>
    /// Set only by OnPurchaseStarted for this item's ID and cleared in OnPurchaseFinished. While it
    /// is true, Close does nothing and Purchase starts no new purchase.
    /// </summary>
    private bool Purchasing;
    public float Speed;
    /// <summary>
    /// Tracking source taken from the show data and sent with every tracking event in this class.
    /// </summary>
    public string sourse;

    public UITextLanguage Title;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        sourse = _popupPanelAnimInfo.trackV4;
        LoadingImage.gameObject.SetActive(false);
        ButtonContent.SetActive(true);
        Purchasing = false;
        UpdateView();
        // iapItem is filled by UpdateView, so this tracking call must come after it.
        Tracker.Instance.Track("giftBox", "BoxShow", sourse, iapItem.iapKey, iapItem.iapID);
    }

    void Update()
    {
        if (LoadingImage.activeSelf)
        {
            Vector3 angle = LoadingImage.transform.localEulerAngles;
            // Speed is in degrees per second around the z axis.
            angle.z += Time.deltaTime*Speed;
            LoadingImage.transform.localEulerAngles = angle;
        }
    }

    void UpdateView()
    {
        // Maps pay grade to a background index. Grades 0 and 1 use 0, grades 2 to 5 use Grade - 1
        // (so Grade 3 picks index 2), and anything else, including negatives, uses 4.
        int grade = 0;
        switch (payItem.Grade)
        {
            case 0:
            case 1:
                grade = 0;
                break;
            case 2:
            case 3:
            case 4:
            case 5:
                grade = payItem.Grade - 1;
                break;
            default:
                grade = 4;
                break;
        }
        for (int i = 0; i < GiftBg.Length; i++)
        {
            GiftBg[i].SetActive(i == grade);
        }
        iapItem = IAPConfig.Current.GetIAPItemByKey(payItem.iapKey);
        Title.langKeyTail = iapItem.iapKey;
        if (iapItem == null)
            return;
        string iapID = IAPConfig.Current.GetIAPIDByItem(iapItem);
        var ItemPrice = MTPurchaseManager.Instance.PriceStringOfItem(iapID);
        Price1.text = ItemPrice;
        Price2.text = ItemPrice;
        string originalPrice = MTPurchaseManager.Instance.PriceStringOfItem(payItem.originalPriceIapId);
        // Falls back to the sale price when the original-price item has no price string, so both
        // labels then show the same value.
        originalPrice = string.IsNullOrEmpty(originalPrice) ? ItemPrice : originalPrice;
        OriginalPrice.text = originalPrice;
        List<SystemAwardItem> items = iapItem.awardItems;
        Gold.text = iapItem.GetAwardNum(SysteItemType.Diamond).ToString();
        int energy = iapItem.GetAwardNum(SysteItemType.UnlimitEnergy);
        UnlimiLife.text = UserInfo.FormatUnlimitedTime(energy, false);
        ItemGameObject.SetActive(false);
        // Only the first award that is neither diamonds nor unlimited energy is shown.
        // ItemGameObject stays hidden when there is no such award.
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item.type == SysteItemType.Diamond || item.type == SysteItemType.UnlimitEnergy)
                continue;
            ItemGameObject.SetActive(true);
            ItemIcon.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
            ItemIcon.SetNativeSize();
            ItemText.text = "X" + item.num;
            break;
        }
    }

    public void Close()
    {
        if (Purchasing)
        {
            return;
        }
        PopupPanelManager.Current.HideSaleGiftBoxUI(this, PopupPanelCloseType.Close);
    }

    public void Purchase()
    {
        Tracker.Instance.Track("giftBox", "GiftBuy", sourse, iapItem.iapKey, iapItem.iapID);
        if (Purchasing)
        {
            return;
        }
        if (iapItem != null)
        {
            MTPurchaseManager.Instance.PurchaseItem(iapItem.iapID, PaySourceVia.GiftBox.ToString(), this);
        }
    }

    //处理返回键
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        Close();
        return true;
    }

    public void OnPurchaseStarted(string key)
    {
        // Only callbacks for this popup's item change its state.
        if (key == iapItem.iapID)
        {
            Purchasing = true;
            LoadingImage.gameObject.SetActive(true);
            ButtonContent.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        if (key == iapItem.iapID)
        {
            Purchasing = false;
            LoadingImage.gameObject.SetActive(false);
            ButtonContent.gameObject.SetActive(true);
            // The result prompt is shown and the popup closed whatever the purchase result.
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, iapItem));
            PopupPanelManager.Current.HideSaleGiftBoxUI(this, PopupPanelCloseType.Close);
        }
    }
}
