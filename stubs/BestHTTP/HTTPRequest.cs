// Stand-in for Best HTTP (HTTP client library): HTTPRequest, one HTTP call sent over System.Net.Http.HttpClient; its callback runs on the engine's main loop; GAME_SERVER redirects it (UnityEngine.ServerRedirect).
// Calls go out one after the other in the order they were sent, so that runs are repeatable.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPRequest
    {
        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        CancellationTokenSource m_abort;
        static readonly object s_orderLock = new object();
        static Task s_previous = Task.CompletedTask;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            Timeout = TimeSpan.FromSeconds(60);
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; set; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>The body, sent as it is; when set, the fields added with AddField are not sent.</summary>
        public byte[] RawData { get; set; }

        /// <summary>Longest wait for the connection to open (State ConnectionTimedOut past it).</summary>
        public TimeSpan ConnectTimeout { get; set; }

        /// <summary>Longest wait for the whole answer (State TimedOut past it).</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>Nothing is cached here, so it changes nothing.</summary>
        public bool DisableCache { get; set; }

        /// <summary>When false, a GET whose connection fails is sent once more before the request ends in Error.</summary>
        public bool DisableRetry { get; set; }

        /// <summary>The library's choice of TLS implementation; the platform's TLS is used either way.</summary>
        public bool UseAlternateSSL { get; set; }

        /// <summary>Decides whether the server's certificate is accepted; without one the platform's checks apply.</summary>
        public event Func<HTTPRequest, X509Certificate, X509Chain, bool> CustomCertificationValidator;

        public HTTPRequestStates State { get; protected set; }

        /// <summary>Why the request has no answer (Error, timeouts); null when an answer came.</summary>
        public Exception Exception { get; protected set; }

        /// <summary>The answer, once State is Finished; null otherwise.</summary>
        public HTTPResponse Response { get; protected set; }

        /// <summary>Sets a request header, replacing one of the same name.</summary>
        public void SetHeader(string name, string value)
        {
            m_headers[name] = value;
        }

        /// <summary>Adds a form field; the fields are sent url-encoded as the body.</summary>
        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        /// <summary>
        /// Starts the request on a worker thread and returns at once. When it is over, the
        /// outcome (State, Exception, Response) is set and Callback is called, both at the start
        /// of a frame of the engine's main loop (UnityEngine.EngineLoop.Post).
        /// </summary>
        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Exception = null;
            Response = null;
            m_abort = new CancellationTokenSource();
            CancellationToken abort = m_abort.Token;
            lock (s_orderLock)
            {
                s_previous = s_previous.ContinueWith(_ => Run(abort)).Unwrap();
            }
            return this;
        }

        /// <summary>Stops a request under way: it ends Aborted with no response. A request that is over is left as it is.</summary>
        public void Abort()
        {
            if (State != HTTPRequestStates.Processing || m_abort == null)
                return;
            m_abort.Cancel();
        }

        async Task Run(CancellationToken abort)
        {
            HTTPRequestStates state;
            Exception error = null;
            HTTPResponse response = null;
            int tries = !DisableRetry && MethodType == HTTPMethods.Get ? 2 : 1;
            while (true)
            {
                tries--;
                using (CancellationTokenSource timeout = new CancellationTokenSource(Timeout))
                using (CancellationTokenSource both = CancellationTokenSource.CreateLinkedTokenSource(abort, timeout.Token))
                {
                    try
                    {
                        response = await Exchange(both.Token);
                        state = HTTPRequestStates.Finished;
                    }
                    catch (OperationCanceledException e)
                    {
                        if (abort.IsCancellationRequested)
                        {
                            state = HTTPRequestStates.Aborted;
                        }
                        else if (timeout.IsCancellationRequested)
                        {
                            state = HTTPRequestStates.TimedOut;
                            error = new TimeoutException("No answer within " + Timeout, e);
                        }
                        else
                        {
                            // The only other cancellation is the handler's own connect timeout.
                            state = HTTPRequestStates.ConnectionTimedOut;
                            error = new TimeoutException("No connection within " + ConnectTimeout, e);
                        }
                    }
                    catch (Exception e)
                    {
                        state = HTTPRequestStates.Error;
                        error = e;
                    }
                }
                if (state != HTTPRequestStates.Error || tries <= 0)
                    break;
                error = null;
            }

            HTTPRequestStates finalState = state;
            Exception finalError = error;
            HTTPResponse finalResponse = response;
            EngineLoop.Post(() => Finish(finalState, finalError, finalResponse));
        }

        async Task<HTTPResponse> Exchange(CancellationToken token)
        {
            SocketsHttpHandler handler = new SocketsHttpHandler();
            handler.ConnectTimeout = ConnectTimeout;
            // "Accept-Encoding: gzip" is asked for by the handler, which also unpacks the answer.
            handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            Func<HTTPRequest, X509Certificate, X509Chain, bool> validator = CustomCertificationValidator;
            if (validator != null)
            {
                handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => validator(this, certificate, chain);
            }
            using (HttpClient client = new HttpClient(handler, true))
            using (HttpRequestMessage message = BuildMessage())
            {
                client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                using (HttpResponseMessage answer = await client.SendAsync(message, token))
                {
                    byte[] data = await answer.Content.ReadAsByteArrayAsync(token);
                    return new HTTPResponse(this, (int)answer.StatusCode, answer.ReasonPhrase, data);
                }
            }
        }

        HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, ServerRedirect.Apply(Uri));
            if (RawData != null)
            {
                if (RawData.Length > 0 || MethodType == HTTPMethods.Post)
                    message.Content = new ByteArrayContent(RawData);
            }
            else if (m_fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(m_fields);
            }
            else if (MethodType == HTTPMethods.Post)
            {
                message.Content = new ByteArrayContent(new byte[0]);
            }

            foreach (KeyValuePair<string, string> header in m_headers)
            {
                if (string.Equals(header.Key, "Accept-Encoding", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    continue;
                }
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        void Finish(HTTPRequestStates state, Exception error, HTTPResponse response)
        {
            State = state;
            Exception = error;
            Response = response;
            if (Callback != null)
                Callback(this, response);
        }
    }
}
