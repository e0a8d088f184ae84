namespace QuabeRex.Utils
{
    /// <summary>
    /// The platform an account is signed in with.
    /// </summary>
    public enum EPlatformType
    {
        None,
        Facebook
    }
}
