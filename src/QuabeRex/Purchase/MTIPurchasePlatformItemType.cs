namespace QuabeRex.Purchase
{
    /// <summary>
    /// How the store sells an item; the IAP config's type is this as an int.
    /// </summary>
    public enum MTIPurchasePlatformItemType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
