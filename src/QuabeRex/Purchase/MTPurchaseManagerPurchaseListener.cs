namespace QuabeRex.Purchase
{
    /// <summary>
    /// Told by MTPurchaseManager when the store starts the purchase it asked for and how it ended.
    /// </summary>
    public interface MTPurchaseManagerPurchaseListener
    {
        void OnPurchaseStarted (string key);

        void OnPurchaseFinished (string key, MTPurchaseResult result);
    }
}
