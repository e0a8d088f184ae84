// Stand-in for the version service (GameConfig's config hot update), the asset server (AssetBundleManager's bundles and lists) and the tracker (Tracker's posts): a plain HttpListener on 127.0.0.1 answering from two folders.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ServiceServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 3 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ServiceServer <port> <configFolder> <assetFolder>");
                return 2;
            }
            string configs = Path.GetFullPath(args[1]);
            string assets = Path.GetFullPath(args[2]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("ServiceServer listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context, configs, assets);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + context.Response.StatusCode);
                context.Response.Close();
            }
        }

        /// <summary>
        /// POST /version (the version service): the newest package of the config folder, a file named
        /// &lt;version&gt;.dat, as {"version": n, "components": "[{\"url\": ...}]"}; GET /config/&lt;file&gt;: that
        /// package. POST /track.do (the tracker): the body is printed. Any other GET: the file at that path
        /// in the asset folder (the asset server).
        /// </summary>
        private static void Handle(HttpListenerContext context, string configs, string assets)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            if (path == "/version" && request.HttpMethod == "POST")
            {
                int newest = NewestVersion(configs);
                if (newest < 0)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                JsonArray components = new JsonArray(new JsonObject { ["url"] = request.Url.GetLeftPart(UriPartial.Authority) + "/config/" + newest + ".dat" });
                JsonObject reply = new JsonObject { ["version"] = newest, ["components"] = components.ToJsonString() };
                Write(context, Encoding.UTF8.GetBytes(reply.ToJsonString()), "application/json");
            }
            else if (path == "/track.do" && request.HttpMethod == "POST")
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    Console.WriteLine("track " + reader.ReadToEnd());
                }
            }
            else if (request.HttpMethod == "GET")
            {
                string folder = assets;
                if (path.StartsWith("/config/"))
                {
                    folder = configs;
                    path = path.Substring("/config".Length);
                }
                string file = Path.GetFullPath(folder + path);
                if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                Write(context, File.ReadAllBytes(file), "application/octet-stream");
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private static int NewestVersion(string configs)
        {
            int newest = -1;
            foreach (string file in Directory.GetFiles(configs, "*.dat"))
            {
                int version;
                if (int.TryParse(Path.GetFileNameWithoutExtension(file), out version) && version > newest)
                {
                    newest = version;
                }
            }
            return newest;
        }

        private static void Write(HttpListenerContext context, byte[] bytes, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
