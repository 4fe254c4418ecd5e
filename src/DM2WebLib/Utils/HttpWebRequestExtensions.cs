using System.Net;

namespace DM2WebLib.Utils
{
    /// <summary>
    /// Setters for HttpWebRequest used by the POST to the search engine.
    /// </summary>
    public static class HttpWebRequestExtensions
    {
        /// <summary>
        /// Sets the number of body bytes (ContentLength).
        /// </summary>
        public static void SetContentLength(this HttpWebRequest request, long length)
        {
            request.ContentLength = length;
        }

        /// <summary>
        /// Sets the timeout in ms for getting the response (Timeout).
        /// </summary>
        public static void SetTimeOut(this HttpWebRequest request, int timeOutInMS)
        {
            request.Timeout = timeOutInMS;
        }
    }
}
