using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml;
using org.apache.solr.SolrSharp.Configuration;
using QueryBuilder = org.apache.solr.SolrSharp.Query.QueryBuilder;

namespace org.apache.solr.SolrSharp.Results
{
    /// <summary>
    /// Sends a builder's request and reads Solr's XML reply (wt=xml): numFound, start, the
    /// documents, facet counts, highlighting, status and the other header values.
    /// </summary>
    public abstract class SearchResults<T>
    {
        private const string XPATH_STATUS = "response/lst[@name='responseHeader']/int[@name='status']";
        private const string XPATH_QTIME = "response/lst[@name='responseHeader']/int[@name='QTime']";
        private const string XPATH_RESULT = "response/result[@name='response']";
        private const string XPATH_FACET_COUNTS = "response/lst[@name='facet_counts']";
        private const string XPATH_HIGHLIGHTING = "response/lst[@name='highlighting']/lst";
        private const string XPATH_NEXT_CURSOR_MARK = "response/str[@name='nextCursorMark']";
        private const string XPATH_UPDATED_ROWS = "response/*[@name='updatedRows']";
        private const string XPATH_TOTAL_SIZE = "response/*[@name='totalSize']";
        private const string XPATH_SHARDS_INFO = "response/lst[@name='shards.info']/lst";

        /// <summary>
        /// The XML reply.
        /// </summary>
        protected XmlDocument _xmlresults;

        /// <summary>
        /// numFound.
        /// </summary>
        protected long _totalresults;

        /// <summary>
        /// start of the result.
        /// </summary>
        protected int _startat;

        /// <summary>
        /// Number of documents read.
        /// </summary>
        protected int _rows;

        /// <summary>
        /// QTime in milliseconds.
        /// </summary>
        protected int _qtime;

        /// <summary>
        /// The records read (the subclass may refill it).
        /// </summary>
        protected List<T> _searchrecords = new List<T>();

        /// <summary>
        /// Empty results, filled by the subclass.
        /// </summary>
        protected SearchResults()
        {
            OfflineShardsList = new List<string>();
        }

        /// <summary>
        /// Sends the request (the parameters as a form, or the body with the parameters in the URL)
        /// and reads the reply. An unreachable server throws SocketException, a timeout
        /// SearchServerTimeoutException, an HTTP error status an Exception with the reply text.
        /// </summary>
        protected SearchResults(QueryBuilder queryBuilder)
            : this()
        {
            HttpStatusCode status;
            string url = queryBuilder.SOLR_SEARCH;
            string reply = SolrSearcher.PostRequest(url, queryBuilder.QueryUrl, queryBuilder.Body, queryBuilder.BodyFormat, queryBuilder.TimeoutInMS, out status);
            _xmlresults = SolrSearcher.ReadXmlReply(url, status, reply);
            ReadReply(queryBuilder.SolrSearcher?.SolrSchema?.UniqueKey);
        }

        #region Properties

        /// <summary>
        /// The records of the reply, one per document.
        /// </summary>
        public T[] SearchRecords
        {
            get { return _searchrecords.ToArray(); }
        }

        /// <summary>
        /// numFound.
        /// </summary>
        public long TotalResults
        {
            get { return _totalresults; }
        }

        /// <summary>
        /// QTime in milliseconds.
        /// </summary>
        public int QueryTime
        {
            get { return _qtime; }
        }

        /// <summary>
        /// Number of documents in the reply.
        /// </summary>
        public int Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// The reply's totalSize value (custom handlers), else 0.
        /// </summary>
        public long TotalSize { get; private set; }

        /// <summary>
        /// The reply's updatedRows value (update handlers), else 0.
        /// </summary>
        public long UpdatedRows { get; private set; }

        /// <summary>
        /// nextCursorMark of a cursor request, else null.
        /// </summary>
        public string NextCursorMark { get; private set; }

        /// <summary>
        /// URLs of the shards that failed (shards.info with shards.tolerant).
        /// </summary>
        public List<string> OfflineShardsList { get; private set; }

        /// <summary>
        /// responseHeader status (0 = success) after a search or ExecuteAction; the HTTP status
        /// after ExecuteHandler.
        /// </summary>
        public int Status { get; private set; }

        /// <summary>
        /// One record per document of the highlighting section; null when there is none.
        /// </summary>
        public HighlightRecord[] HighlightingRecords { get; private set; }

        #endregion

        /// <summary>
        /// Sends the request without reading records; Status is the responseHeader status, or the
        /// HTTP status when the server answered an error.
        /// </summary>
        public void ExecuteAction(QueryBuilder queryBuilder)
        {
            HttpStatusCode status;
            string reply = SolrSearcher.PostRequest(queryBuilder.SOLR_SEARCH, queryBuilder.QueryUrl, queryBuilder.Body, queryBuilder.BodyFormat, queryBuilder.TimeoutInMS, out status);
            Status = (int)status >= 200 && (int)status <= 299
                ? ReadInt(SolrSearcher.ParseXml(reply), XPATH_STATUS)
                : (int)status;
        }

        /// <summary>
        /// GETs servlet (e.g. "api/admin/cores/unload/core1/?deleteInstance=true") under the Solr
        /// root and returns the reply text; Status is the HTTP status.
        /// </summary>
        public string ExecuteHandler(QueryBuilder queryBuilder, string servlet)
        {
            HttpStatusCode status;
            string reply = SolrSearcher.Send(HttpMethod.Get, SolrSearcher.CombineUrl(queryBuilder.SolrSearcher.SOLR_HOME, servlet), null, null, queryBuilder.TimeoutInMS, out status);
            Status = (int)status;
            return reply;
        }

        /// <summary>
        /// The record of one &lt;doc&gt;.
        /// </summary>
        protected abstract T InitSearchRecord(XmlNode docNode);

        /// <summary>
        /// Reads the facet_counts element; called only when the reply has one.
        /// </summary>
        public abstract void InitFacetResults(XmlNode facetCountsNode);

        /// <summary>
        /// Reads the reply. Each field of a document that the highlighting section holds for the
        /// document's uniqueKey value gets its fragments, joined by spaces, as an hlVal attribute.
        /// </summary>
        private void ReadReply(string uniqueKey)
        {
            Status = ReadInt(_xmlresults, XPATH_STATUS);
            _qtime = ReadInt(_xmlresults, XPATH_QTIME);

            XmlNodeList highlighting = SolrSearcher.GetXmlNodes(_xmlresults, XPATH_HIGHLIGHTING);
            if (highlighting != null)
            {
                List<HighlightRecord> records = new List<HighlightRecord>();
                foreach (XmlNode record in highlighting)
                {
                    records.Add(new HighlightRecord(record.Attributes["name"]?.Value, record));
                }
                HighlightingRecords = records.ToArray();
            }

            XmlNode result = SolrSearcher.GetXmlNode(_xmlresults, XPATH_RESULT);
            if (result != null)
            {
                long.TryParse(result.Attributes["numFound"]?.Value, out _totalresults);
                int.TryParse(result.Attributes["start"]?.Value, out _startat);
                foreach (XmlNode doc in result.SelectNodes("doc"))
                {
                    AddHighlights(doc, uniqueKey);
                    _searchrecords.Add(InitSearchRecord(doc));
                }
            }
            _rows = _searchrecords.Count;

            XmlNode facetCounts = SolrSearcher.GetXmlNode(_xmlresults, XPATH_FACET_COUNTS);
            if (facetCounts != null)
            {
                InitFacetResults(facetCounts);
            }

            NextCursorMark = SolrSearcher.GetXmlNode(_xmlresults, XPATH_NEXT_CURSOR_MARK)?.InnerText;
            UpdatedRows = ReadLong(_xmlresults, XPATH_UPDATED_ROWS);
            TotalSize = ReadLong(_xmlresults, XPATH_TOTAL_SIZE);

            XmlNodeList shards = SolrSearcher.GetXmlNodes(_xmlresults, XPATH_SHARDS_INFO);
            if (shards != null)
            {
                foreach (XmlNode shard in shards)
                {
                    if (shard.SelectSingleNode("*[@name='error']") != null)
                    {
                        string address = shard.SelectSingleNode("str[@name='shardAddress']")?.InnerText ?? shard.Attributes["name"]?.Value;
                        OfflineShardsList.Add(address.Contains("://") ? address : "http://" + address);
                    }
                }
            }
        }

        private void AddHighlights(XmlNode doc, string uniqueKey)
        {
            string key = uniqueKey == null ? null : doc.SelectSingleNode(string.Format("*[@name='{0}']", uniqueKey))?.InnerText;
            HighlightRecord highlight = HighlightingRecords?.FirstOrDefault(h => key != null && h.RecordId == key);
            if (highlight == null)
            {
                return;
            }
            foreach (XmlNode fragments in highlight.XNodeRecord.ChildNodes)
            {
                XmlElement field = doc.SelectSingleNode(string.Format("*[@name='{0}']", fragments.Attributes["name"].Value)) as XmlElement;
                field?.SetAttribute("hlVal", string.Join(" ", fragments.ChildNodes.Cast<XmlNode>().Select(f => f.InnerText)));
            }
        }

        private static int ReadInt(XmlNode node, string xpath)
        {
            int value;
            int.TryParse(SolrSearcher.GetXmlNode(node, xpath)?.InnerText, out value);
            return value;
        }

        private static long ReadLong(XmlNode node, string xpath)
        {
            long value;
            long.TryParse(SolrSearcher.GetXmlNode(node, xpath)?.InnerText, out value);
            return value;
        }
    }
}
