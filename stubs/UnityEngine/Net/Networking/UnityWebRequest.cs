// Stand-in for Unity's UnityWebRequest (2017 API: Send, isError): a real HTTP request whose completion lands between frames.
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly string _url;
        private readonly string _method;
        private bool _isError;

        private UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandler() };
        }

        public DownloadHandler downloadHandler { get; private set; }

        public bool isError
        {
            get { return _isError; }
        }

        public UnityWebRequestAsyncOperation Send()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            // Passing 0 makes WebTransport stop the request after 10 seconds, whereas Unity's
            // UnityWebRequest has no timeout unless one is set.
            WebTransport.Send(_url, _method, null, null, 0, CancellationToken.None, n => { }, result =>
            {
                _isError = result.isNetworkError;
                if (downloadHandler != null)
                    downloadHandler.data = result.data;
                operation.SetDone();
            });
            return operation;
        }
    }
}
