// Stand-in for Google GData's OAuth2Parameters: the client, redirect, scope and token values of an OAuth 2 exchange.
namespace Google.GData.Client
{
    public class OAuth2Parameters
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RedirectUri { get; set; }
        public string Scope { get; set; }
        public string AccessCode { get; set; }
        public string RefreshToken { get; set; }
    }
}
