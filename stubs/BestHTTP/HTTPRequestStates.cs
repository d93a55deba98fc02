// Stand-in for Best HTTP (HTTP client library): HTTPRequestStates, where a request is in its life.
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        /// <summary>Made, not sent yet.</summary>
        Initial,
        /// <summary>Sent, no answer yet.</summary>
        Processing,
        /// <summary>An answer came, whatever its status code (see Response).</summary>
        Finished,
        /// <summary>No answer: the connection failed; Exception says why.</summary>
        Error,
        /// <summary>Abort was called while the request was under way.</summary>
        Aborted,
        /// <summary>No connection within ConnectTimeout.</summary>
        ConnectionTimedOut,
        /// <summary>No complete answer within Timeout.</summary>
        TimedOut,
    }
}
