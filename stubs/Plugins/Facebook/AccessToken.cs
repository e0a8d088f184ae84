// Stand-in for the Facebook SDK's AccessToken: the signed-in user's token (none until a login succeeds).
namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }
}
