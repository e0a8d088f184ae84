using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace QuabeRex
{
    /// <summary>
    /// Posts each finished store purchase to the billing server at baseUrl for checking and keeps
    /// the server's answers, one PurchaseResult (the item's store key and the code, 0 for a valid
    /// purchase) for each, until the game takes them; they are kept in a file, so one not yet
    /// taken is still there after a restart. The JSON body is signed with the MD5 of body +
    /// signKey in a "sign" header, and the answer is JSON whose "ret" is the code. A post that
    /// gets no answer (offline) leaves no result.
    /// </summary>
    public abstract class MTPurchaseBillingHelper : MonoBehaviour
    {
        public const string PurchaseResultEvent = "MTPurchaseBillingHelper.PurchaseResultEvent";

        private const string resultsFile = "/purchaseResults.dat";

        public string appId;
        public string signKey;
        public string baseUrl;
        public string channelType = "GooglePlay";

        private List<PurchaseResult> _results;

        private List<PurchaseResult> Results
        {
            get
            {
                if (_results == null)
                {
                    _results = FileUtil.SafeBinartFormatterReadList<PurchaseResult>(Application.persistentDataPath + resultsFile);
                }
                return _results;
            }
        }

        /// <summary>
        /// The store's extra (receipt and order) as the base of the infos sent with the purchase.
        /// </summary>
        public virtual Dictionary<string, object> CreateInfos(string key, Dictionary<string, string> extra)
        {
            Dictionary<string, object> infos = new Dictionary<string, object>();
            if (extra != null)
            {
                foreach (KeyValuePair<string, string> pair in extra)
                {
                    infos[pair.Key] = pair.Value;
                }
            }
            return infos;
        }

        public abstract PurchaseBillingItem CreatePurchaseBillingItem(string key, Dictionary<string, string> extra);

        protected abstract void OnCheckFinished(int code, string iapKey);

        public void Check(PurchaseBillingItem item)
        {
            StartCoroutine(PostCheck(item));
        }

        public PurchaseResult GetFristPurchaseResult(bool remove)
        {
            return TakeFirst(delegate(PurchaseResult result) { return true; }, remove);
        }

        public PurchaseResult GetFristPurchaseResult(string iapKey, bool remove)
        {
            return TakeFirst(delegate(PurchaseResult result) { return result.iapKey == iapKey; }, remove);
        }

        /// <summary>
        /// Takes away the first result of the item with that code: the game has handled it.
        /// </summary>
        public PurchaseResult GetFristPurchaseResult(string iapKey, int code)
        {
            return TakeFirst(delegate(PurchaseResult result) { return result.iapKey == iapKey && result.code == code; }, true);
        }

        public List<PurchaseResult> GetPurchaseResults(string iapKey)
        {
            return Results.FindAll(delegate(PurchaseResult result) { return result.iapKey == iapKey; });
        }

        public void RemovePurchaseResult(PurchaseResult result)
        {
            if (Results.Remove(result))
            {
                SaveResults();
            }
        }

        private PurchaseResult TakeFirst(System.Predicate<PurchaseResult> match, bool remove)
        {
            PurchaseResult result = Results.Find(match);
            if (result != null && remove)
            {
                RemovePurchaseResult(result);
            }
            return result;
        }

        private void SaveResults()
        {
            FileUtil.SafeBinaryFormatterWrite(Application.persistentDataPath + resultsFile, Results);
        }

        private IEnumerator PostCheck(PurchaseBillingItem item)
        {
            string message = MTJSON.Serialize(item.ToDictionary());
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["sign"] = MTSecurity.Md5Sum(message + signKey);
            headers["Content-Type"] = "application/json";
            WWW www = new WWW(baseUrl, FileUtil.utf8NoBOM.GetBytes(message), headers);
            yield return www;

            MTJSONObject res = null;
            if (string.IsNullOrEmpty(www.error) && www.text.Length > 0)
            {
                res = MTJSON.Deserialize(www.text, true);
            }
            if (res == null || res.Get("ret") == null)
            {
                MTDebug.LogError("MTPurchaseBillingHelper: no answer for " + item.iapKey + " " + www.error);
                yield break;
            }

            PurchaseResult purchaseResult = new PurchaseResult(item.iapKey, res.GetInt("ret", -1));
            Results.Add(purchaseResult);
            SaveResults();
            OnCheckFinished(purchaseResult.code, purchaseResult.iapKey);
            EventManager.ExecuteEvent(PurchaseResultEvent, purchaseResult);
        }
    }
}
