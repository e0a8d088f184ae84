/*
 * Supplies billing data for server-side purchase checks: a serializable result record, and a
 * singleton helper that builds billing items enriched with price, player balances and tracking
 * info. MTPurchaseManager calls CreatePurchaseBillingItem when a platform reports a finished
 * purchase, and that call builds its extra data through CreateInfos. OnCheckFinished is left
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Purchase;

namespace QuabeRex
{
    /// <summary>
    /// Server verdict for one key; MTPurchaseManager treats code 0 as success and any other value
    /// as invalid.
    /// </summary>
    [System.Serializable]
    public class PurchaseResult
    {
        public string iapKey;
        public int code;

        public PurchaseResult(string iapKey_, int code_)
        {
            iapKey = iapKey_;
            code   = code_;
        }
    }
}

public class PurchaseBillingHelper : QuabeRex.MTPurchaseBillingHelper
{
    /// <summary>
    /// Set by the first instance's Awake; any later duplicate destroys itself.
    /// </summary>
    public static PurchaseBillingHelper Instance = null;

    private void Awake()
    {
        if(Instance != null && Instance != this) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    //
    // Public Functions
    //
    public override Dictionary<string, object> CreateInfos(string key, Dictionary<string, string> extra)
    {
        Dictionary<string, object> infos = base.CreateInfos(key, extra);

        MTPurchaseManager mgr = MTPurchaseManager.Instance;
        int cents;
        string currency;
        // The return value is ignored, so cents and currency may be the manager's defaults when no
        // store price is known.
        mgr.PriceCentsAndCurrencyOfItem(key, out cents, out currency);
        int coin = QuabeRex.Singleton<GameManager>.Instance.User.Cash;
        int energy = QuabeRex.Singleton<GameManager>.Instance.User.EnergyStatus.Energy;
        var iapItem = IAPConfig.Current.GetIAPItemByID(key);
        // -1 marks a key with no IAP config entry, and the empty iapItemKey below marks the same
        // case.
        int gemNum = iapItem == null ? -1 : iapItem.GetAwardNum (SysteItemType.Diamond);
        string iapItemKey = iapItem == null ? string.Empty : iapItem.iapKey;
        infos.Add ("track_info", Tracker.Instance.TrackPay (gemNum, coin, cents, currency, mgr.PurchaseSourceVia, key, iapItemKey));
        infos.Add ("adjust_info", QuabeRex.Singleton<GameManager>.Instance.AdjustHelper.GetIAPTrackInfo (cents, currency));
        return infos;
    }

    public override QuabeRex.PurchaseBillingItem CreatePurchaseBillingItem (string key, Dictionary<string, string> extra)
    {
        return new QuabeRex.PurchaseBillingItem(
            key,
            appId,
            Tracker.Instance.TrackId.id,
            channelType.ToString(),
            CreateInfos(key, extra)
        );
    }

    //
    // Callbacks
    //

    protected override void OnCheckFinished (int code, string iapKey)
    {
    }
}
