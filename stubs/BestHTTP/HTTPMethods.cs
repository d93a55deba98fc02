// Stand-in for Best HTTP (HTTP client library): HTTPMethods, the request methods the game sends.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
    }
}
