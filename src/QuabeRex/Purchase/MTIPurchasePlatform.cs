/*
 * Defines a base purchase platform component that holds item configuration and reports purchase
 * progress through four delegate events. The base methods do nothing or return MTPurchaseManager's
 * default prices, so a subclass supplies real store behaviour and raises events through the
 * protected Invoke helpers. MTPurchaseManager subscribes to the delegates first and then calls
 * Init, which stores the info object in _info.
 */
namespace QuabeRex.Purchase
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// Plain data record for one purchasable item, filled by the constructor but open to change
    /// through its public fields.
    /// </summary>
    public class MTIPurchasePlatformItem
    {
        public string             key;
        public float              defautPrice;
        public MTIPurchasePlatformItemType type;

        public MTIPurchasePlatformItem (
            string key_,
            float defaultPrice_,
            MTIPurchasePlatformItemType type_
        )
        {
            key = key_;
            defautPrice = defaultPrice_;
            type = type_;
        }
    }

    /// <summary>
    /// Configuration handed to Init; MTPurchaseManager.Init overwrites debugInfo with its own flag
    /// before passing it on.
    /// </summary>
    public class MTIPurchasePlatformInfo
    {
        public bool debugInfo;
        public int version;

        /// <summary>
        /// Created empty so callers can add items without allocating the dictionary themselves.
        /// </summary>
        public Dictionary<string, MTIPurchasePlatformItem> items = new Dictionary<string, MTIPurchasePlatformItem>();
    }

    public class MTIPurchasePlatform : MonoBehaviour
    {
        public delegate void OnPurchaseStarted  (string key);
        public delegate void OnPurchaseCancelled(string key);
        public delegate void OnPurchaseError    (string key, string errorInfo);
        public delegate void OnPurchaseFinished (string key, Dictionary<string, string> extra);

        public OnPurchaseStarted   onPurchaseStarted;
        public OnPurchaseCancelled onPurchaseCancelled;
        public OnPurchaseError     onPurchaseError;
        public OnPurchaseFinished  onPurchaseFinished;

        /// <summary>
        /// Set by Init and null until then.
        /// </summary>
        protected MTIPurchasePlatformInfo _info;

        //
        // Public Functions
        //

        public virtual void Init(MTIPurchasePlatformInfo info)
        {
            _info = info;
        }

        /// <summary>
        /// Does nothing in the base class, so no event fires and MTPurchaseManager keeps its
        /// pending key until a subclass reports an outcome.
        /// </summary>
        public virtual void PurchaseItem (string key)
        {
        }

        public virtual string PriceStringOfItem (string key)
        {
            return MTPurchaseManager.DEFAULT_PRICEOFITEM_STRING;
        }

        /// <summary>
        /// Returns false to show that cents and currency hold the manager's defaults rather than a
        /// real store price.
        /// </summary>
        public virtual bool PriceCentsAndCurrencyOfItem (string key, out int cents, out string currency)
        {
            cents    = MTPurchaseManager.DEFAULT_PRICEOFITEM_CENT;
            currency = MTPurchaseManager.DEFAULT_PRICEOFITEM_CURRENCY;
            return false;
        }

        public virtual double PriceDoubleOfItem (string key)
        {
            return MTPurchaseManager.DEFAULT_PRICEOFITEM_DOUBLE;
        }

        //
        // Common Functions
        //

        protected void InvokeOnPurchaseStarted (string key)
        {
            // The null check avoids a NullReferenceException when no handler is subscribed; the
            // other Invoke helpers repeat this pattern.
            if(null != onPurchaseStarted) {
                onPurchaseStarted(key);
            }
        }

        protected void InvokeOnPurchaseCancelled (string key)
        {
            if(null != onPurchaseCancelled) {
                onPurchaseCancelled(key);
            }
        }

        protected void InvokeOnPurchaseError (string key, string errorInfo)
        {
            if(null != onPurchaseError) {
                onPurchaseError(key, errorInfo);
            }
        }

        protected void InvokeOnPurchaseFinished (string key, Dictionary<string, string> extra)
        {
            if(null != onPurchaseFinished) {
                onPurchaseFinished(key, extra);
            }
        }
    }
}
