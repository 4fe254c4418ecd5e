/*
 * Reads Solr replies into plain objects. DM2Statistics walks a list of named stat nodes and fills
 * the matching numeric property, keeping unknown names as raw pairs. DM2SolrImportResults posts
 * the query builder's body and decodes the reply into an import-state message.
 * DM2SolrUpdateResults posts to the query URL, then pulls the updated and total counts from the
 * response string, along with any error message.
 */
using System;
using System.Text;           // Encoding
using System.Xml;
using XmlManagedMsg;
using CvDNXMsg;
using DM2ContentIndexingMsg;
using SolrIRPlugin.SolrQuery;
using System.Collections.Generic;

namespace SolrIRPlugin.SolrResults
{
    // not exactly Statistics object, but used in Statistics object for Solr results
    public class DM2Statistics
    {
        #region Constant Variables
        /// <summary>
        /// Stat names matched against each node's name attribute; any name not listed here goes to
        /// additionalResult.
        /// </summary>
        public const string STATS_MAX = "max";
        public const string STATS_MIN = "min";
        public const string STATS_SUM = "sum";
        public const string STATS_COUNT = "count";
        public const string STATS_MISSING = "missing";
        public const string STATS_SUMOFSQUARES = "sumOfSquares";
        public const string STATS_MEAN = "mean";
        public const string STATS_STDDEV = "stddev";
        public const string STATS_DUPLICATE_SUM = "duplicateSum";
        public const string STATS_DUPLICATE_COUNT = "duplicateCount";
        #endregion
        // keep tags for more statistic with last query
        public List<KeyValuePair<string, string>> additionalResult = null; // key is tag "min", value is value

        public double min { get; set; }
        public double max { get; set; }
        public double sum { get; set; }
        public Int64 count { get; set; }
        public Int64 missing { get; set; }
        public double sumOfSquares { get; set; }
        public double mean { get; set; }
        public double stdDev { get; set; }
        public double duplicateSum { get; set; }
        public Int64 duplicateCount { get; set; }
        public DM2Statistics()
        {
        }
        /// <summary>
        /// Each node needs a name attribute, otherwise reading it throws. Counts go through the
        /// long parser and the rest through the double parser; a known name seen twice keeps its
        /// last value, and properties with no node stay 0.
        /// </summary>
        public DM2Statistics(XmlNodeList statList)
        {
            foreach (XmlNode node in statList)
            {
                string nodeName = node.Attributes["name"].Value;
                string nodeValue = node.InnerText;
                switch (nodeName)
                {
                    case STATS_MAX:
                        max = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_MIN:
                        min = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_SUM:
                        sum = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_COUNT:
                        count = DM2SolrStatistics.longParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_MISSING:
                        missing = DM2SolrStatistics.longParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_SUMOFSQUARES:
                        sumOfSquares = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_MEAN:
                        mean = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_STDDEV:
                        stdDev = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_DUPLICATE_SUM:
                        duplicateSum = DM2SolrStatistics.doubleParseIgnoreNaN(nodeValue);
                        break;
                    case STATS_DUPLICATE_COUNT:
                        duplicateCount = DM2SolrStatistics.longParseIgnoreNaN(nodeValue);
                        break;
                    // Unlisted names are kept in node order, duplicates included; additionalResult
                    // stays null if every name was known.
                    default:
                        if (additionalResult == null)
                        {
                            additionalResult = new List<KeyValuePair<string, string>>();
                        }
                        additionalResult.Add(new KeyValuePair<string, string>(nodeName, nodeValue));
                        break;
                }
            }
        }
    }
    public class DM2SolrImportResults
    {
        /// <summary>
        /// Null until Execute gets a non-empty response.
        /// </summary>
        public CvSolrIndexImportState ImportIndexResp;

        public DM2SolrImportResults()
        {
        }
        /// <summary>
        /// Sends the request during construction, so the object is filled as soon as it exists.
        /// </summary>
        public DM2SolrImportResults(DM2SolrQueryBuilder queryBuilder)
        {
            Execute(queryBuilder);
        }
        
        protected void Execute(org.apache.solr.SolrSharp.Query.QueryBuilder queryBuilder)
        {
            int retCode;
            String response = org.apache.solr.SolrSharp.Configuration.SolrSearcher.MakePostRequest(queryBuilder.SOLR_SEARCH, queryBuilder.Body, queryBuilder.TimeoutInMS, queryBuilder.QueryUrl,queryBuilder.BodyFormat, out retCode);
            // A null or empty reply leaves ImportIndexResp unchanged, which is null on a new
            // object.
            if(!String.IsNullOrEmpty(response))
            {
                ImportIndexResp = (CvSolrIndexImportState)XMLDecoder.ReadXml(response, ImportIndexResp);
            }
        }
        
    }
    public class DM2SolrUpdateResults
    {
        /// <summary>
        /// The node whose text carries the updated and total counts.
        /// </summary>
        private static readonly string XPATH_TOTAL_RESULTS = "response/str[@name='response']";
        private static readonly string XPATH_ERROR_MSG = "response/lst[@name='error']/str[@name='msg']";

        private XmlDocument _xmlresults;
        private long _totalResults;
        private long _updatedResults;
        private string _errorMessage;
        public DM2SolrUpdateResults(DM2SolrQueryBuilder queryBuilder)
        {
            // Posts to QueryUrl with an empty body and parses the reply right away, so the counts
            // are final once the constructor returns.
            _xmlresults = org.apache.solr.SolrSharp.Configuration.SolrSearcher.GetXmlDocumentFromPost(queryBuilder.SOLR_SEARCH, queryBuilder.QueryUrl,queryBuilder.TimeoutInMS, "");
            ProcessUpdateResult();
        }
        
        private void ProcessUpdateResult()
        { 
            // With no document, both counts stay 0 and ErrorMessage stays null.
            if (_xmlresults != null)
            {
                XmlNode numNode = org.apache.solr.SolrSharp.Configuration.SolrSearcher.GetXmlNode(_xmlresults, XPATH_TOTAL_RESULTS);
                
                XmlNode errorNode = org.apache.solr.SolrSharp.Configuration.SolrSearcher.GetXmlNode(_xmlresults, XPATH_ERROR_MSG);
                if (numNode != null)
                {
                    string str = numNode.InnerText;
                    if (!String.IsNullOrEmpty(str))
                    {
                        // Splits on spaces and slashes and drops empty tokens; e.g. "Updated 5/20"
                        // gives ["Updated","5","20"], so UpdatedResults is 5 and TotalResults is
                        // 20.
                        string[] parray = str.Split(new char[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
                        // Fewer than three tokens leave both counts at 0; a token that fails to
                        // parse sets that count to 0.
                        if (parray != null && parray.Length > 2)
                        {
                            long.TryParse(parray[1], out _updatedResults);
                            long.TryParse(parray[2], out _totalResults);
                        }
                    }

                }
                // The error message is read independently of the counts, so one reply can fill
                // both.
                if (errorNode != null)
                {
                    _errorMessage = errorNode.InnerText;
                }
            }
        }
        public long TotalResults 
        { 
            get 
            { 
                return _totalResults; 
            } 
        }
        public long UpdatedResults 
        { 
            get 
            { 
                return _updatedResults; 
            } 
        }
        public string ErrorMessage 
        { 
            get 
            { 
                return _errorMessage; 
            } 
        }
    }
}
