// Stand-in plumbing behind WWW and UnityWebRequest: real HTTP through HttpClient (hosts remapped by UNITY_HOSTS) or local file reads, finished on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class WebTransport
    {
        internal sealed class Result
        {
            public byte[] data = Array.Empty<byte>();
            public string error;
            public bool isNetworkError;
        }

        private const int DefaultTimeoutSeconds = 10;

        private static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            ConnectTimeout = TimeSpan.FromSeconds(5),
        }) { Timeout = Timeout.InfiniteTimeSpan };

        internal static void Send(string url, string method, byte[] body, IDictionary<string, string> headers,
            int timeoutSeconds, CancellationToken cancel, Action<int> progress, Action<Result> done)
        {
            // Unity's own requests have no timeout unless one is set, but here 0 or a negative
            // value still gives 10 seconds, e.g. a 12-second download fails with "Request
            // timeout".
            int timeout = timeoutSeconds > 0 ? timeoutSeconds : DefaultTimeoutSeconds;
            Task.Run(async () =>
            {
                Result result;
                try
                {
                    result = await Fetch(url, method, body, headers, timeout, cancel, progress);
                }
                catch (Exception e)
                {
                    result = Failure(e.Message);
                }
                if (!cancel.IsCancellationRequested)
                    EngineLoop.Post(() => done(result));
            });
        }

        internal static string DecodeText(byte[] data)
        {
            if (data == null)
                return string.Empty;
            int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, start, data.Length - start);
        }

        private static Result Failure(string error)
        {
            return new Result { error = error, isNetworkError = true };
        }

        private static async Task<Result> Fetch(string url, string method, byte[] body, IDictionary<string, string> headers,
            int timeoutSeconds, CancellationToken cancel, Action<int> progress)
        {
            string path = LocalPath(url);
            if (path != null)
            {
                if (!File.Exists(path))
                    return Failure("Couldn't open file " + path);
                byte[] fileData = await File.ReadAllBytesAsync(path, cancel);
                progress(fileData.Length);
                return new Result { data = fileData };
            }

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                return Failure("Malformed URL");

            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), MapHost(uri));
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (request.Headers.TryAddWithoutValidation(header.Key, header.Value) || request.Content == null)
                        continue;
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            using (CancellationTokenSource timer = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                timer.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                try
                {
                    using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timer.Token))
                    using (Stream stream = await response.Content.ReadAsStreamAsync(timer.Token))
                    {
                        MemoryStream received = new MemoryStream();
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, timer.Token)) > 0)
                        {
                            received.Write(buffer, 0, read);
                            progress((int)received.Length);
                        }
                        int code = (int)response.StatusCode;
                        return new Result
                        {
                            data = received.ToArray(),
                            error = code >= 400 ? code + " " + response.ReasonPhrase : null,
                        };
                    }
                }
                catch (OperationCanceledException) when (!cancel.IsCancellationRequested)
                {
                    return Failure("Request timeout");
                }
                catch (HttpRequestException e)
                {
                    return Failure(e.HttpRequestError == HttpRequestError.NameResolutionError
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host");
                }
            }
        }

        private static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return url.Substring("file://".Length);
            return url.Contains("://") || !Path.IsPathRooted(url) ? null : url;
        }

        /// <summary>
        /// Unity has no such remapping: UNITY_HOSTS holds comma-separated host=address or
        /// host=address:port entries, and a request whose host matches an entry, ignoring case, is
        /// sent to that address over plain http, on port 80 unless one is given, even when the URL
        /// was https.
        /// </summary>
        private static Uri MapHost(Uri uri)
        {
            string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
            if (string.IsNullOrEmpty(hosts))
                return uri;
            foreach (string entry in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] pair = entry.Split('=', 2);
                if (pair.Length < 2 || !string.Equals(pair[0], uri.Host, StringComparison.OrdinalIgnoreCase))
                    continue;
                string[] address = pair[1].Split(':', 2);
                UriBuilder mapped = new UriBuilder(uri) { Scheme = "http", Host = address[0] };
                mapped.Port = address.Length > 1 ? int.Parse(address[1]) : 80;
                return mapped.Uri;
            }
            return uri;
        }
    }
}
