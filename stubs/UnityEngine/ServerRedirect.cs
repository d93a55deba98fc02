// Stand-in for UnityEngine (engine): not an engine type; the one place where the HTTP stand-ins (WWW, BestHTTP) honour
// GAME_SERVER, so that the addresses the game's code writes go to a server on this machine.
using System;

namespace UnityEngine
{
    internal static class ServerRedirect
    {
        /// <summary>
        /// With GAME_SERVER set (e.g. http://127.0.0.1:5080), an http(s) URL gets that scheme, host and port and keeps
        /// its path and query; without it, or for any other scheme (file://), the URL is returned as it is.
        /// </summary>
        internal static Uri Apply(Uri uri)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server) || !uri.IsAbsoluteUri || (uri.Scheme != "http" && uri.Scheme != "https"))
                return uri;
            Uri target = new Uri(server);
            return new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
        }
    }
}
