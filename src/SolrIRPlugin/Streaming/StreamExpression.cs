/*
 * Builds Solr streaming-expression text from a tree of stream nodes. Callers create a subclass,
 * call Init to set the collection and query layer, then feed properties through BuildStream.
 * BuildStream maps field names through the query layer and routes values to SetProperty, or to
 * AddStream for nested streams. BuildExpression renders the node as name(collection
 * ,children,params): it renders the child streams first, then lets PrepareParameters, which
 * subclasses override, fill the shared _parameters list. ExecuteStream hands the whole node to the
 * query layer to run.
 */
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Web = System.Web;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin.Streaming
{
    public class StreamExpression : IStreamLayer
    {
        /// <summary>
        /// Child streams are rendered before this node's own parameters; the list is created lazily
        /// by AddStream, so null means no children.
        /// </summary>
        protected List<StreamExpression> _otherStreams;
        public List<string> Metrics = new List<string>();
        /// <summary>
        /// Scratch list rebuilt on every BuildParameters call; entries are either name="value"
        /// pairs or raw text such as metric calls.
        /// </summary>
        protected List<String> _parameters = new List<string>();

        // Used to connect with appropriate core. Needed for id filters
        public SolrQueryLayer QueryLayer { get; set; }
        public virtual string Collection { get; set; }
        public string Name { get; protected set; }
        public string QueryString { get; set; }
        /// <summary>
        /// Each entry becomes its own filter-query parameter, in list order.
        /// </summary>
        public List<string> FilterQueryString { get; set; }

        protected StreamExpression(string streamFunctionName)
        {
            Name = streamFunctionName;
        }

        /// <summary>
        /// Must run before BuildExpression, which throws on an empty collection, and before
        /// ExecuteStream, which calls through QueryLayer.
        /// </summary>
        public virtual void Init(string collection, SolrQueryLayer queryLayer)
        {
            
            QueryLayer = queryLayer;
            Collection = collection;
        }

        /// <summary>
        /// Returns this so calls can be chained; children render in the order they were added.
        /// </summary>
        public StreamExpression AddStream(StreamExpression streamExpr)
        {
            _otherStreams = _otherStreams ?? new List<StreamExpression>();
            _otherStreams.Add(streamExpr);
            return this;
        }

        /// <summary>
        /// Forwards through an as-cast to the StreamExpression overload, so the child is rendered
        /// like any other nested stream.
        /// </summary>
        public IStreamLayer AddStream(IStreamLayer sourceStream)
        {
            return AddStream(sourceStream as StreamExpression);
        }

        /// <summary>
        /// Tells BuildStream how to read a value's type. Names not listed here, such as QUERY,
        /// METRICS or the subclass bucket names, fall through as VALUE and reach SetProperty as
        /// plain strings.
        /// </summary>
        protected StreamPropertyType DecideStreamPropertyType(string propertyName)
        {
            StreamPropertyType propType = StreamPropertyType.VALUE;
            switch (propertyName)
            {
                case "FIELD":
                case "GROUP_BY":
                case "ID":
                case "COMPARE":
                    propType = StreamPropertyType.FIELD;
                    break;

                case "FIELD_LIST":
                    propType = StreamPropertyType.FIELD_LIST;
                    break;

                case "SORT":
                case "SORT_GROUP_BY":
                    propType = StreamPropertyType.SORT_FIELD;
                    break;

                case "SOURCE_STREAM":
                    propType = StreamPropertyType.STREAM;
                    break;

                case "REPLACE_VALUE":
                    propType = StreamPropertyType.REPLACE_VALUE;
                    break;
                default:
                    break;
            }
            return propType;

        }

        /// <summary>
        /// With no query layer the name passes through unchanged, so a stream used without Init
        /// keeps the caller's field names.
        /// </summary>
        protected string GetSolrFieldName(string fieldName)
        {
            string indexFieldName = fieldName;
            if (QueryLayer != null)
            {
                indexFieldName = QueryLayer.GetDefaultSolrFieldName(fieldName, false);
            }
            return indexFieldName;

        }

        /// <summary>
        /// Applies the default field mapping first, then maps that result for export.
        /// </summary>
        protected string GetSolrFieldForExport(string fieldName)
        {
            string indexFieldName = GetSolrFieldName(fieldName);
            if (QueryLayer != null)
            {
                indexFieldName = QueryLayer.GetSolrFieldForExport(indexFieldName);
            }
            return indexFieldName;

        }

        /// <summary>
        /// Unlike GetSolrFieldName, this skips the default mapping and goes straight to the query
        /// layer's sorting-field lookup.
        /// </summary>
        protected string GetSortingSolrFieldName(string fieldName)
        {
            string indexFieldName = fieldName;
            if (QueryLayer != null)
            {
                indexFieldName = QueryLayer.GetSortingFieldName(null, fieldName);
            }
            return indexFieldName;
        }

        /// <summary>
        /// Turns a typed property value into one or more SetProperty calls and returns this for
        /// chaining. A value of the wrong runtime type throws with the property and stream names in
        /// the message.
        /// </summary>
        public virtual IStreamLayer BuildStream(string propertyName, object oValue)
        {
            if (oValue == null)
            {
                throw new Exception(string.Format("BuildStream: value cannot be null"));
            }
            StreamPropertyType propType = DecideStreamPropertyType(propertyName);

            switch (propType)
            {
                case StreamPropertyType.FIELD:
                    string fieldName = GetSolrFieldName(oValue.ToString());
                    SetProperty(propertyName, fieldName);
                    break;
                case StreamPropertyType.FIELD_LIST:
                    List<string> fieldList = oValue as List<string>;
                    if (fieldList == null)
                    {
                        throw new Exception("Invalid object. The value is expected to be of type List<string> for propertyType FIELD_LIST, " +
                            "propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                    }
                    // Each list entry makes a separate SetProperty call, so a list property
                    // accumulates one mapped field per entry.
                    fieldList.ForEach(value =>
                    {
                        SetProperty(propertyName, GetSolrFieldName(value));
                    });
                    break;
                case StreamPropertyType.SORT_FIELD:
                    Dictionary<string, int> dict = oValue as Dictionary<string, int>;
                    if (dict == null)
                    {
                        throw new Exception("Invalid object. The value is expected to be of type Dictionary<string, int> values for propertyType SORT_FIELD, " +
                            "propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                    }
                    // Each key is a field name and its int value is cast to SortOrder; there is
                    // one SetProperty call per key, in dictionary enumeration order.
                    foreach (var key in dict.Keys)
                    {
                        string solrFieldName = GetSortingSolrFieldName(key);
                        SetProperty(propertyName, new Sort(solrFieldName, (SortOrder)dict[key]).ToString());
                    };
                    break;
                case StreamPropertyType.FIELD_AS_SORT:
                    {
                        List<string> sortFieldList = oValue as List<string>;
                        if (sortFieldList == null)
                        {
                            throw new Exception("Invalid object. The value is expected to be of type List<string> for propertyType FIELD_AS_SORT,"
                                + "propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                        }
                        sortFieldList.ForEach(value =>
                        {
                            SetProperty(propertyName, GetSortingSolrFieldName(value));
                        });
                        break;
                    }
                case StreamPropertyType.STAT_FIELD:
                    {
                        Dictionary<string, List<string>> statDict = oValue as Dictionary<string, List<string>>;
                        if (statDict == null)
                        {
                            throw new Exception("Invalid object. The value is expected to be of type Dictionary<string, List<string>>  for property STAT_FIELD");
                        }
                        foreach (var stat in statDict.Keys)
                        {
                            List<string> fields = statDict[stat];
                            // A null list still yields one stat string with a null field; for the
                            // Count stat GetStatisticsString returns count(*) either way.
                            if (fields == null)
                            {
                                // No field specified for stats
                                SetProperty(propertyName, StreamUtils.GetStatisticsString(stat, null));
                            }
                            else
                            {
                                fields.ForEach(value =>
                                {
                                    string fieldN = GetSolrFieldName(value);
                                    SetProperty(propertyName, StreamUtils.GetStatisticsString(stat, fieldN));
                                });
                            }
                        };
                        break;
                    }
                case StreamPropertyType.STAT_SORT_FIELD:
                    {
                        Dictionary<string, int> sortDict = oValue as Dictionary<string, int>;
                        if (sortDict == null)
                        {
                            throw new Exception("Invalid object. The value is expected to be of type Dictionary<string, int> for propertyType STAT_SORT_FIELD,"
                                + " propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                        }

                        foreach (var key in sortDict.Keys)
                        {
                            // Keys have the form stat+field; for example, sum+size gives baseStat
                            // sum and the mapped size field, which GetStatisticsString renders as
                            // sum(mappedName). A key without a plus leaves fieldName2 null.
                            string[] parts = key.Split('+');
                            string fieldName2 = null;
                            string baseStat = parts[0];
                            if (parts.Length == 2)
                            {
                                fieldName2 = GetSolrFieldName(parts[1]);
                            }
                            SetProperty(propertyName, new Sort(StreamUtils.GetStatisticsString(baseStat, fieldName2), (SortOrder)sortDict[key]).ToString());
                        };
                        break;
                    }
                case StreamPropertyType.STREAM:
                    {
                        // The type is checked before adding, so only StreamExpression nodes enter
                        // the child list from this path.
                        if (!(oValue is StreamExpression))
                        {
                            throw new Exception("Invalid object. The value is expected to be type StreamExpression for propertyType STREAM,"
                            + "propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                        }
                        AddStream(oValue as StreamExpression);
                        break;
                    }
                case StreamPropertyType.VALUE:
                    {
                        SetProperty(propertyName, oValue.ToString());
                        break;
                    }
                default:
                    break;

            }
            return this;
        }

        /// <summary>
        /// Needs QueryLayer from Init; when it is null the call raises NullReferenceException.
        /// </summary>
        public object ExecuteStream()
        {
            return QueryLayer.ExecuteStream(this);
        }

        /// <summary>
        /// The base handler accepts only QUERY, which replaces the query, and METRICS, which
        /// appends one metric. Subclasses handle their own names first and defer here, so a name
        /// unknown to the whole chain throws.
        /// </summary>
        public virtual void SetProperty(string propName, string propValue)
        {
            switch (propName)
            {
                case "QUERY":
                    QueryString = propValue;
                    break;

                case "METRICS":
                    Metrics.Add(propValue);
                    break;

                default:
                    throw new Exception(string.Format("Parameter: [{0}] is not valid for current stream \"{1}\"", propName, Name));
            }
        }

        public string GetExpression()
        {
            // The rendered expression gets an expr= prefix.
            return $"expr={BuildExpression()}";
        }

        /// <summary>
        /// A search node on collection c1 with one child renders as search(c1 ,child...,params);
        /// the comma after the children is written only when there are children.
        /// </summary>
        public virtual string BuildExpression()
        {
            if (string.IsNullOrEmpty(Collection))
            {
                throw new Exception("Collection is empty. Cannot form stream request");
            }
            string otherStreamParams = BuildOtherStreamExprParams();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}({1} ,", Name, Collection);
            if (!string.IsNullOrEmpty(otherStreamParams))
            {
                sb.Append(otherStreamParams);
                sb.Append(',');
            }
            sb.Append(BuildParameters());
            sb.Append(')');

            return sb.ToString();
        }

        /// <summary>
        /// Calls BuildExpression on each child in order and joins the results with commas, so a
        /// deep tree renders depth first. Returns an empty string when there are no children.
        /// </summary>
        protected string BuildOtherStreamExprParams()
        {
            string otherStreamParams = string.Empty;

            if (_otherStreams != null && _otherStreams.Count > 0)
            {
                string[] streamExpressions = new string[_otherStreams.Count];
                int i = 0;
                foreach (StreamExpression stream in _otherStreams)
                {
                    streamExpressions[i++] = stream.BuildExpression();
                }
                otherStreamParams = string.Join(',', streamExpressions);
            }

            return otherStreamParams;
        }

        protected string BuildParameters()
        {
            // Clearing first stops repeated BuildExpression calls from piling up duplicates,
            // because PrepareParameters appends to this shared list.
            _parameters.Clear();

            PrepareParameters();

            return FormParameterString();
        }

        /// <summary>
        /// The default set is the query followed by the filter queries; overrides decide which of
        /// these they emit.
        /// </summary>
        protected virtual void PrepareParameters()
        {
            AddQueryParameter();

            AddFilterQueryParameter();
        }

        protected string FormParameterString()
        {
            return string.Join(',', _parameters);
        }

        protected void AddQueryParameter()
        {
            // The query is URL-encoded before quoting; a null or empty query adds nothing.
            if (!string.IsNullOrEmpty(QueryString))
            {
                AddParameter(QueryBuilder.SOLR_PARAM_QUERY, Web.HttpUtility.UrlEncode(QueryString));
            }
        }

        protected void AddFilterQueryParameter()
        {
            if (FilterQueryString != null && FilterQueryString.Count > 0)
            {
                foreach (string filterQuery in FilterQueryString)
                {
                    // Built as raw text rather than through the name/value overload, but it gives
                    // the same name="value" shape once per filter.
                    AddParameter(string.Format("{0}=\"{1}\"", QueryBuilder.SOLR_PARAM_QUERY_FILTER, filterQuery));
                }
            }
        }

        protected void AddParameter(string paramName, string paramValue)
        {
            // The value goes inside double quotes exactly as given, with no escaping.
            _parameters.Add(string.Format("{0}=\"{1}\"", paramName, paramValue));
        }

        protected void AddParameter(string paramName, IEnumerable<string> paramValues)
        {
            // Null and empty entries are dropped before joining, so [a, "", b] becomes name="a,b".
            AddParameter(paramName, string.Join(',', paramValues.Where(s => !string.IsNullOrEmpty(s))));
        }

        protected void AddParameter(string value)
        {
            // Appends raw text with no name and no quoting.
            _parameters.Add(value);
        }

        protected void AddParameter(IEnumerable<string> values)
        {
            // Each non-empty value becomes its own positional parameter; this is how metric calls
            // such as sum(size) are emitted.
            _parameters.AddRange(values.Where(f => !string.IsNullOrEmpty(f)));
        }
    }

}
