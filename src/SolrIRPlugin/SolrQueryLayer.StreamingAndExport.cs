/*
 * Builds and runs Solr streaming and export queries for the query layer. PrepareStreamBuilder
 * turns off conversation view, default facets, highlighting, lemmatization, similarity, spellcheck
 * and synonyms, and marks the request as a stream query. It then copies the layer's search,
 * paging, facet, stats, transformation and grouping settings into a StreamBuilder that uses the
 * JSON response writer. SubmitStreamRequest posts the builder's query and returns the HTTP
 * response stream. ConvertStream wraps that stream for the caller, and Export and ExportStream
 * pass it through SolrStreamExportHandler instead. The other helpers build the dictionaries used
 * for JSON facet and stats requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Diagnostics;

using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using DM2WebLib;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using Pelvevel.Utils;

using static Pelvevel.InfoRetrieval.Constants.ExtendedParams;
using static DM2WebLib.InfoRetrievalProxy;
using databrowseMsg;
using SolrIRPlugin.SolrResults;
using System.Data;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.Streaming;
using SolrIRPlugin.Streaming.StreamResults;

namespace SolrIRPlugin
{
    public partial class SolrQueryLayer: IQueryLayer
    {
        
        /// <summary>
        /// Paging window for one facet, made of an offset and a count; identity starts as
        /// FacetIdentity.none.
        /// </summary>
        protected class FacetAdditionalInfo
        {
            public int offset;
            public int count;
            public FacetIdentity identity;

            public FacetAdditionalInfo(int offset, int count)
            {
                this.offset = offset;
                this.count = count;
                this.identity = FacetIdentity.none;
            }
        }

        /// <summary>
        /// Kinds of Solr operation: insert, update, delete, version pruning and transaction.
        /// </summary>
        protected enum SolrOperationType
        {
            Insert,
            Update,
            Delete,
            PruneVersions,
            Transaction
        }

        /// <summary>
        /// Builds a JSON facet "terms" request on the Solr field mapped from name. A count of 0
        /// becomes a limit of 5. mincount is added only when it is above 0, and numBuckets is
        /// always requested. Sort is sortField and sortStyle joined by "+", so "count" and "desc"
        /// give "count+desc". A null sortStyle gives "count+".
        /// </summary>
        private Dictionary<string, object> BuildTermMap(string name, long count, long offset, long mincount, string sortField = null, string sortStyle = null)
        {
            count = count == 0 ? 5 : count;
            // The map must be case sensitive and do not change it. Otherwise the solr query will fail
            var termMap = new Dictionary<string, object>();
            termMap.Add("type", "terms");
            termMap.Add("field", GetDefaultSolrFieldName(name));
            termMap.Add("limit", count);
            termMap.Add("offset", offset);
            if (mincount > 0)
            {
                termMap.Add("mincount", mincount);
            }
            termMap.Add("numBuckets", true);

            if (!string.IsNullOrEmpty(sortField))
            {
                termMap.Add("sort", sortField + "+" + sortStyle);
            }

            return termMap;
        }

        /// <summary>
        /// Unlike BuildTermMap, this keeps count and mincount exactly as passed, including 0. It
        /// also adds filterAllBuckets set to true and buckets set to false.
        /// </summary>
        private Dictionary<string, object> BuildAllBucket(string name, long count, long offset, long mincount, string sortField = null, string sortStyle = null)
        {
            Dictionary<string, object> termMap = new Dictionary<string, object>();
            termMap.Add("type", "terms");
            termMap.Add("field", GetDefaultSolrFieldName(name));
            termMap.Add("limit", count);
            termMap.Add("offset", offset);
            termMap.Add("mincount", mincount);
            termMap.Add("filterAllBuckets", true);
            termMap.Add("buckets", false);

            if (!string.IsNullOrEmpty(sortField))
            {
                termMap.Add("sort", sortField + "+" + sortStyle);
            }

            return termMap;
        }


        /// <summary>
        /// JSON facet of type "query" whose q is the given query string.
        /// </summary>
        private Dictionary<string, object> BuildQueryMap(string query)
        {
            return new Dictionary<string, object>
            {
                { "type", "query" },
                { "q", query }
            };
        }

        /// <summary>
        /// Maps each requested stat name to a JSON facet entry on the mapped Solr field. A null
        /// list means sum and avg. For a mapped field F, "max" yields "max(F)". Names other than
        /// sum, avg, max and conv leave statObject null and are dropped. A name repeated in
        /// responseFields makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, object> GetStatQueryAttribute(string field, List<string> responseFields = null)
        {
            if (responseFields == null)
            {
                responseFields = new List<string>();
                responseFields.Add("sum");
                responseFields.Add("avg");
            }
            field = GetDefaultSolrFieldName(field);
            var statsMap = new Dictionary<string, object>();
            foreach (string reqField in responseFields)
            {
                object statObject = null;
                var key = reqField;
                switch (reqField)
                {
                    case "sum":
                        statObject = string.Format("sum({0})", field);
                        break;
                    case "avg":
                        statObject = string.Format("avg({0})", field);
                        break;
                    case "max":
                        statObject = string.Format("max({0})", field);
                        break;
                    case "conv":
                        key = "conv";
                        // conv becomes a nested terms facet on conv_sort with limit 1, offset 0
                        // and mincount 1, not a function string.
                        statObject = BuildTermMap("conv_sort", 1, 0, 1);
                        break;

                }

                if (statObject != null)
                {
                    statsMap.Add(key, statObject);
                }
            }

            return statsMap;
        }

        /// <summary>
        /// Adds qFilter to queryFilters as a filter query tagged with the facet title, so a facet
        /// can exclude it by tag. PrepareStreamBuilder later hands queryFilters to StreamBuilder.
        /// </summary>
        private void AddFacetFilters(string facetTitle, string qFilter)
        {
            DM2SolrQueryBuilder filterBuilder = new DM2SolrQueryBuilder(solrSearcher, qFilter, true);
            // Doubled braces are literal in string.Format, so a facetTitle of "type" gives
            // "{!tag=type}".
            filterBuilder.Query.FunctionQuery = string.Format("{{!tag={0}}}", facetTitle);
            queryFilters.Add(filterBuilder.Query);
        }

        /// <summary>
        /// Both ends become Unix time. gapInDays counts only whole days, so a span from midnight on
        /// one day to noon two days later gives 2.
        /// </summary>
        private DateParameter BuildDateParameter(DateTime startDate, DateTime endDate)
        {
            DateParameter sizeFilter = new DateParameter();
            sizeFilter.startUnixDate = Helpers.DateTimeToUnixTime(startDate);
            sizeFilter.endUnixDate = Helpers.DateTimeToUnixTime(endDate);
            sizeFilter.gapInDays = (endDate - startDate).Days;
            return sizeFilter;
        }

        private RangeParameter BuildRangeParameter(long start, long end)
        {
            RangeParameter param = new RangeParameter();
            param.start = start;
            param.end = end;
            return param;
        }

        /// <summary>
        /// Read by ConvertStream: RAW_STREAM returns the unparsed response, and any other value
        /// returns a parsing reader.
        /// </summary>
        public StreamReturnType StreamingReturnType { get; set; }
        /// <summary>
        /// The Enable/Disable flags are changed on the layer itself, so later calls on this
        /// instance still see them switched off.
        /// </summary>
        protected StreamBuilder PrepareStreamBuilder(string queryString, uint pagesize, ulong offset)
        {
            EnableConversationView = false;
            EnableDefaultFacets = false;
            EnableHighlighting = false;
            EnableLemmatization = false;
            EnableSimilaritySearch = false;
            EnableSpellCheck = false;
            EnableSynonymSearch = false;
            DisableSortByScore = true;

            // The stream-query marker is added only when the key is absent, so a value the caller
            // already set is kept.
            if(!ExtendedSearchParameters.ContainsKey(ExstreamQuery.ToString()))
            {
                ExtendedSearchParameters[ExstreamQuery.ToString()] = new List<string>() { "true" };
            }

            // queryFilters, including any tagged facet filters, go into the builder here, before
            // the Set* calls add the rest of the request.
            var strbuilder = new StreamBuilder(solrSearcher, queryString, queryFilters);
            strbuilder.EnableDetailedStatReport = EnableStatExport;
            strbuilder.ReturnTotalHits = ReturnTotalHits;
            strbuilder.DisableSortByScore = DisableSortByScore;
            strbuilder.TimeoutInMS = QueryTimeoutInMS;

            strbuilder.SetResponseWriterType(DM2SolrQueryBuilder.QueryResponseWriter.json);
            SetSearchParameters(strbuilder);
            SetPagingParameters(strbuilder, pagesize, offset);
            SetFacetQuery(strbuilder);
            SetStatsQuery(strbuilder);
            SetTransformationRule(strbuilder);
            SetGroupingParameters(strbuilder);

            return strbuilder;
        }

        /// <summary>
        /// Prepares, submits and wraps the response in one call; pagesize and offset reach the
        /// request through SetPagingParameters.
        /// </summary>
        protected object ExecuteStream(string queryString, uint pagesize, ulong offset)
        {
            StreamBuilder strBuilder = PrepareStreamBuilder(queryString, pagesize, offset);
            Stream sr = SubmitStreamRequest(strBuilder);
            return ConvertStream(sr, strBuilder);
        }

        /// <summary>
        /// RAW_STREAM callers get the raw stream wrapped; every other return type gets a reader that
        /// parses the Solr response using this layer and the builder.
        /// </summary>
        protected object ConvertStream(Stream streamResult, StreamBuilder builder)
        {
            object ret;
            if (StreamingReturnType == StreamReturnType.RAW_STREAM)
            {
                ret = new CVStream("SolrCloud", streamResult);
            }
            else
            {
                ret = new SolrSearchResponseStreamReader(streamResult, this, builder);
            }

            return ret;
        }
        /// <summary>
        /// Posts QueryUrl to SOLR_SEARCH using the timeout from dmConf, not the builder's
        /// TimeoutInMS. The elapsed time is logged at debug level. The returned response stream
        /// belongs to the caller, and closing it releases the HTTP response.
        /// </summary>
        protected Stream SubmitStreamRequest(DM2SolrQueryBuilder builder)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            logger.DebugLvl("SolrQueryLayer:SubmitStreamRequest", (uint)EvDebugLevel.Debug, "Submit stream query:[{0}?{1}]", builder.SOLR_SEARCH, builder.QueryUrl);
            HttpWebResponse webres = DM2SolrSearcher.GetResultStreamFromPost(builder.SOLR_SEARCH, builder.QueryUrl, dmConf.getTimeoutInMS());
            sw.Stop();
            logger.DebugLvl("SolrQueryLayer:SubmitStreamRequest", (uint)EvDebugLevel.Debug, "Stream query returned. TimeTaken:[{0}]", sw.ElapsedMilliseconds);

            return webres.GetResponseStream();
        }

        /// <summary>
        /// Runs only when GroupingParameter has entries, and then GROUP_RESULTS_BY must be present
        /// or the indexer throws KeyNotFoundException. For example, SORT_GROUPS_BY "size" with
        /// SORT_ORDER_GROUPS_BY "desc" gives one group sort of the mapped size field followed by "
        /// desc". GROUP_LIMIT goes through Convert.ToInt32, which throws on non-numeric text.
        /// </summary>
        protected void SetGroupingParameters(StreamBuilder builder)
        {
            if (GroupingParameter != null && GroupingParameter.Count > 0)
            {

                DM2SolrGroupingInfo groupInfo = new DM2SolrGroupingInfo();
                string value;
                string groupSortOrderValue;


                // GROUP_RESULTS_BY is comma-separated; each name is mapped through
                // GetSortingFieldName and the list keeps its order.
                var groupByList = GroupingParameter["GROUP_RESULTS_BY"].Split(',').Select((fl) => { return GetSortingFieldName(builder, fl); }).ToList();
                groupInfo.GroupBy = groupByList;

                if (GroupingParameter.TryGetValue("GROUP_LIMIT", out value))
                {
                    groupInfo.GroupLimit = Convert.ToInt32(value);
                }
                if (GroupingParameter.TryGetValue("SORT_GROUPS_BY", out value))
                {
                    string sortField = GetSortingFieldName(builder, value);
                    if (GroupingParameter.TryGetValue("SORT_ORDER_GROUPS_BY", out groupSortOrderValue))
                    {
                        sortField = sortField + " " + groupSortOrderValue;
                    }
                    groupInfo.GroupSortBy = new List<string>() { sortField };
                }
                builder.SetGroupingParameters(groupInfo);

            }
        }

        /// <summary>
        /// A null builder is ignored. Unless DisableTransformationRule is set, this adds the
        /// IntegerToYesNo and ADObjectType transformations for the fields each one lists, skipping
        /// any with no fields.
        /// </summary>
        protected void SetTransformationRule(StreamBuilder builder)
        {
            if(builder==null)
            {
                return;
            }

            List<String> transformFields = null;
            if (!DisableTransformationRule)
            {
                transformFields = GetTransformFields(ExtendedParams.transformIntToYesNo);
                if (transformFields?.Count > 0)
                {
                    builder.AddTransformation(TransFormationType.IntegerToYesNo, transformFields);
                }

                transformFields = GetTransformFields(ExtendedParams.transformIntToADTypes);
                if (transformFields?.Count > 0)
                {
                    builder.AddTransformation(TransFormationType.ADObjectType, transformFields);
                }
            }
        }

        /// <summary>
        /// Reads only the first value of the extended parameter as a comma-separated list of names.
        /// It keeps the names that are also in Fields and maps them to Solr field names. Intersect
        /// follows the order of Fields and drops duplicates: a value "c,a,x" with Fields [a, b, c]
        /// returns the mapped a and c. A missing parameter returns null, and an empty list is
        /// returned as it is.
        /// </summary>
        public List<string> GetTransformFields(ExtendedParams extendedParams)
        {
            List<string> parameterValues = null;
            if (extendedParameters.TryGetValue(extendedParams.ToString(), out parameterValues))
            {
                if (parameterValues?.Count > 0)
                {
                    string[] options = parameterValues[0].Split(',');
                    parameterValues = Fields.Intersect(options).Select((fl) => { return GetDefaultSolrFieldName(fl); }).ToList();
                }
            }
            return parameterValues;
        }

        /// <summary>
        /// Creates the stream source registered for the type; an unregistered type returns null
        /// rather than throwing.
        /// </summary>
        public IStreamLayer CreateStream(StreamExpressionTypes type)
        {
            IStreamLayer stream = null;
            if (streamSources.ContainsKey(type))
            {
                var eType = streamSources[type];
                stream = CreateStreamLayer(eType);
            }
            return stream;
        }

        /// <summary>
        /// Same lookup as the source overload, against the decorator registrations.
        /// </summary>
        public IStreamLayer CreateStream(StreamDecoratorTypes type)
        {
            IStreamLayer stream = null;
            if (streamDecorators.ContainsKey(type))
            {
                var eType = streamDecorators[type];
                stream = CreateStreamLayer(eType);
            }
            return stream;
        }

        /// <summary>
        /// Uses the parameterless constructor. A type that is not a StreamExpression throws, and a
        /// new instance is bound to the default collection and to this layer.
        /// </summary>
        protected IStreamLayer CreateStreamLayer(Type type)
        {
            var eType = (Activator.CreateInstance(type) as StreamExpression);
            if (eType == null)
            {
                throw new Exception(string.Format("Failed to create stream of type {0}", type.Name));
            }
            eType.Init(solrSearcher.GetDefaultCollection(), this);
            return eType;
        }

        /// <summary>
        /// Turns ReturnTotalHits off and prepares with page size and offset 0. It returns the
        /// builder's stream expression linked back to this layer instead of executing it.
        /// </summary>
        public IStreamLayer GetStream(string queryString)
        {
            ReturnTotalHits = false;
            StreamBuilder strBuilder = PrepareStreamBuilder(queryString, 0, 0);
            var streamInstance = strBuilder.GetStreamExpression();
            streamInstance.QueryLayer = this;
            return streamInstance;
        }

        /// <summary>
        /// Skips PrepareStreamBuilder, so the layer's search, paging, facet and stats settings are
        /// not applied; only the expression is sent.
        /// </summary>
        internal object ExecuteStream(StreamExpression streamExpression)
        {
            StreamBuilder strBuilder = new StreamBuilder(solrSearcher, streamExpression);
            Stream sr = SubmitStreamRequest(strBuilder);
            return ConvertStream(sr, strBuilder);
        }


        /// <summary>
        /// A streamLayer that is not a StreamExpression becomes null through the "as" cast before
        /// it reaches StreamBuilder.
        /// </summary>
        public virtual Stream ExportStream(IStreamLayer streamLayer, ExportResultsInput expInput)
        {
            StreamBuilder strBuilder = new StreamBuilder(solrSearcher, streamLayer as StreamExpression);
            Stream sr = SubmitStreamRequest(strBuilder);
            SolrStreamExportHandler handler = new SolrStreamExportHandler(this, expInput);
            return handler.ProcessSolrStream(sr);
        }

        /// <summary>
        /// For EndUserExport, statsRequests must be non-empty or this throws. With getSummary, two
        /// extended parameters are added with Add, which throws ArgumentException if either key is
        /// already present. ReturnTotalHits is always turned off before the builder is prepared.
        /// </summary>
        public virtual Stream Export(string queryString, uint pageSize, ulong offset, ExportResultsInput expInput)
        {
            if (expInput.exportType == DM2ContentIndexingMsg.CVExportSearchType.EndUserExport)
            {
                if (statsRequests == null || statsRequests.Count == 0)
                {
                    throw new Exception("Stats request is missing in the input");
                }

                if (expInput.getSummary)
                {
                    logger.DebugLvl("SolrQueryLayer:Export", (uint)EvDebugLevel.Info, "Enabling Duplicate statistics for export handler");
                    ExtendedSearchParameters.Add(helpingExports.ToString(), new List<String>() { "False" });
                    ExtendedSearchParameters.Add(enableStats.ToString(), new List<string>() { Boolean.TrueString });
                }

                EnableStatExport = expInput.detailedStatisticsExport;
            }

            ReturnTotalHits = false;


            StreamBuilder strBuilder = PrepareStreamBuilder(queryString, 0, 0);
            Stream sr = SubmitStreamRequest(strBuilder);

            // A field list given by the caller wins; otherwise the builder chooses, and the flag
            // is true only for end-user exports without detailed statistics.
            expInput.fields = expInput.fields ?? strBuilder.GetFieldNamesToExport(expInput.exportType == DM2ContentIndexingMsg.CVExportSearchType.EndUserExport && !expInput.detailedStatisticsExport);
            SolrStreamExportHandler handler = new SolrStreamExportHandler(this, expInput);
            return handler.ProcessSolrStream(sr);
        }

        #region "Common methods"

        /// <summary>
        /// Tree node for a facet request: its name, its parameters, and nested sub-facets keyed by
        /// name.
        /// </summary>
        public class FacetReqResp
        {
            public string reqName;
            public Dictionary<string, object> facetParamContainer = new Dictionary<string, object>();
            public Dictionary<string, FacetReqResp> subFacetInfo = new Dictionary<string, FacetReqResp>();
        }


        #region JSONFacetParser

        /// <summary>
        /// Value equality on name and selected. The hash XORs the same two fields, so equal items
        /// hash alike.
        /// </summary>
        private class StringParameterComparer : IEqualityComparer<StringParameter>
        {
            public bool Equals(StringParameter x, StringParameter y)
            {
                return x.name == y.name && x.selected == y.selected;
            }

            public int GetHashCode(StringParameter obj)
            {
                return obj.name.GetHashCode() ^ obj.selected.GetHashCode();
            }
        }

        /// <summary>
        /// Dates match when the start, end and selected flag are all equal.
        /// </summary>
        private class DateParameterComparer : IEqualityComparer<DateParameter>
        {
            public bool Equals(DateParameter x, DateParameter y)
            {
                return x.startUnixDate == y.startUnixDate && x.endUnixDate == y.endUnixDate && x.selected == y.selected;
            }

            public int GetHashCode(DateParameter obj)
            {
                return obj.startUnixDate.GetHashCode() ^ obj.endUnixDate.GetHashCode() ^ obj.selected.GetHashCode();
            }
        }

        /// <summary>
        /// Ranges match when the start, end and selected flag are all equal.
        /// </summary>
        private class RangeParameterComparer : IEqualityComparer<RangeParameter>
        {
            public bool Equals(RangeParameter x, RangeParameter y)
            {
                return x.start == y.start && x.end == y.end && x.selected == y.selected;
            }

            public int GetHashCode(RangeParameter obj)
            {
                return obj.start.GetHashCode() ^ obj.end.GetHashCode() ^ obj.selected.GetHashCode();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns false in this class; derived classes can override it for AD items, and likewise
        /// for the D365 and Teams hooks below.
        /// </summary>
        protected virtual bool PopulateADItems(XmlNode childNode, string propName, string propValue, DM2ContentIndexingMsg.GResultItem resultItem)
        {
            return false;
        }

        protected virtual bool PopulateD365Items(XmlNode childNode, string propName, string propValue, DM2ContentIndexingMsg.GResultItem resultItem)
        {
            return false;
        }

        protected virtual bool PopulateTeamsItems(XmlNode childNode, string propName, string propValue, DM2ContentIndexingMsg.GResultItem resultItem)
        {
            return false;
        }
    }
}
