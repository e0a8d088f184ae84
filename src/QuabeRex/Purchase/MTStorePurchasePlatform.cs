/*
 * Sells registered items through store billing and prices them from each item's default price.
 * PurchaseItem checks the key against _info before reporting a start, then turns the store's
 * success callback into a finished purchase and its error callback into a purchase error. The
 * three price methods look the item up through GetItem and fall back to the base platform's answer
 * when no info is loaded or the key is unknown.
 */
namespace QuabeRex.Purchase
{
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// The platform that sells the registered items through the device's store billing. A paid
    /// purchase finishes with the store's order id and receipt as its extra; a purchase the store
    /// refuses ends as an error. Prices are the items' default prices, in US dollars.
    /// </summary>
    public class MTStorePurchasePlatform : MTIPurchasePlatform
    {
        public override void PurchaseItem (string key)
        {
            // A missing info or unknown key ends as an error before any start is reported.
            if(null == _info || !_info.items.ContainsKey(key)) {
                InvokeOnPurchaseError(key, "unknown item " + key);
                return;
            }

            InvokeOnPurchaseStarted(key);
            StoreBilling.Purchase(key,
                (orderId, receipt) => {
                    Dictionary<string, string> extra = new Dictionary<string, string>();
                    extra["orderId"] = orderId;
                    extra["receipt"] = receipt;
                    InvokeOnPurchaseFinished(key, extra);
                },
                errorInfo => InvokeOnPurchaseError(key, errorInfo));
        }

        public override string PriceStringOfItem (string key)
        {
            MTIPurchasePlatformItem item = GetItem(key);
            if(null == item) {
                return base.PriceStringOfItem(key);
            }
            // For example, a default price of 0.99 gives "$0.99"; invariant culture keeps the
            // decimal point even where the locale uses a comma.
            return "$" + item.defautPrice.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public override bool PriceCentsAndCurrencyOfItem (string key, out int cents, out string currency)
        {
            MTIPurchasePlatformItem item = GetItem(key);
            if(null == item) {
                return base.PriceCentsAndCurrencyOfItem(key, out cents, out currency);
            }
            // The price times 100 can land just below the whole number (0.99 gives about 98.9999);
            // rounding makes it 99 cents, where a plain cast would give 98.
            cents    = (int)System.Math.Round(item.defautPrice * 100);
            currency = MTPurchaseManager.DEFAULT_PRICEOFITEM_CURRENCY;
            return true;
        }

        public override double PriceDoubleOfItem (string key)
        {
            MTIPurchasePlatformItem item = GetItem(key);
            if(null == item) {
                return base.PriceDoubleOfItem(key);
            }
            return System.Math.Round((double)item.defautPrice, 2);
        }

        private MTIPurchasePlatformItem GetItem (string key)
        {
            MTIPurchasePlatformItem item = null;
            if(null != _info) {
                // An unknown key leaves item null, which sends the price methods to their base
                // versions.
                _info.items.TryGetValue(key, out item);
            }
            return item;
        }
    }
}
