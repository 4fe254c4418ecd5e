using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using DM2WebLib.Utils;

namespace DM2WebLib
{
    /// <summary>
    /// Plain HTTP requests to the search engine.
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// Level at which requests and responses are logged when logReq / logResp are set.
        /// </summary>
        private const int HttpLogLevel = 5;

        /// <summary>
        /// A request: URL, body, body content type, timeout in ms, and whether to log the request
        /// and the response.
        /// </summary>
        public class HttpReq
        {
            public string inputUrl;
            public string bodyData;
            public string contentType;
            /// <summary>Timeout in ms; 0 or less keeps the HttpClient default (100 s).</summary>
            public int timeOut;
            public bool logReq;
            public bool logResp;
        }

        /// <summary>
        /// A response: the HTTP status and the body text.
        /// </summary>
        public class HttpResp
        {
            public HttpStatusCode statusCode;
            public string responseString;
        }

        /// <summary>
        /// POSTs bodyData (UTF-8) to inputUrl with the given content type. Any HTTP status,
        /// error statuses included, comes back as a response; a transport failure or timeout
        /// throws.
        /// </summary>
        public static HttpResp HttpPostString(HttpReq req)
        {
            if (req.logReq)
            {
                LogUtil.getLogger().DebugLvl("HttpUtil::HttpPostString", HttpLogLevel, "POST [{0}] body [{1}]", req.inputUrl, req.bodyData);
            }

            HttpResp resp = new HttpResp();
            using (HttpClient client = new HttpClient())
            {
                if (req.timeOut > 0)
                {
                    client.Timeout = TimeSpan.FromMilliseconds(req.timeOut);
                }
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, req.inputUrl))
                {
                    request.Content = new StringContent(req.bodyData ?? string.Empty, Encoding.UTF8, req.contentType);
                    using (HttpResponseMessage response = client.Send(request))
                    using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                    {
                        resp.statusCode = response.StatusCode;
                        resp.responseString = reader.ReadToEnd();
                    }
                }
            }

            if (req.logResp)
            {
                LogUtil.getLogger().DebugLvl("HttpUtil::HttpPostString", HttpLogLevel, "Response status [{0}] body [{1}]", resp.statusCode, resp.responseString);
            }
            return resp;
        }
    }
}
