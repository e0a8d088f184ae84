// Stand-in for the game's billing server (b-api): on 127.0.0.1 it checks each purchase PurchaseBillingHelper posts and answers {"ret": code}, 0 for a valid purchase.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class BillingServer
{
    public const int Valid = 0;
    public const int InvalidReceipt = 1;
    public const int BadSign = 2;

    /// <summary>
    /// Args: [port (default 8091)] [signKey (default the key the game is built with)].
    /// </summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8091;
        string signKey = args.Length > 1 ? args[1] : "YOUR_SIGN_KEY";
        Start(port, signKey);
        Console.WriteLine("Billing server on http://127.0.0.1:" + port + "/ (UNITY_HOSTS=b-api.gamesvc.example=127.0.0.1:" + port + ")");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string signKey)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        listener.BeginGetContext(OnRequest, Tuple.Create(listener, signKey));
        return listener;
    }

    /// <summary>
    /// The body must carry its sign (MD5 of body + signKey, lowercase hex, in the "sign" header),
    /// and its receipt must be the store's receipt of an order for the posted item.
    /// </summary>
    public static int Check(string body, string sign, string signKey)
    {
        if (!string.Equals(sign, Md5(body + signKey), StringComparison.Ordinal))
        {
            return BadSign;
        }
        try
        {
            JsonElement purchase = JsonDocument.Parse(body).RootElement;
            string iapKey = purchase.GetProperty("iapKey").GetString();
            JsonElement receipt = JsonDocument.Parse(purchase.GetProperty("infos").GetProperty("receipt").GetString()).RootElement;
            bool valid = !string.IsNullOrEmpty(receipt.GetProperty("orderId").GetString())
                && receipt.GetProperty("productId").GetString() == iapKey;
            return valid ? Valid : InvalidReceipt;
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is System.Collections.Generic.KeyNotFoundException)
        {
            return InvalidReceipt;
        }
    }

    private static void OnRequest(IAsyncResult ar)
    {
        Tuple<HttpListener, string> state = (Tuple<HttpListener, string>)ar.AsyncState;
        HttpListenerContext context;
        try
        {
            context = state.Item1.EndGetContext(ar);
            state.Item1.BeginGetContext(OnRequest, state);
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
        {
            return;
        }
        string body;
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        int code = Check(body, context.Request.Headers["sign"], state.Item2);
        byte[] answer = Encoding.UTF8.GetBytes("{\"ret\":" + code + "}");
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(answer, 0, answer.Length);
        context.Response.Close();
    }

    private static string Md5(string text)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
