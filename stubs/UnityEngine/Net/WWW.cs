// Stand-in for Unity's WWW: a real HTTP (or file://) fetch on a background task whose completion lands between frames.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private WebTransport.Result _result;
        private volatile int _bytesDownloaded;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // A timeout of 0 makes WebTransport stop the request after 10 seconds; Unity's WWW
            // sets no such limit.
            WebTransport.Send(url, postData == null ? "GET" : "POST", postData, headers, 0, _cancel.Token,
                n => _bytesDownloaded = n, r => _result = r);
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public bool isDone
        {
            get { return _result != null; }
        }

        public string error
        {
            get { return _result == null ? null : _result.error; }
        }

        public byte[] bytes
        {
            get { return _result == null ? Array.Empty<byte>() : _result.data; }
        }

        public string text
        {
            get { return WebTransport.DecodeText(bytes); }
        }

        public int bytesDownloaded
        {
            get { return _bytesDownloaded; }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }
    }
}
