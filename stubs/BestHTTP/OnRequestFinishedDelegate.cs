// Stand-in for Best HTTP (HTTP client library): OnRequestFinishedDelegate, the callback a request calls once it is over.
namespace BestHTTP
{
    /// <summary>Called once per Send, on the engine's main loop; response is null unless the state is Finished.</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
