using DM2WebLib.DM2Cache;
using DM2WebLib.Utils;
using org.apache.solr.SolrSharp.Configuration;
using SolrIRPlugin.Streaming;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;

namespace SolrIRPlugin
{
    /// <summary>
    /// Keeps open Solr result streams in the cache and closes them when they are evicted.
    /// </summary>
    internal class SolrQueryHelper
    {
        /// <summary>
        /// Adds solr result stream to cache
        /// </summary>
        /// <param name="streamResultsId"></param>
        /// <param name="value"></param>
        public static void AddSolrStreamToCache(string streamResultsId, object value)
        {
            // The callback closes the stream reader when the entry leaves the cache, so an
            // abandoned stream is still released.
            CacheImpl.AddToCustomEntityWithExpiry($"StreamResultsId_{streamResultsId}",
                              value,
                              CacheImpl.CacheEntity.SearchResponseStream,
                              SolrStreamCacheCallBack);
        }

        /// <summary>
        /// Cache callback , release the kraken !!!
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="reason"></param>
        private static void SolrStreamCacheCallBack(object key, object value, DM2WebLib.DM2Cache.CvCacheCallbackWrapper.CvCacheRemovedReason reason)
        {
            LogUtil.getLogger().DebugLvl("SolrQueryLayer:CacheCallBack", 2, " Key - [{0}] removed with [{1}] . Closing SolrStream", key, reason.ToString());
            // Only SolrSearchResponseStreamReader values are closed. Any other cached value is
            // left untouched.
            var solrsearcher = value as SolrIRPlugin.Streaming.StreamResults.SolrSearchResponseStreamReader;
            if (solrsearcher != null)
            {
                solrsearcher.Close();
            }
        }
    }

    /// <summary>
    /// Parameter group that adds a NOT join on top of the join kinds SolrSharp knows.
    /// </summary>
    public class DM2SolrQueryParamterCollection : org.apache.solr.SolrSharp.Query.Parameters.QueryParameterCollection
    {
        #region Data Members
        private ParameterJoinEx parameterJoin = ParameterJoinEx.OR;

        #endregion

        #region Constructor
        public DM2SolrQueryParamterCollection(string groupname, List<org.apache.solr.SolrSharp.Query.Parameters.QueryParameter> listParameters) : base(groupname, listParameters, org.apache.solr.SolrSharp.Query.Parameters.ParameterJoin.OR)
        {
            this.parameterJoin = ParameterJoinEx.OR;
        }


        /// <summary>
        /// SolrSharp has no NOT join, so the base class is given OR. NOT is kept in the field and
        /// applied in ToString.
        /// </summary>
        public DM2SolrQueryParamterCollection(string groupname, List<org.apache.solr.SolrSharp.Query.Parameters.QueryParameter> listParameters, ParameterJoinEx parameterjoin) : base(groupname, listParameters, parameterjoin == ParameterJoinEx.NOT ? (org.apache.solr.SolrSharp.Query.Parameters.ParameterJoin) ParameterJoinEx.OR : (org.apache.solr.SolrSharp.Query.Parameters.ParameterJoin)parameterjoin)
        {
            this.parameterJoin = parameterjoin;
        }
        
        #endregion

        #region Overriden Methods
        public override string ToString()
        {
            if (this.parameterJoin == ParameterJoinEx.NOT)
            {
                // Renders "* NOT" ahead of the OR-joined group, meaning every document except
                // those matching the group.
                return "( * " + this.parameterJoin.ToString() + base.ToString() + " )";
            }
            else
            {
                return base.ToString();
            }
        }
        #endregion
    }

    /// <summary>
    /// Joins raw query parameters. Negated entries are kept outside the main group.
    /// </summary>
    public class DM2RawQueryParameterCollection
    {
        #region Data Members
        public static string NOTOPERATOR = "NOT ";

        private List<org.apache.solr.SolrSharp.Query.Parameters.RawQueryParameter> _rawqueryparameters;
        private ParameterJoinEx parameterJoin = ParameterJoinEx.OR;

        #endregion

        #region Constructor
        internal DM2RawQueryParameterCollection(string groupname, List<org.apache.solr.SolrSharp.Query.Parameters.RawQueryParameter> idlistqueryParameters, ParameterJoinEx parameterjoin)
        {
            this.parameterJoin = parameterjoin;
            _rawqueryparameters = idlistqueryParameters;
        }
        #endregion

        #region Overriden Methods
        public override string ToString()
        {
            string[] rawparametervalues = new string[_rawqueryparameters.Count];
            int i = 0;
            foreach (var parameter in _rawqueryparameters)
            {
                rawparametervalues[i] = parameter.ToString();
                i++;
            }
            // The entries themselves are joined with OR under a NOT join. The negation is applied
            // once to the whole result at the end.
            var paramjoin = parameterJoin;
            if(parameterJoin == ParameterJoinEx.NOT)
            {
                paramjoin = ParameterJoinEx.OR;
            }

            //solr raw query param handling , each param is intiatily joined by the OR operator, than wrapped into appropriate NOT or OR inherited from HandleIDList logic
            string strparamjoin = string.Format(" {0} ", paramjoin.ToString());

            List<string> singleparamdNOTvalues = new List<string>();
            List<string> paramwithNotvalues = new List<string>();
            foreach (string value in rawparametervalues)
            {
                // Entries that start with "NOT " are set aside. They are not joined with the
                // operator but chained onto the expression afterwards.
                if (value.StartsWith(NOTOPERATOR))
                {
                    singleparamdNOTvalues.Add(value);
                }
                else
                {
                    paramwithNotvalues.Add(value);
                }
            }
            string[] Notvalues = paramwithNotvalues.ToArray();
            // Parentheses are added only when more than one entry is joined. An empty list gives
            // an empty string, or "NOT " alone under a NOT join.
            string strvalue = Notvalues.Length > 1 ? "(" + string.Join(strparamjoin, Notvalues) + ")" : string.Join(strparamjoin, Notvalues);

            if (singleparamdNOTvalues.Count > 0)
            {
                strvalue += " ";
                //single(NOT) param is not further evaluated for , pls go thru elaborated example below

                //  IQ1.NOT | IQ2.AND | IQ3.NOT | IQ4.OR | IQ5.AND     
                //          |         |         |       | IQ6.NOT  
                //---------------------------------------------
                //IQ1.NOT   | (&)     | (&.&)   | (&|) | (&.&.|)    
                //IQ2.AND   |         | (&)     | (&|) | (&.&.|)
                //IQ3.NOT   |         |         | (&|) | (&.&.|)
                //IQ4.OR    |         |         |      | (&.&.|)
                //IQ5.AND   |         |         |      | (&.&.|.!)  ------NOT INCLUDING THIS
                //IQ6.NOT   |         |         |      |           NOT IS ONLY APPLICABLE FOR SINGLE NOT BETWEEN THE CONTENTIDS

                foreach (string value in singleparamdNOTvalues)
                {
                    // Each negated entry wraps everything built so far, so later ones nest
                    // outward. For example, a and b under AND plus "NOT c" give (a AND b) followed
                    // by NOT c, all in parentheses.
                    strvalue = string.Format("({0} {1})", strvalue,  value);
                }
            }
            
            //final group and overall query  (completeexp1|completeexp2|...complete expn)
            if (parameterJoin == ParameterJoinEx.NOT)
            {
                // A collection-level NOT prefixes the finished expression.
                strvalue = string.Format("{0}{1}", DM2RawQueryParameterCollection.NOTOPERATOR, strvalue);
            }
           return strvalue;
        }
        #endregion
    }

    /*
     * Describes query parameter of below format 
     *      fieldname: *value1* OR value2*
     */
    public class DM2QueryParameter : org.apache.solr.SolrSharp.Query.Parameters.QueryParameter
    {
        private bool handleSpace = true;
        private string[] _specialchars = new [] { "\\", "+", "-", "&&", "||", "!", "(", ")", "{", "}", "[", "]", "^", "\"", "~", "?", ":" };


        public DM2QueryParameter(string field, string value, bool handleSpace)
            : base(field, value)
        {
            this.handleSpace = handleSpace;
        }

        /// <summary>
        /// An unquoted value with spaces and no operator becomes required terms: "a b" renders as
        /// field:(+a +b). A value with operators is only parenthesised. Quoted phrases and single
        /// terms pass through unchanged. Value itself is left as set, so each call gives the same text.
        /// </summary>
        public override string ToString()
        {
            string value = this.Value;
            bool isEnclosed = value.StartsWith("\"") && value.EndsWith("\"");
            // A leading "NOT " counts as an operator, just like one in the middle.
            bool isOperatorPresent = value.Contains(" OR ") || value.Contains(" AND ") || value.Contains(" NOT ") || value.StartsWith("NOT ");

            if (isEnclosed == false && value.Contains(" "))
            {
                if (isOperatorPresent == false)
                {
                    // Use +<value1> +<value2> +value3 to ensure that each term is there in the document. Do not use OR that would mean any of these need to be there
                    // Adding AND operator does not help as it applies to all, both before and after
                    value = string.Format("+{0}", value.Replace(" ", " +"));
                }
                value = string.Format("({0})", value);
            }
            return string.Format("{0}:{1}", this.Field, value);
        }

        /// <summary>
        /// Backslash comes first in the list, so escapes added for later characters are not escaped
        /// again.
        /// </summary>
        private string LuceneEscape(string s)
        {
            string res = s;
            foreach (string ch in _specialchars)
            {
                res = res.Replace(ch, "\\"+ch);
            }
            return res;
        }
    }

    /// <summary>
    /// This defines a local parameter which can be added along with the field name.
    /// </summary>
    public class DM2LocalParameter
    {
        /// <summary>
        /// The list of key value pairs which can be applied. number of keys and values must match. 
        /// </summary>
        private List<string> paramKeys;
        private List<string> paramValues;
        private string typeValue = string.Empty;

        /// <summary>
        /// Constructor defines the type ,keys , values for the local parameter
        /// </summary>
        internal DM2LocalParameter(string typeVal, List<string> keys, List<string> values)
        {
            this.typeValue = typeVal;
            this.paramKeys = keys;
            this.paramValues = values;
        }

        /// <summary>
        /// returns the local parameter definition {!typeval key1=value1 key2=value2}
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string localParam = string.Empty;
            // Returns an empty string unless a type is set and there is at least one key with a
            // value for every key. For example, type "terms", keys [f] and values [x] give
            // "{!terms f=x}".
            if (string.IsNullOrEmpty(this.typeValue) == false && this.paramKeys != null && this.paramValues != null && this.paramKeys.Count > 0 && this.paramKeys.Count == this.paramValues.Count)
            {
                //local parameter handling
                localParam = string.Format("!{0}", this.typeValue);
                for (int i = 0; i < this.paramKeys.Count; i++)
                {
                    localParam += string.Format(" {0}={1}", this.paramKeys[i], this.paramValues[i]) ;
                }
                localParam.TrimEnd();
                // The doubled braces are literal braces in String.Format.
                localParam = string.Format("{{{0}}}", localParam);

            }
            return localParam;
        }
    }

    /// <summary>
    /// Highlighter parameter can take
    /// </summary>
    internal class DM2HighlightParameter : org.apache.solr.SolrSharp.Query.Highlights.HighlightParameter
    {
        #region Constructor
        /// <summary>
        /// Highlighted terms in this field are wrapped in the given pre and post text.
        /// </summary>
        public DM2HighlightParameter(org.apache.solr.SolrSharp.Configuration.Schema.SolrField field, string preText, string postText) : base(field) 
        {
            this.SimplePreText = preText;
            this.SimplePostText = postText;
        }
        #endregion
    }

    /// <summary>
    /// Container class over SolrSharp.SolrSearcher. HttpClient hosts API under System.Net.Http namespace. Hence, require [using System.Net] 
    /// when using WebRequest / HttpWebRequest
    /// </summary>
    internal class DM2SolrSearcher : org.apache.solr.SolrSharp.Configuration.SolrSearcher
    {
        #region Constructor
        public DM2SolrSearcher(string solrUrl, org.apache.solr.SolrSharp.Configuration.Mode searcherMode) : base(solrUrl, searcherMode, false, false, false)
        {

        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Wrapper on top of SearchSharp.SolrSearcher.GetResultStreamFromPost to take query timeout
        /// as a parameter. SOLR JSON & Analytics query can take more time than that of SearchAPI
        /// query. Hence, default easloid timeout needs to override for analytics.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="queryparameters"></param>
        /// <param name="queryTimeOut"></param>
        /// <returns></returns>
        public static System.Net.HttpWebResponse GetResultStreamFromPost(string url, string queryparameters, int queryTimeOut = -1)
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)WebRequest.Create(DM2WebLib.CvNetworkClient.GetUri(url));
            byte[] contentAsByte = SolrSearcher.GetContentToPost(queryparameters, System.Text.Encoding.UTF8);

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Must equal the number of bytes written to the request stream below.
            request.SetContentLength(contentAsByte.Length);

            if (queryTimeOut > -1)
            {
                request.SetTimeOut(queryTimeOut);
            }

            if (SolrSearcher.DefaultCredential != null)
            {
                request.Credentials = SolrSearcher.DefaultCredential;
            }

            Stream requestStreamhandle = null;
            // A failure to open the stream is rethrown with the URL and parameters in the message.
            // The body is written only when the stream was obtained.
            try
            {
                requestStreamhandle = request.GetRequestStream();
            }
            catch (Exception e)
            {
                throw new Exception("Error in SolrSearchers-GetXml-GetRequestStream" + Environment.NewLine
                + "Url: " + url + Environment.NewLine
                + "QueryParameters: " + queryparameters + Environment.NewLine, e);
            }
            finally
            {
                if (requestStreamhandle != null)
                {
                    // Write to the request stream.
                    requestStreamhandle.Write(contentAsByte, 0, contentAsByte.Length);
                    requestStreamhandle.Close();
                }
            }

            // Fire a SOLR request with query, along with facets, highlighting properties 

            HttpWebResponse response = null;
            try
            {
                // Error statuses arrive as WebException. The body Solr returned is read into the
                // message so the cause is visible to the caller.
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException we)
            {
                HttpStatusCode solrStatus = 0;
                if (response != null)
                {
                    solrStatus = response.StatusCode;
                }
                string streamResponse = "";
                if (we.Response != null)
                {
                    Stream responseStream = we.Response.GetResponseStream();
                    if (responseStream != null)
                    {
                        streamResponse = new StreamReader(responseStream).ReadToEnd();
                    }
                }
                string exceptionMessage = "Error in SolrSearchers-GetXml-GetResponseStream" + Environment.NewLine;
                if (solrStatus != 0)
                {
                    exceptionMessage += "HttpStatusCode: " + solrStatus.ToString() + Environment.NewLine;
                }
                if (streamResponse != "")
                {
                    exceptionMessage += "StreamResponse: " + streamResponse + Environment.NewLine + "End-of-stream-response" + Environment.NewLine;
                }
                throw new Exception(exceptionMessage, we);
            }


            // The caller owns the response and its stream and must close them.
            return (response);
        }

        public static string GetResultFromPost(string url, string queryparameters)
        {
            // -1 keeps the request's default timeout.
            return GetResultFromPost(url, queryparameters, -1);
        }

        public static string GetResultFromPost(string url, string queryparameters, int queryTimeOut)
        {

            // The whole response body is read into memory as one string.
            System.Net.HttpWebResponse response = GetResultStreamFromPost(url, queryparameters, queryTimeOut);

            // Parse the response stream into the response XML.
            string solrXml = new StreamReader(response.GetResponseStream()).ReadToEnd();

            if (response != null)
            {
                response.Close();
            }

            return solrXml;
        }
        #endregion
    }


    /*
     * Describes more like this parameter which is appended with the more_like_this.field name.
     * For example {!query defType=edismax qf="name category" pf="name^3 category^2" v=$qq bf=$bff bf=$bfu mlt=true mlt.fl="name,category description"...}
     */
    public class DM2MoreLikeThisParameter
    {
        /// <summary>
        /// Renders as "mlt.fl=&lt;field&gt;". For example, field "name" gives "mlt.fl=name".
        /// </summary>
        const string MORE_LIKE_THIS_FIELD = "mlt.fl";
        string fieldName;

        public DM2MoreLikeThisParameter(string fieldName)
        {
            this.fieldName = fieldName;
        }

        public override string ToString()
        {
            return string.Format("{0}={1}", MORE_LIKE_THIS_FIELD, this.fieldName);
        }
    }

    /// <summary>
    /// Describes the set of fields over which MLT functionality needs to be applied
    /// </summary>
    public class DM2MoreLikeThisParameterCollection : List<DM2MoreLikeThisParameter>
    {
        const string MORE_LIKE_THIS_QUERY = "mlt=true";
        const string MORE_LIKE_THIS_COUNT = "mlt.count";
        /// <summary>
        /// Fields "a" and "b" render as "mlt=true&amp;mlt.fl=a&amp;mlt.fl=b". An empty list gives
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            string output = string.Empty;
            if (this.Count > 0)
            {
                output = MORE_LIKE_THIS_QUERY;
            }
            foreach (var item in this)
            {
                output = output + "&" + item.ToString();
            }
            return output;
        }
    }

    /// <summary>
    /// Builds a Solr graph query local parameter that follows from-field values to to-field values.
    /// </summary>
    public class DM2GraphQueryParameter
    {
        const string FROM_QUERY_PARAM =  "from";
        const string TO_QUERY_PARAM = "to";
        const string RETURNROOT_QUERY_PARAM = "returnRoot";
        const string MAXDEPTH_QUERY_PARAM = "maxDepth";
        const string TRAVERSALFILTER_QUERY_PARAM = "traversalFilter";

        public static string PARAM_REFERENCE_TRAVERSAL_FILTER = "graphFilter";

        public bool IncludeMatchQuery { get; set; }
        public string MatchQuery { get; set; }

        public string TraversalFilter { get; set; }
        public bool ReturnRoot { get; set; }
        public int MaxDepth { get; set; }
        public bool UseParameterReference { get; set; }

        string fromField;
        string toField;

        public DM2GraphQueryParameter(string from, string to, string query)
        {
            fromField = from;
            toField = to;
            this.MatchQuery = query;

            // By default the root documents are returned, maxDepth is omitted and the match query
            // is not appended.
            ReturnRoot = true;
            IncludeMatchQuery = false;
            MaxDepth = 0;
        }

        /// <summary>
        /// For example, from "a" to "b" gives "{!graph from=a to=b returnRoot=true}". The match
        /// query follows in parentheses only when IncludeMatchQuery is set.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("{!graph from=" + fromField + " to=" + toField + " returnRoot=" + ReturnRoot.ToString().ToLower());
            if (MaxDepth > 0)
            {
                str.Append(string.Format(" {0}={1} ", MAXDEPTH_QUERY_PARAM, MaxDepth));
            }

            if (!string.IsNullOrEmpty(TraversalFilter))
            {
                // With a parameter reference, only "$graphFilter" is written. The request must
                // then carry a graphFilter parameter that holds TraversalFilter.
                if (UseParameterReference)
                {
                    str.Append(" traversalFilter=$" + PARAM_REFERENCE_TRAVERSAL_FILTER);
                }
                else
                {
                    str.Append(" traversalFilter=\"" + TraversalFilter + "\"");
                }
            }
            str.Append("}");
            if (IncludeMatchQuery)
            {
                str.Append("(" + MatchQuery + ")");
            }

            return str.ToString();
        }
    }
}
