// Stand-in for the game's server: the transport. Game calls come as POST "q=" + Base64(AES-128-CBC(JSON)) and are
// answered the same way; store calls come as GET with a query (or a form) and are answered as plain JSON; a refusal
// of the store is HTTP 602 with a plain {"reason"}; the status file is plain JSON. One request at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>An answer: the HTTP status and the JSON body (null: no body).</summary>
    public class Reply
    {
        public int Code = 200;
        public JsonNode Body;

        public static Reply Ok(JsonObject body)
        {
            if (!body.ContainsKey("status"))
                body["status"] = 0;
            return new Reply { Body = body };
        }

        public static Reply Status(int code, JsonObject body = null)
        {
            return new Reply { Code = code, Body = body };
        }
    }

    public class GameServer
    {
        // The client's key and IV (EncryptionTool): the protocol needs the same ones.
        static readonly byte[] s_key = Encoding.ASCII.GetBytes("q7Lm2Xv9Rt4Kp8Wz");
        static readonly byte[] s_iv = Encoding.ASCII.GetBytes("B3nH6yQe1Jd5Fs0C");

        readonly Dictionary<string, Func<JsonObject, Reply>> m_calls = new Dictionary<string, Func<JsonObject, Reply>>();
        HttpListener m_listener;
        Thread m_thread;

        /// <summary>When set, the status file announces a maintenance with this text (in English).</summary>
        public string Maintenance;

        public Players Players { get; private set; }
        public Shop Shop { get; private set; }

        /// <summary>The players' data files and the catalogue (catalogue.json) are read from dataFolder (default: beside the program).</summary>
        public GameServer(string dataFolder = null)
        {
            dataFolder = dataFolder ?? AppContext.BaseDirectory;
            Players = new Players(dataFolder);
            Shop = new Shop(Path.Combine(dataFolder, "catalogue.json"), Players);
            Players.Shop = Shop;
            Players.Register(m_calls);
            Shop.Register(m_calls);
        }

        /// <summary>Listens on http://127.0.0.1:port/ until Stop.</summary>
        public void Start(int port)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            m_thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            m_thread.Start();
        }

        public void Stop()
        {
            m_listener.Close();
            m_thread.Join();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + context.Request.Url.AbsolutePath + ": " + e.Message);
                    // An answer that failed half-way (the listener closed by Stop) cannot be replaced.
                    try
                    {
                        Write(context, 500, "");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (path.StartsWith("/status/"))
            {
                Write(context, 200, StatusFile().ToJsonString());
                return;
            }

            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            bool encrypted = body.StartsWith("q=");
            JsonObject parameters = encrypted ? (JsonObject)JsonNode.Parse(Decrypt(Uri.UnescapeDataString(body.Substring(2)))) : new JsonObject();
            if (!encrypted)
                AddFields(parameters, body);
            AddFields(parameters, request.Url.Query.TrimStart('?'));
            if (request.Headers["APIKEY"] != null && !parameters.ContainsKey("APIKEY"))
                parameters["APIKEY"] = request.Headers["APIKEY"];

            string[] parts = path.Trim('/').Split('/');
            string call = parts.Length >= 2 ? parts[parts.Length - 2] + "/" + parts[parts.Length - 1] : path;
            Func<JsonObject, Reply> handler;
            Reply reply = m_calls.TryGetValue(call, out handler) ? handler(parameters) : Reply.Status(404);
            string text = reply.Body == null ? "" : reply.Body.ToJsonString();
            if (encrypted && reply.Code == 200)
                text = Encrypt(text);
            Write(context, reply.Code, text);
        }

        /// <summary>
        /// What NetworkWrapper.CheckServerStatusCoroutine and SplashScene.ServerStatusChecked read: "status" an object
        /// (online, any client version) when the server is up; "status" 1 with a description per language in maintenance.
        /// </summary>
        JsonObject StatusFile()
        {
            if (Maintenance != null)
                return new JsonObject { ["status"] = 1, ["description"] = new JsonObject { ["en"] = Maintenance } };
            return new JsonObject { ["status"] = new JsonObject { ["offline"] = false, ["client_version"] = "" } };
        }

        /// <summary>Adds url-encoded fields (a=1&amp;b=2); a name given twice gathers its values in an array.</summary>
        static void AddFields(JsonObject parameters, string encoded)
        {
            foreach (string pair in encoded.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equal = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equal < 0 ? pair : pair.Substring(0, equal));
                string value = equal < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equal + 1));
                JsonNode old;
                if (!parameters.TryGetPropertyValue(name, out old))
                    parameters[name] = value;
                else if (old is JsonArray)
                    old.AsArray().Add(value);
                else
                {
                    parameters.Remove(name);
                    parameters[name] = new JsonArray(old, value);
                }
            }
        }

        static void Write(HttpListenerContext context, int code, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = code;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = s_key;
            aes.IV = s_iv;
            return aes;
        }

        static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        static string Decrypt(string base64)
        {
            using (Aes aes = CreateAes())
            {
                byte[] cipher = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
