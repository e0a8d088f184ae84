using System.Collections.Generic;

namespace QuabeRex
{
    /// <summary>
    /// One finished store purchase as it goes to the billing server for checking: the store key
    /// of the item, the app, the buyer's tracking id, the sales channel and the purchase's infos
    /// (the store's receipt and the tracking records).
    /// </summary>
    public class PurchaseBillingItem
    {
        public string iapKey;
        public string appId;
        public string uid;
        public string channel;
        public Dictionary<string, object> infos;

        public PurchaseBillingItem(string iapKey_, string appId_, string uid_, string channel_, Dictionary<string, object> infos_)
        {
            iapKey  = iapKey_;
            appId   = appId_;
            uid     = uid_;
            channel = channel_;
            infos   = infos_;
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["iapKey"]  = iapKey;
            data["appId"]   = appId;
            data["uid"]     = uid;
            data["channel"] = channel;
            data["infos"]   = infos;
            return data;
        }
    }
}
