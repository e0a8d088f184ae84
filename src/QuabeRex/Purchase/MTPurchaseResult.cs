namespace QuabeRex.Purchase
{
    /// <summary>
    /// How a purchase ended, as MTPurchaseManager reports it to its listener. Succ is a purchase
    /// the billing server checked as valid; Success is the same result under the name
    /// PurchasePromptBox uses. As an int a result is its billing code, Succ being 0 as the server's
    /// code for a valid purchase is.
    /// </summary>
    public sealed class MTPurchaseResult
    {
        public static readonly MTPurchaseResult Succ        = new MTPurchaseResult(0, "Succ");
        public static readonly MTPurchaseResult Success     = Succ;
        public static readonly MTPurchaseResult Failed      = new MTPurchaseResult(1, "Failed");
        public static readonly MTPurchaseResult Cancel      = new MTPurchaseResult(2, "Cancel");
        public static readonly MTPurchaseResult Invalid     = new MTPurchaseResult(3, "Invalid");
        public static readonly MTPurchaseResult ServerError = new MTPurchaseResult(4, "ServerError");

        private readonly int    _code;
        private readonly string _name;

        private MTPurchaseResult (int code, string name)
        {
            _code = code;
            _name = name;
        }

        public static implicit operator int (MTPurchaseResult result)
        {
            return result._code;
        }

        public override string ToString ()
        {
            return _name;
        }
    }
}
