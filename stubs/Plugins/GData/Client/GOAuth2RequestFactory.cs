// Stand-in for Google GData's GOAuth2RequestFactory: the OAuth 2 settings a service signs its requests with.
namespace Google.GData.Client
{
    public class GOAuth2RequestFactory
    {
        public GOAuth2RequestFactory(string service, string applicationName, OAuth2Parameters parameters)
        {
        }
    }
}
