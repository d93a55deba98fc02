// Stand-in for Best HTTP (HTTP client library): HTTPResponse, the server's answer to a request.
using System;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse : IDisposable
    {
        public HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data)
        {
            baseRequest = request;
            StatusCode = statusCode;
            Message = message ?? "";
            Data = data ?? new byte[0];
        }

        /// <summary>The request this answers.</summary>
        public HTTPRequest baseRequest { get; private set; }

        public int StatusCode { get; private set; }

        /// <summary>The reason phrase of the status line, e.g. "Not Found".</summary>
        public string Message { get; private set; }

        /// <summary>Status 2xx.</summary>
        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        /// <summary>The body, decompressed.</summary>
        public byte[] Data { get; private set; }

        /// <summary>The body read as UTF-8 text.</summary>
        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(Data); }
        }

        public void Dispose()
        {
        }
    }
}
