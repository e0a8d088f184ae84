// Stand-in for Google GData's GOAuth2RequestFactory: the OAuth 2 settings a service signs its requests with.
namespace Google.GData.Client
{
    public class GOAuth2RequestFactory
    {
        private readonly string _service;
        private readonly string _applicationName;
        private readonly OAuth2Parameters _parameters;

        public GOAuth2RequestFactory(string service, string applicationName, OAuth2Parameters parameters)
        {
            _service = service;
            _applicationName = applicationName;
            _parameters = parameters;
        }
    }
}
