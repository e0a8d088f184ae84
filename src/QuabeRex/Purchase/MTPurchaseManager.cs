/*
 * Coordinates one in-app purchase at a time between game code, a platform component loaded from
 * Resources, and a server-side billing check. Init loads the prefab, parents it under this object
 * and subscribes to its events. PurchaseItem then records the key, source and listener and
 * forwards the request. Cancel and error callbacks end the purchase at once, while a finish
 * submits a billing item to PurchaseBillingHelper and polls for its result. ResetPurchaseInfo
 * notifies the listener and clears the stored key, which is what lets the next PurchaseItem call
 * go through.
 */
namespace QuabeRex.Purchase
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    public class MTPurchaseManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds WaitServerPurchaseCheck polls before giving up and reporting ServerError.
        /// </summary>
        public float waitServerCheckTimeLength = 5f;
        public bool  debugInfo;

        /// <summary>
        /// Resources path of a prefab that must carry an MTIPurchasePlatform component, or Init
        /// leaves the manager without a platform.
        /// </summary>
        public string mtIPurchasePlatfomPath = "MTPurchaseManager/MTIPurchasePlatformItem";

        private MTIPurchasePlatform _purchasePlatform;

        /// <summary>
        /// Fallback prices returned when no platform is loaded or the key is empty; the platform
        /// base class returns them as well.
        /// </summary>
        public static   double DEFAULT_PRICEOFITEM_DOUBLE;
        public static   int    DEFAULT_PRICEOFITEM_CENT;
        public static   string DEFAULT_PRICEOFITEM_STRING = string.Empty;
        public static   string DEFAULT_PRICEOFITEM_CURRENCY = "USD";

        private MTPurchaseManagerPurchaseListener _currPurchaseListener;
        /// <summary>
        /// Empty means no purchase is pending; PurchaseItem refuses to start another while this is
        /// non-empty.
        /// </summary>
        private string _currPurchaseKey     = string.Empty;
        /// <summary>
        /// Read by PurchaseBillingHelper.CreateInfos for tracking, so it must stay set until the
        /// finished callback has built the billing item.
        /// </summary>
        private string _purchaseSourceVia   = string.Empty;
        public  string PurchaseSourceVia {
            get { return _purchaseSourceVia; }
        }

        //
        // Public Functions
        //

        public void Init (MTIPurchasePlatformInfo purchasePlatformInfo)
        {
            // Repeat calls are ignored once a platform exists; if the prefab fails to load nothing
            // is stored, so a later call tries again.
            if(null != _purchasePlatform) {
                return;
            }

            purchasePlatformInfo.debugInfo = debugInfo;

            // instantiate purchasePlatform
            GameObject go = Resources.Load<GameObject>(mtIPurchasePlatfomPath);
            if(null == go) {
                return;
            }
            GameObject instance = Instantiate(go) as GameObject;

            // init IPurchasePlatform's delegate
            _purchasePlatform = instance.GetComponent<MTIPurchasePlatform>();
            if(null != _purchasePlatform) {
                _purchasePlatform.transform.SetParent(this.transform);
                _purchasePlatform.onPurchaseCancelled += OnPurchaseCancelled;
                _purchasePlatform.onPurchaseError     += OnPurchaseError;
                _purchasePlatform.onPurchaseFinished  += OnPurchaseFinished;
                _purchasePlatform.onPurchaseStarted   += OnPurchaseStarted;
                _purchasePlatform.Init(purchasePlatformInfo);
            }
        }

        public void PurchaseItem (string key, string source, MTPurchaseManagerPurchaseListener listener)
        {
            // Silently ignored when there is no platform, when a purchase is already pending, or
            // when the key is empty; key must not be null because its Length is read.
            if(null != _purchasePlatform && 0 == _currPurchaseKey.Length && 0 != key.Length) {
                _currPurchaseKey = key;
                _purchaseSourceVia = source;
                _currPurchaseListener = listener;
                _purchasePlatform.PurchaseItem(_currPurchaseKey);
            }
        }

        public string PriceStringOfItem (string key)
        {
            if (null != _purchasePlatform && 0 != key.Length) {
                return _purchasePlatform.PriceStringOfItem(key);
            }
            return DEFAULT_PRICEOFITEM_STRING;
        }

        public bool PriceCentsAndCurrencyOfItem (string key, out int cents, out string currency)
        {
            if (null != _purchasePlatform && 0 != key.Length) {
                return _purchasePlatform.PriceCentsAndCurrencyOfItem(key, out cents, out currency);
            }
            cents    = DEFAULT_PRICEOFITEM_CENT;
            currency = DEFAULT_PRICEOFITEM_CURRENCY;
            return false;
        }

        public double PriceDoubleOfItem (string key)
        {
            if (null != _purchasePlatform && 0 != key.Length) {
                return _purchasePlatform.PriceDoubleOfItem(key);
            }
            return DEFAULT_PRICEOFITEM_DOUBLE;
        }

        //
        // Private and Protected Functions
        //

        private static MTPurchaseManager _instance = null;
        public static MTPurchaseManager Instance {
            get { return _instance; }
        }

        private void Awake()
        {
            // Keeps the first instance and has any later duplicate destroy its own GameObject.
            if(Instance != null && Instance != this) {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // Waits at most waitServerCheckTimeLength seconds for the server reply
        private IEnumerator WaitServerPurchaseCheck (string key)
        {
            float count = 0;
            PurchaseResult      result   = null;
            // Stays ServerError if no result arrives within the window; otherwise code 0 gives
            // Succ and any other code gives Invalid.
            MTPurchaseResult    purchaseRes = MTPurchaseResult.ServerError;

            while(count < waitServerCheckTimeLength) {
                // Checks for a server result for this key once per frame.
                result = PurchaseBillingHelper.Instance.GetFristPurchaseResult(key, false);
                if(null != result) {
                    break;
                }
                // With timeScale at 0, deltaTime stays 0 and the wait would never end, so unscaled
                // time is counted instead.
                if(0 < Time.timeScale) {
                    count += Time.deltaTime;
                } else {
                    count += Time.unscaledDeltaTime;
                }

                yield return null;
            }

            if(null != result) {
                if(0 == result.code) {
                    purchaseRes = MTPurchaseResult.Succ;
                } else {
                    purchaseRes = MTPurchaseResult.Invalid;
                }
            }

            ResetPurchaseInfo(purchaseRes);
        }

        /// <summary>
        /// Single exit for every outcome: the listener receives the still-stored key first, and
        /// only then is the state cleared so a new purchase can start.
        /// </summary>
        private void ResetPurchaseInfo (MTPurchaseResult result)
        {
            if(null != _currPurchaseListener) {
                _currPurchaseListener.OnPurchaseFinished(_currPurchaseKey, result);
            }
            _currPurchaseListener   = null;
            _currPurchaseKey        = string.Empty;
            _purchaseSourceVia      = string.Empty;
        }

        //
        // onPurchase Callbacks
        //

        public void OnPurchaseStarted (string key)
        {
            // Only forwards to the listener; the pending purchase state is left unchanged.
            if(null != _currPurchaseListener) {
                _currPurchaseListener.OnPurchaseStarted(key);
            }
        }

        public void OnPurchaseCancelled (string key)
        {
            // The key argument is unused; the listener receives the stored key instead.
            ResetPurchaseInfo(MTPurchaseResult.Cancel);
        }

        public void OnPurchaseError (string key, string errorInfo)
        {
            ResetPurchaseInfo(MTPurchaseResult.Failed);
        }

        public void OnPurchaseFinished(string key, Dictionary<string, string> extra)
        {
            PurchaseBillingHelper ph = PurchaseBillingHelper.Instance;
            // Without a helper or a billing item, the purchase is reported as Succ with no server
            // check.
            if(null != ph) {
                PurchaseBillingItem item = ph.CreatePurchaseBillingItem(key, extra) as PurchaseBillingItem;
                if(null != item) {

                    // check purchse in server side
                    ph.Check(item);

                    // wait some time for server response
                    StartCoroutine(WaitServerPurchaseCheck(key));

                    // Returning here defers the reset to the coroutine, so the key and source stay
                    // set while the server reply is awaited.
                    return;
                }
            }

            // errors exist, no check
            ResetPurchaseInfo(MTPurchaseResult.Succ);
        }
    }
}
