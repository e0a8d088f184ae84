// Stand-in for Google GData's OAuthUtil: builds the authorization URL; the token exchanges need Google's servers, which can't be reached
// here, so they fail as offline.
using System;
using System.Net;

namespace Google.GData.Client
{
    public static class OAuthUtil
    {
        public static string CreateOAuth2AuthorizationUrl(OAuth2Parameters parameters)
        {
            return "https://accounts.google.com/o/oauth2/auth?access_type=offline&response_type=code"
                + "&client_id=" + Uri.EscapeDataString(parameters.ClientId ?? string.Empty)
                + "&redirect_uri=" + Uri.EscapeDataString(parameters.RedirectUri ?? string.Empty)
                + "&scope=" + Uri.EscapeDataString(parameters.Scope ?? string.Empty);
        }

        public static void GetAccessToken(OAuth2Parameters parameters)
        {
            throw Offline();
        }

        public static void RefreshAccessToken(OAuth2Parameters parameters)
        {
            throw Offline();
        }

        internal static WebException Offline()
        {
            return new WebException("offline: Google's servers cannot be reached", WebExceptionStatus.NameResolutionFailure);
        }
    }
}
