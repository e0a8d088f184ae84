namespace QuabeRex
{
    /// <summary>
    /// Told by MTCheat when the cheat server's answer changes this user's cheat authorisation.
    /// </summary>
    public interface MTCheatListener
    {
        void OnAuthorChanged(bool beforeAuthorized, bool newAuthorized);
    }
}
