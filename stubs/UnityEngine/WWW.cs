// Stand-in for UnityEngine (engine): WWW, a download (GET, or POST with a body) over System.Net.Http.HttpClient, or a file:// read;
// the answer lands on the engine's main loop, and `yield return www` waits in a coroutine until it is in. GAME_SERVER redirects it (ServerRedirect).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });

        bool m_isDone;
        string m_error;
        byte[] m_bytes = new byte[0];
        Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

        /// <summary>A GET of url.</summary>
        public WWW(string url)
        {
            this.url = url;
            Start(null, null);
        }

        /// <summary>A POST of postData to url, as a url-encoded form.</summary>
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/x-www-form-urlencoded";
            Start(postData ?? new byte[0], headers);
        }

        /// <summary>A POST of the form to url.</summary>
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Start(form.data, form.headers);
        }

        public string url { get; private set; }

        /// <summary>True once the answer (or the failure) is in; it changes only at the start of a frame.</summary>
        public bool isDone
        {
            get { return m_isDone; }
        }

        public override bool keepWaiting
        {
            get { return !m_isDone; }
        }

        /// <summary>Null on success; otherwise what went wrong, e.g. "404 Not Found" or the connection failure.</summary>
        public string error
        {
            get { return m_error; }
        }

        /// <summary>The body; empty until isDone.</summary>
        public byte[] bytes
        {
            get { return m_bytes; }
        }

        /// <summary>The body read as UTF-8 text.</summary>
        public string text
        {
            get { return Encoding.UTF8.GetString(m_bytes); }
        }

        /// <summary>The answer's headers, names in upper case, plus "STATUS" (the status line).</summary>
        public Dictionary<string, string> responseHeaders
        {
            get { return m_responseHeaders; }
        }

        /// <summary>A new texture holding the downloaded PNG image (an unchanged 2x2 texture if the body is not one).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(m_bytes);
                return result;
            }
        }

        /// <summary>Replaces the texture's size and pixels with the downloaded PNG image.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(m_bytes);
        }

        /// <summary>Escapes the text for a URL or a form value (space as '+').</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public void Dispose()
        {
        }

        void Start(byte[] postData, Dictionary<string, string> headers)
        {
            string target = url;
            Task.Run(async () =>
            {
                byte[] body = new byte[0];
                string failure = null;
                Dictionary<string, string> answerHeaders = new Dictionary<string, string>();
                try
                {
                    if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        body = File.ReadAllBytes(LocalPath(target));
                    }
                    else
                    {
                        using (HttpRequestMessage message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, ServerRedirect.Apply(new Uri(target))))
                        {
                            if (postData != null)
                            {
                                message.Content = new ByteArrayContent(postData);
                                foreach (KeyValuePair<string, string> header in headers)
                                {
                                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                                    else
                                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                                }
                            }
                            using (HttpResponseMessage answer = await s_client.SendAsync(message))
                            {
                                body = await answer.Content.ReadAsByteArrayAsync();
                                int status = (int)answer.StatusCode;
                                answerHeaders["STATUS"] = "HTTP/" + answer.Version + " " + status + " " + answer.ReasonPhrase;
                                foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers)
                                    answerHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                                foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Content.Headers)
                                    answerHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                                if (status >= 400)
                                    failure = status + " " + answer.ReasonPhrase;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                EngineLoop.Post(() =>
                {
                    m_bytes = body;
                    m_error = failure;
                    m_responseHeaders = answerHeaders;
                    m_isDone = true;
                });
            });
        }

        /// <summary>"file:///" + an absolute path gives that path.</summary>
        static string LocalPath(string fileUrl)
        {
            string path = fileUrl.Substring("file://".Length);
            while (path.StartsWith("//"))
                path = path.Substring(1);
            return path;
        }
    }
}
