// Stand-in for Unity's DownloadHandler (the buffer kind UnityWebRequest.Get attaches): keeps the received body.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data { get; set; }

        public string text
        {
            get { return WebTransport.DecodeText(data); }
        }
    }
}
