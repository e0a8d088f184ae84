/*
 * One entry in the diamond shop. UpdateDiamondPayItem binds it to a pay item, resolves the IAP
 * item and store ID, and fills the icon, badges, award rows, price and localized name. OnBuy
 * tracks the click and starts the store purchase with this entry as listener. The started and
 * finished callbacks report to the owning DiamondShopBox and show the purchase result prompt.
 */
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 钻石商店条目
/// </summary>
public class DiamondShopItem : MonoBehaviour, MTPurchaseManagerPurchaseListener
{
    public GameObject hotIcon;
    public GameObject bestValueIcon;
    public Image icon;
    public Text num;
    public UITextLanguage name;
    public Text price;

    /// <summary>
    /// 为了适应特价金币银币等
    /// </summary>
    /// <value>The information list.</value>
    public GameObject[] InfoList;

    private DiamondShopBox _diamondShopBox;
    private DiamondPayItem _diamondPayItem;
    private PaySourceVia _paySourceVia;
    private IAPItem _iapItem;
    /// <summary>
    /// Resolved store product ID, used for the price string, tracking and the purchase call.
    /// </summary>
    private string _iapID;

    public void UpdateDiamondPayItem(DiamondShopBox diamondShopBox, DiamondPayItem item, PaySourceVia paySourceVia)
    {
        _diamondShopBox = diamondShopBox;
        _diamondPayItem = item;
        _paySourceVia = paySourceVia;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_diamondPayItem.iapKey);
        _iapID = IAPConfig.Current.GetIAPIDByItem(_iapItem);
        gameObject.SetActive(true);
        // special 1 shows the hot badge, 2 the best-value badge, and any other value neither.
        hotIcon.SetActive(_diamondPayItem.special == 1);
        bestValueIcon.SetActive(_diamondPayItem.special == 2);
        ImageUtil.SetImageWithSpriteNativeSize(icon, AssetUtility.CreateIconImage(_diamondPayItem.icon));
        // Award rows are used only when exactly three are wired; otherwise the single num text
        // shows the pay item's count.
        if (InfoList != null && InfoList.Length == 3)
        {
            // Row layout per award count: one award uses row 0, two use rows 1 and 2, three use
            // all rows.
            switch (_iapItem.awardItems.Count)
            {
                case 0:
                    InfoList[0].SetActive(false);
                    InfoList[1].SetActive(false);
                    InfoList[2].SetActive(false);
                    break;
                case 1:
                    InfoList[0].SetActive(true);
                    InfoList[1].SetActive(false);
                    InfoList[2].SetActive(false);
                    break;
                case 2:
                    InfoList[0].SetActive(false);
                    InfoList[1].SetActive(true);
                    InfoList[2].SetActive(true);
                    break;
                case 3:
                    InfoList[0].SetActive(true);
                    InfoList[1].SetActive(true);
                    InfoList[2].SetActive(true);
                    break;
            }
            int j = 0;
            int k = 0;
            // Walks the rows in order and gives each active row the next award. With two awards,
            // row 1 shows award 0 and row 2 shows award 1.
            for (; j < InfoList.Length; j++)
            {
                var item1 = InfoList[j];
                if (!item1.activeSelf) continue;
                var img = item1.transform.Find("IconGold").GetComponent<Image>();
                var txt = item1.transform.Find("NumText").GetComponent<Text>();
                var item2 = _iapItem.awardItems[k];
                k++;
                img.sprite = AssetUtility.CreateSystemItem(item2.type, item2.subType);
                if (item2.type == SysteItemType.UnlimitEnergy)
                {
                    // Unlimited energy is shown as a duration; other awards as numbers formatted
                    // with 6 as the second argument.
                    txt.text = UserInfo.FormatUnlimitedTime(item2.num);
                }
                else
                {
                    txt.text = StringUtil.FormatNum(item2.num, 6);
                }
            }
        }
        else
        {
            num.text = StringUtil.FormatNum(_diamondPayItem.num, 6);
        }
        price.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapID);
        name.langKeyTail = _iapItem.iapKey;
    }

    public void OnBuy()
    {
        Tracker.Instance.Track("shop", new[] {"BuyItem", _paySourceVia.ToString(), _iapID, _iapItem.iapKey});
        MTPurchaseManager.Instance.PurchaseItem(_iapID, _paySourceVia.ToString(), this);
    }

    public void OnPurchaseStarted(string key)
    {
        // These callbacks do not check the key, so the shop box hears about every callback this
        // entry receives.
        _diamondShopBox.StartBuy(this);
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        _diamondShopBox.FinishedBuy();
        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
    }

}
