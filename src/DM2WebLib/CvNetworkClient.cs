using System;

namespace DM2WebLib
{
    /// <summary>
    /// Network helpers for the requests to the search engine.
    /// </summary>
    public static class CvNetworkClient
    {
        /// <summary>
        /// The absolute URI of the given URL; throws UriFormatException when it is not one.
        /// </summary>
        public static Uri GetUri(string url)
        {
            return new Uri(url, UriKind.Absolute);
        }
    }
}
