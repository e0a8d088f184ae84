// Stand-in for the game's server (GameServerHelper's gateway, /time and /movetime): a plain HttpListener on 127.0.0.1 answering from what earlier requests stored in memory.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer <port> [signKey]");
                return 2;
            }
            string signKey = args.Length > 1 ? args[1] : "YOUR_SIGN_KEY";
            GameStore store = new GameStore();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context, store, signKey);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerContext context, GameStore store, string signKey)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string devId = request.QueryString["devId"];
            string fbId = request.QueryString["fbId"];
            if (path == "/time")
            {
                Write(context, store.Time(devId, fbId).ToString(), "text/plain");
            }
            else if (path == "/movetime")
            {
                long leap;
                long.TryParse(request.QueryString["timeLeap"], out leap);
                Write(context, store.MoveTime(devId, fbId, leap).ToString(), "text/plain");
            }
            else if (path.StartsWith("/gateway") && request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                Write(context, Gateway(store, body, request.Headers["sign"], signKey).ToJsonString(), "application/json");
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        /// <summary>
        /// The body is {"cmd": name, "data": {...}}, signed in the "sign" header with the MD5 (hex) of
        /// body + signKey. The reply carries ret (0 success, -1 bad request, -2 unknown command) and cmd.
        /// </summary>
        private static JsonObject Gateway(GameStore store, string body, string sign, string signKey)
        {
            JsonObject message = null;
            try
            {
                message = JsonNode.Parse(body) as JsonObject;
            }
            catch (JsonException)
            {
            }
            string cmd = message == null ? null : GameStore.Text(message["cmd"]);
            JsonObject reply;
            if (!string.Equals(sign, Md5(body + signKey), StringComparison.OrdinalIgnoreCase))
            {
                reply = GameStore.Error(-1, "bad sign");
            }
            else if (string.IsNullOrEmpty(cmd))
            {
                reply = GameStore.Error(-1, "no cmd");
            }
            else
            {
                reply = store.Handle(cmd, message["data"] as JsonObject);
            }
            reply["cmd"] = cmd;
            Console.WriteLine(cmd + " -> " + reply["ret"]);
            return reply;
        }

        private static string Md5(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private static void Write(HttpListenerContext context, string text, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
