using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using org.apache.solr.SolrSharp.Configuration.Schema;
using Pelvevel.InfoRetrieval;

namespace org.apache.solr.SolrSharp.Configuration
{
    /// <summary>
    /// One searcher per Solr core (or collection) URL. The constructor reaches the core over HTTP
    /// and loads its schema and config; the static helpers do the HTTP work of the whole client.
    /// </summary>
    public class SolrSearcher
    {
        /// <summary>
        /// Timeout of a request that is given none (0 or negative), and of the schema/config load.
        /// </summary>
        private const int DefaultTimeoutInMS = 100000;

        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { Credentials = DefaultCredential })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private string solrHome;

        /// <summary>
        /// Loads the schema from {solrUrl}/schema (Schema API) and the config from {solrUrl}/config.
        /// A core that cannot be reached throws SearchServerException, a schema reply that does not
        /// fit throws SolrSchemaIncorrectException. A config that cannot be read leaves SolrConfig
        /// null. The Schema API gives every schema member the callers read (Luke lacks the schema
        /// version), so getSchemaUsingLuke does not change the source; mode and isCloudMode do not
        /// change what is loaded either, since a core and a collection answer the same API.
        /// </summary>
        public SolrSearcher(string solrUrl, Mode mode, bool isCloudMode, bool getSchemaUsingLuke, bool isV2Schema)
        {
            SOLR = solrUrl;
            string host = new Uri(solrUrl).Host;

            string schemaUrl = CombineUrl(solrUrl, "schema");
            HttpStatusCode status;
            string schemaReply;
            try
            {
                schemaReply = Send(HttpMethod.Get, schemaUrl, null, null, DefaultTimeoutInMS, out status);
            }
            catch (SocketException e)
            {
                throw new SearchServerException(string.Format("Solr server not reachable at [{0}]: {1}", schemaUrl, e.Message), e, host);
            }
            catch (HttpRequestException e)
            {
                throw new SearchServerException(string.Format("Solr server not reachable at [{0}]: {1}", schemaUrl, e.Message), e, host);
            }
            if (status != HttpStatusCode.OK)
            {
                throw new SearchServerException(string.Format("Solr core at [{0}] answered HTTP {1}", schemaUrl, (int)status), host);
            }
            SolrSchema = new SolrSchema(schemaReply, isV2Schema, host);

            string configReply = Send(HttpMethod.Get, CombineUrl(solrUrl, "config"), null, null, DefaultTimeoutInMS, out status);
            if (status == HttpStatusCode.OK)
            {
                SolrConfig = new SolrConfig(JObject.Parse(configReply));
            }
        }

        #region Properties

        /// <summary>
        /// The core or collection URL, e.g. http://host:8983/solr/core1.
        /// </summary>
        public string SOLR { get; private set; }

        /// <summary>
        /// The Solr root (admin calls are relative to it). Until set, the core URL without its last
        /// segment.
        /// </summary>
        public string SOLR_HOME
        {
            get
            {
                if (string.IsNullOrEmpty(solrHome))
                {
                    string core = SOLR.TrimEnd('/');
                    return core.Substring(0, core.LastIndexOf('/'));
                }
                return solrHome;
            }
            set
            {
                solrHome = value;
            }
        }

        /// <summary>
        /// The schema loaded by the constructor.
        /// </summary>
        public SolrSchema SolrSchema { get; private set; }

        /// <summary>
        /// The config loaded by the constructor; null when the core did not answer its config.
        /// </summary>
        public SolrConfig SolrConfig { get; private set; }

        /// <summary>
        /// Credentials sent on every request (the process's default network credentials).
        /// </summary>
        public static ICredentials DefaultCredential
        {
            get { return CredentialCache.DefaultCredentials; }
        }

        #endregion

        /// <summary>
        /// The collection name: the last path segment of SOLR.
        /// </summary>
        public string GetDefaultCollection()
        {
            string url = SOLR.TrimEnd('/');
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        #region Static helpers

        /// <summary>
        /// Bytes of a form body.
        /// </summary>
        public static byte[] GetContentToPost(string parameters, Encoding enc)
        {
            return enc.GetBytes(parameters);
        }

        /// <summary>
        /// First node matching xpath below node, or null.
        /// </summary>
        public static XmlNode GetXmlNode(XmlNode node, string xpath)
        {
            return node == null ? null : node.SelectSingleNode(xpath);
        }

        /// <summary>
        /// Nodes matching xpath below node, or null when none matches.
        /// </summary>
        public static XmlNodeList GetXmlNodes(XmlNode node, string xpath)
        {
            XmlNodeList nodes = node == null ? null : node.SelectNodes(xpath);
            return nodes != null && nodes.Count > 0 ? nodes : null;
        }

        /// <summary>
        /// Joins a base URL and a relative path with exactly one '/'.
        /// </summary>
        public static string CombineUrl(string baseUrl, string relative)
        {
            return baseUrl.TrimEnd('/') + "/" + relative.TrimStart('/');
        }

        /// <summary>
        /// POSTs body with the given content type to url?queryParameters. Returns the reply text and
        /// sets retCode to the HTTP status (an error status does not throw).
        /// </summary>
        public static string MakePostRequest(string url, string body, int timeoutMs, string queryParameters, string contentType, out int retCode)
        {
            HttpStatusCode status;
            string reply = Send(HttpMethod.Post, AppendQuery(url, queryParameters), body ?? string.Empty, contentType, timeoutMs, out status);
            retCode = (int)status;
            return reply;
        }

        /// <summary>
        /// POSTs the parameter string as a form to url (?urlParameters when given) and parses the
        /// XML reply. An HTTP error status throws with the reply text in the message.
        /// </summary>
        public static XmlDocument GetXmlDocumentFromPost(string url, string queryParameters, int timeoutMs, string urlParameters)
        {
            HttpStatusCode status;
            string fullUrl = AppendQuery(url, urlParameters);
            string reply = PostRequest(fullUrl, queryParameters, null, null, timeoutMs, out status);
            return ReadXmlReply(fullUrl, status, reply);
        }

        #endregion

        #region Transport

        /// <summary>
        /// Parses the reply of a request as XML; an HTTP error status throws with the reply text in
        /// the message.
        /// </summary>
        internal static XmlDocument ReadXmlReply(string url, HttpStatusCode status, string reply)
        {
            if ((int)status < 200 || (int)status > 299)
            {
                throw new Exception("Error in SolrSearchers-GetXml-GetResponseStream" + Environment.NewLine
                    + "HttpStatusCode: " + status.ToString() + Environment.NewLine
                    + "StreamResponse: " + reply + Environment.NewLine + "End-of-stream-response" + Environment.NewLine
                    + string.Format(" while accessing url:[{0}]", url));
            }
            return ParseXml(reply);
        }

        /// <summary>
        /// Without a body, POSTs the parameters as a form; with one, POSTs the body as bodyFormat
        /// to url?parameters.
        /// </summary>
        internal static string PostRequest(string url, string parameters, string body, string bodyFormat, int timeoutMs, out HttpStatusCode status)
        {
            if (string.IsNullOrEmpty(body))
            {
                return Send(HttpMethod.Post, url, parameters ?? string.Empty, "application/x-www-form-urlencoded", timeoutMs, out status);
            }
            return Send(HttpMethod.Post, AppendQuery(url, parameters), body, bodyFormat, timeoutMs, out status);
        }

        /// <summary>
        /// Parses a reply as XML without resolving external entities.
        /// </summary>
        internal static XmlDocument ParseXml(string text)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(text);
            return document;
        }

        /// <summary>
        /// Sends one request and returns the reply text. A server that cannot be reached throws its
        /// SocketException, a timeout throws SearchServerTimeoutException; HTTP error statuses do
        /// not throw.
        /// </summary>
        internal static string Send(HttpMethod method, string url, string body, string contentType, int timeoutMs, out HttpStatusCode status)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, url))
            using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMs > 0 ? timeoutMs : DefaultTimeoutInMS))
            {
                if (body != null)
                {
                    request.Content = new StringContent(body, Encoding.UTF8);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType) { CharSet = "utf-8" };
                }
                try
                {
                    using (HttpResponseMessage response = client.Send(request, timeout.Token))
                    using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                    {
                        status = response.StatusCode;
                        return reader.ReadToEnd();
                    }
                }
                catch (TaskCanceledException e) when (timeout.IsCancellationRequested)
                {
                    throw new SearchServerTimeoutException(string.Format("Request to [{0}] timed out after {1} ms", url, timeoutMs), e, new Uri(url).Host);
                }
                catch (HttpRequestException e) when (e.InnerException is SocketException)
                {
                    throw (SocketException)e.InnerException;
                }
            }
        }

        private static string AppendQuery(string url, string query)
        {
            return string.IsNullOrEmpty(query) ? url : url + "?" + query;
        }

        #endregion
    }
}
