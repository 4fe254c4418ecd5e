/*
 * Turns one Solr XML response into typed results: spellcheck collations, field statistics, JSON
 * facet trees, grouped documents and classic facet counts. The query-builder constructor runs
 * ProcessSearchResult once. It first reads the request parameters echoed in the responseHeader
 * (hl, group, group.field, stats.field, stats.fl, f.<field>.stats.query) and then parses each
 * response section that is present. Stats parsing creates one DM2SolrStatistics per returned stats
 * field. Each of those builds DM2FacetStats for stats facets and DM2QueryStats for stats queries
 * that were requested for that field. JSON facets are parsed into a tree of JSONFacetResponseField
 * by ParseJSONFacet, ParseSubBuckets and ParseBuckets, which call one another recursively, and
 * sections absent from the response leave their properties empty or null.
 */
using org.apache.solr.SolrSharp.Results;
using org.apache.solr.SolrSharp.Configuration;
using System;
using System.Xml;
using System.Collections.Generic;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin.SolrResults
{
    /// <summary>
    /// Summary description for SearchResults.
    /// </summary>
    public class DM2SolrSearchResults : SearchResults<XmlNode>
    {
        /// <summary>
        /// Created only when the stats_fields node has at least one child; otherwise it stays null,
        /// and SolrStatsResults returns that null.
        /// </summary>
        protected List<DM2SolrStatistics> _statsresults;
        /// <summary>
        /// Null unless the request echoed a stats.fl parameter.
        /// </summary>
        protected List<string> _statsResultFields;
        /// <summary>
        /// Starts empty and is never reassigned, so SolrFacetResults is never null;
        /// InitFacetResults appends to it.
        /// </summary>
        private List<DM2SolrFacetResults> _facetresults = new List<DM2SolrFacetResults>();
        /// <summary>
        /// Holds collation strings only; stays empty when the query is reported as correctly
        /// spelled or no collation exists.
        /// </summary>
        private List<string> solrSpellcheckResults = new List<string>();
        /// <summary>
        /// Both flags stay false unless the echoed parameter text equals "true", ignoring case.
        /// </summary>
        private bool _groupingEnabled;
        private bool _highlightingEnabled;
        private string _groupingField;
        /// <summary>
        /// Each entry is the doc list of one group; null until InitGroupedResults finds matching
        /// group results.
        /// </summary>
        private List<XmlNodeList> _groupedRecords;
        /// <summary>
        /// These four paths are relative to the node passed to InitFacetResults, not to the
        /// response root.
        /// </summary>
        private static readonly string XPATH_FACETRESULTS_FIELDS = "lst[@name='facet_fields']";
        private static readonly string XPATH_FACETRESULTS_QUERIES = "lst[@name='facet_queries']";
        private static readonly string XPATH_FACETRESULTS_DATES = "lst[@name='facet_dates']";
        private static readonly string XPATH_FACETRESULTS_RANGES = "lst[@name='facet_ranges']";
        /// <summary>
        /// Used as an attribute key in Attributes[...], not as an XPath, to read each child
        /// element's name.
        /// </summary>
        private static readonly string XPATH_FACETRESULTS_FIELD_NAME = "name";

        /// <summary>
        /// GetXmlNodes returns every matching collation element, so several suggestions can be
        /// collected from one response.
        /// </summary>
        private static readonly string XPATH_SPELLCHECKING_COLLATION = "response/lst[@name='spellcheck']/lst[@name='suggestions']/str[@name='collation']";

        /// <summary>
        /// Text of this node decides whether collations are collected at all; see the check in
        /// ProcessSearchResult.
        /// </summary>
        private static readonly string XPATH_SPELLCHECKING_RESULT = "response/lst[@name='spellcheck']/lst[@name='suggestions']/bool[@name='correctlySpelled']";

        private static readonly string XPATH_STATRESULTS_FIELDS = "response/lst[@name='stats']/lst[@name='stats_fields']";

        /// <summary>
        /// JSON Facet API output appears in the XML response as a lst named "facets";
        /// ParseJSONFacet walks it.
        /// </summary>
        private static readonly string XPATH_JSONSTATRESULTS_FIELDS = "response/lst[@name='facets']";

        private static readonly string XPATH_GROUPED_RESULTS = "response/grouped";
        /// <summary>
        /// These paths read echoed request parameters, so the flags reflect what the request asked
        /// for, not what the response sections contain.
        /// </summary>
        private static readonly string XPATH_GROUP_ENABLED = "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='group']";
        private static readonly string XPATH_HIGHLIGHTING_ENABLED = "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='hl']";
        private static readonly string XPATH_GROUP_FIELD = "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='group.field']";

        /// <summary>
        /// Runs no parsing: lists stay empty and the stats, grouping and JSON facet results stay
        /// null.
        /// </summary>
        public DM2SolrSearchResults() : base()
        {

        }

        /// <summary>
        /// ProcessSearchResult reads _xmlresults, so it must run after the base constructor has
        /// finished, which is why it sits in the body.
        /// </summary>
        public DM2SolrSearchResults(DM2SolrQueryBuilder queryBuilder) : base(queryBuilder)
        {
            ProcessSearchResult();
        }

        /// <summary>
        /// Reads each section on its own: a missing section only leaves its fields at their
        /// defaults and does not stop the others. Grouping and highlighting flags come first, then
        /// spellcheck, stats, JSON facets and grouped records.
        /// </summary>
        private void ProcessSearchResult()
        {

            System.Xml.XmlNodeList sp_collation = SolrSearcher.GetXmlNodes(_xmlresults, XPATH_SPELLCHECKING_COLLATION);
            System.Xml.XmlNode sp_result = SolrSearcher.GetXmlNode(this._xmlresults, XPATH_SPELLCHECKING_RESULT);
            System.Xml.XmlNode stats_fields = SolrSearcher.GetXmlNode(this._xmlresults, XPATH_STATRESULTS_FIELDS);
            XmlNode stats_json_fields = SolrSearcher.GetXmlNode(this._xmlresults, XPATH_JSONSTATRESULTS_FIELDS);
            System.Xml.XmlNode incoming = null;

            if ((incoming = SolrSearcher.GetXmlNode(_xmlresults, XPATH_HIGHLIGHTING_ENABLED)) != null)
            {
                // true.ToString() is "True" and the compare ignores case, so "true", "True" and
                // "TRUE" all set the flag; any other text, such as "on", leaves it false.
                if (string.Compare(true.ToString(), incoming.InnerText, true) == 0)
                {
                    _highlightingEnabled = true;
                }
            }

            if ((incoming = SolrSearcher.GetXmlNode(_xmlresults, XPATH_GROUP_ENABLED)) != null)
            {
                if (string.Compare(true.ToString(), incoming.InnerText, true) == 0)
                {
                    _groupingEnabled = true;
                    // group.field is read only after group=true is confirmed, so GroupingField
                    // stays null when grouping is off even if group.field was sent.
                    if ((incoming = SolrSearcher.GetXmlNode(_xmlresults, XPATH_GROUP_FIELD)) != null)
                    {
                        _groupingField = incoming.InnerText;

                        var xnResult = SolrSearcher.GetXmlNode(_xmlresults, XPATH_GROUPED_RESULTS);

                    }
                }
            }


            // Example: correctlySpelled "false" with two collations adds both; "true" or "TRUE"
            // adds nothing. If correctlySpelled is absent, collations are ignored too.
            if (sp_result != null && string.Compare(sp_result.InnerText, "true", true) != 0 && sp_collation != null)
            {
                this.InitSpellcheckResults(sp_collation);
            }

            // Stats are parsed only when stats_fields has children, so an empty stats section
            // leaves SolrStatsResults null rather than an empty list.
            if (stats_fields != null && stats_fields.ChildNodes != null && stats_fields.ChildNodes.Count > 0)
            {
                _statsresults = new List<DM2SolrStatistics>();
                // The requested field names must be read first because GetStatsQueries builds its
                // parameter names from them.
                List<string> fields = GetStatsFields();
                _statsResultFields = GetStatsResultFields();
                // Keys come from the stats.field request parameters. InitStatResults indexes this
                // dictionary by the field name found in the response. A returned stats field that is
                // not among the requested ones gets an empty query list.
                Dictionary<string, List<string>> statsQueries = GetStatsQueries(fields);
                this.InitStatResults(stats_fields, statsQueries);
            }

            if (stats_json_fields != null && stats_json_fields.ChildNodes != null && stats_json_fields.ChildNodes.Count > 0)
            {
                // When the facets node is missing or empty, JSONFacetResult stays null.
                InitJSONFacetResults(stats_json_fields);
            }

            // Runs whether or not group=true was seen; it checks the grouped section itself and
            // may overwrite the total and start values and add to the row count.
            InitGroupedResults();
        }

        /// <summary>
        /// The root facets node is parsed with an empty name; the root's Name is filled only if the
        /// node has a child named "val".
        /// </summary>
        void InitJSONFacetResults(System.Xml.XmlNode xnJSONStatResult)
        {
            JSONFacetResult = ParseJSONFacet(xnJSONStatResult, string.Empty);
        }

        /// <summary>
        /// One pass over the named children of facetNode. The exact names val, count, sum, avg and
        /// max fill scalars. Names starting with "subFacet" go to ParseSubBuckets, and names
        /// starting with "Facet" are handled inline by the same three-way rule. Any other name is
        /// ignored at this level. Recursion ends when a node has no Facet or subFacet children.
        /// </summary>
        static JSONFacetResponseField ParseJSONFacet(System.Xml.XmlNode facetNode, string facetName)
        {
            XmlNodeList childNodes = facetNode.ChildNodes;
            int count = 0;
            double sum = 0;
            double avg = 0;
            double max = 0;
            int numBuckets = 0;
            string val = string.Empty;
            Dictionary<string, List<JSONFacetResponseField>> subFacets = new Dictionary<string, List<JSONFacetResponseField>>();
            // Children without a name attribute, such as text or whitespace nodes whose Attributes
            // is null, are skipped.
            foreach (XmlNode childNode in childNodes)
            {
                if (childNode.Attributes != null && childNode.Attributes["name"] != null)
                {
                    switch (childNode.Attributes["name"].Value)
                    {
                        case "val":
                            val = childNode.InnerText;
                            break;
                        case "count":
                            // TryParse sets its out value to 0 on failure, so "1.5" or a count
                            // beyond int range becomes 0; the same holds for the double fields.
                            int.TryParse(childNode.InnerText, out count);
                            break;
                        case "sum":
                            double.TryParse(childNode.InnerText, out sum);
                            break;
                        case "avg":
                            double.TryParse(childNode.InnerText, out avg);
                            break;
                        case "max":
                            double.TryParse(childNode.InnerText, out max);
                            break;
                        default:
                            // StartsWith is case-sensitive here, so "subfacet_x" or "facet_x" fall
                            // through and are ignored.
                            if (childNode.Attributes["name"].Value.StartsWith("subFacet"))
                            {
                                ParseSubBuckets(childNode, subFacets);
                            }
                            else
                            {
                                if (childNode.Attributes["name"].Value.StartsWith("Facet"))
                                {
                                    // If two children share a name, the existing list is reused,
                                    // so their entries accumulate instead of replacing each other.
                                    subFacets[childNode.Attributes["name"].Value] = subFacets.ContainsKey(childNode.Attributes["name"].Value) ? subFacets[childNode.Attributes["name"].Value] : new List<JSONFacetResponseField>();
                                    // Three cases: a buckets array gives one entry per bucket;
                                    // otherwise a filterAllBuckets child gives one entry;
                                    // otherwise the node itself is parsed as one nested facet,
                                    // such as a stats-only facet holding count and sum.
                                    XmlNodeList bucketLst = childNode.SelectNodes("arr[@name='buckets']/lst");
                                    if (bucketLst != null && bucketLst.Count > 0)
                                    {
                                        subFacets[childNode.Attributes["name"].Value].AddRange(ParseBuckets(bucketLst, childNode.Attributes["name"].Value));
                                    }
                                    else
                                    {
                                        XmlNode bucketReversalNode = childNode.SelectSingleNode("lst[@name='filterAllBuckets']");
                                        if (bucketReversalNode != null)
                                        {
                                            JSONFacetResponseField bucketReversalCount = ParseJSONFacet(bucketReversalNode, string.Empty);
                                            subFacets[childNode.Attributes["name"].Value].Add(bucketReversalCount);
                                        }
                                        else
                                        {
                                            JSONFacetResponseField subBucket = ParseJSONFacet(childNode, string.Empty);
                                            if (subBucket != null)
                                            {
                                                subFacets[childNode.Attributes["name"].Value].Add(subBucket);
                                            }
                                        }
                                    }

                                    // numBuckets may be serialized as int or long, and they are
                                    // tried in that order. The value goes into this node's
                                    // NumBuckets, so with several Facet children the last one that
                                    // has numBuckets wins; a value that does not fit int becomes
                                    // 0.
                                    var numBucketsValStr = childNode.SelectSingleNode("int[@name='numBuckets']") ?? childNode.SelectSingleNode("long[@name='numBuckets']");
                                    if (numBucketsValStr != null)
                                    {
                                        int.TryParse(numBucketsValStr.InnerText, out numBuckets);
                                    }
                                }
                            }
                            break;
                    }

                }

            }
            // Facets is always a dictionary, possibly empty; ResponseFields is not set here and
            // keeps its empty default.
            JSONFacetResponseField jsonResults = new JSONFacetResponseField() { Name = val, Average = avg, Count = count, Sum = sum, Max = max, NumBuckets = numBuckets, Facets = subFacets };
            return jsonResults;
        }

        /// <summary>
        /// Applies the same three-way rule as the "Facet" branch of ParseJSONFacet and writes into
        /// the caller's dictionary under this node's name, appending when the name already exists.
        /// </summary>
        static void ParseSubBuckets(XmlNode childNode, Dictionary<string, List<JSONFacetResponseField>> subFacets)
        {
            subFacets[childNode.Attributes["name"].Value] = subFacets.ContainsKey(childNode.Attributes["name"].Value) ? subFacets[childNode.Attributes["name"].Value] : new List<JSONFacetResponseField>();
            XmlNodeList bucketLst = childNode.SelectNodes("arr[@name='buckets']/lst");
            if (bucketLst != null && bucketLst.Count > 0)
            {
                subFacets[childNode.Attributes["name"].Value].AddRange(ParseBuckets(bucketLst, childNode.Attributes["name"].Value));
            }
            else
            {
                XmlNode bucketReversalNode = childNode.SelectSingleNode("lst[@name='filterAllBuckets']");
                if (bucketReversalNode != null)
                {
                    JSONFacetResponseField bucketReversalCount = ParseJSONFacet(bucketReversalNode, string.Empty);
                    subFacets[childNode.Attributes["name"].Value].Add(bucketReversalCount);
                }
                else
                {
                    JSONFacetResponseField subBucket = ParseJSONFacet(childNode, string.Empty);
                    if (subBucket != null)
                    {
                        subFacets[childNode.Attributes["name"].Value].Add(subBucket);
                    }
                }
            }

            var numBucketsValStr = childNode.SelectSingleNode("int[@name='numBuckets']") ?? childNode.SelectSingleNode("long[@name='numBuckets']");
            if (numBucketsValStr != null)
            {
                int numBuckets;
                int.TryParse(numBucketsValStr.InnerText, out numBuckets);
            }
        }

        /// <summary>
        /// Returns one entry per bucket lst that has children, or an empty list for null or empty
        /// input. Inside a bucket, subFacet children go into that bucket's Facets. Other children
        /// that hold their own buckets are parsed recursively, but only the first nested bucket's
        /// val is kept in ResponseFields.
        /// </summary>
        static List<JSONFacetResponseField> ParseBuckets(XmlNodeList nodeList, string facetName)
        {
            //bucket would look like 
            //<arr name="color_facet_s">
            //      < lst >
            //          < str name="val">blue</str>
            //          <long name="count">27886</long>
            //          <long name="max_price_d">25.45</long>
            //          <str name="color_facet_s">red</str>      
            //        </lst>
            //     <lst>
            //          <str name="val">white</str>
            //          <long name="count">33076</long>
            //          <long name="max_price_d">65.45</long>
            //          <str name="color_facet_s">red</str>      
            //        </lst>
            //  </arr>


            int count = 0;
            double sum = 0;
            double avg = 0;
            double max = 0;
            List<JSONFacetResponseField> bucketCounts = new List<JSONFacetResponseField>();
            if (nodeList != null && nodeList.Count > 0)
            {
                foreach (XmlNode node in nodeList)
                {
                    // A bucket with no children produces no entry, so the result can be shorter
                    // than nodeList.
                    if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                    {
                        Dictionary<string, List<JSONFacetResponseField>> subFacets = new Dictionary<string, List<JSONFacetResponseField>>();

                        string val = string.Empty;
                        // Stays null unless some nested facet in this bucket has buckets, so
                        // ResponseFields on bucket entries must be null-checked, unlike on the
                        // root.
                        Dictionary<string, string> subResponseFields = null;
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Attributes != null && childNode.Attributes["name"] != null)
                            {
                                string attributeValue = childNode.Attributes["name"].Value;
                                switch (attributeValue)
                                {
                                    case "val":
                                        val = childNode.InnerText;
                                        break;
                                    case "count":
                                        int.TryParse(childNode.InnerText, out count);
                                        break;
                                    case "sum":
                                        double.TryParse(childNode.InnerText, out sum);
                                        break;
                                    case "avg":
                                         double.TryParse(childNode.InnerText, out avg);
                                        break;
                                    case "max":
                                        double.TryParse(childNode.InnerText, out max);
                                        break;
                                    default:
                                        if (childNode.Attributes["name"].Value.StartsWith("subFacet"))
                                        {
                                            ParseSubBuckets(childNode, subFacets);
                                        }
                                        else
                                        { 
                                            // Example: a child lst named "color_facet_s" whose
                                            // buckets hold val "red" then "blue" gives
                                            // ResponseFields["color_facet_s"] = "red". A plain str
                                            // child like the one in the sample above has no
                                            // buckets array and adds nothing.
                                            XmlNodeList childArrNodes = childNode.SelectNodes("arr[@name='buckets']/lst");
                                            if (childArrNodes != null && childArrNodes.Count > 0)
                                            {
                                                List<JSONFacetResponseField> childBuckets = ParseBuckets(childArrNodes, childNode.Attributes["name"].Value);
                                                if (childBuckets != null && childBuckets.Count > 0)
                                                {
                                                    if (subResponseFields == null)
                                                    {
                                                        subResponseFields = new Dictionary<string, string>();
                                                    }
                                                    subResponseFields[childNode.Attributes["name"].Value] = childBuckets[0].Name;
                                                }
                                            }                                           
                                        }
                                        break;
                                }
                            } 
                        }
                        //so really every bucket then might have subFacets and ResponseFields
                        bucketCounts.Add(new JSONFacetResponseField() { Name = val, Count = count, Sum = sum, Average = avg, Max = max, ResponseFields = subResponseFields, Facets = subFacets });
                    }
                }
            }
            return bucketCounts;
        }

        /// <summary>
        /// Empty collation strings are dropped; duplicates are kept in response order.
        /// </summary>
        private void InitSpellcheckResults(XmlNodeList spellcheckNodes)
        {
            foreach (XmlNode node in spellcheckNodes)
            {
                string suggestion = node.InnerText;
                if (!string.IsNullOrEmpty(suggestion))
                {
                    solrSpellcheckResults.Add(suggestion);
                }
            }
        }

        /// <summary>
        /// Adds one DM2SolrStatistics per named child of stats_fields that has children. Example:
        /// with stats.field=price and f.price.stats.query=inStock:true, the "price" child is built
        /// with the query list ["inStock:true"].
        /// </summary>
        private void InitStatResults(XmlNode statsField, Dictionary<string, List<string>> statsQueries)
        {
            string stat_name = string.Empty;
            //now process the field results.
            if (statsField.ChildNodes != null && statsField.ChildNodes.Count > 0)
            {
                foreach (XmlNode xn_child in statsField.ChildNodes)
                {
                    // The field name comes from the response's name attribute, which is also the
                    // key used to look up the requested queries.
                    stat_name = xn_child.Attributes[XPATH_FACETRESULTS_FIELD_NAME].Value;
                    if (xn_child.ChildNodes != null && xn_child.ChildNodes.Count > 0)
                    {
                        // A stats field that was not in the request's stats.field parameters
                        // gets an empty query list.
                        _statsresults.Add(new DM2SolrStatistics(stat_name, xn_child, statsQueries.ContainsKey(stat_name) ? statsQueries[stat_name] : new List<string>()));
                    }
                }

            }
        }

        /// <summary>
        /// Solr echoes a single-valued parameter as str and a repeated one as arr; str is checked
        /// first. With no stats.field echoed, the list is empty, so statsQueries is empty and every
        /// stats field gets an empty query list.
        /// </summary>
        private List<string> GetStatsFields()
        {
            System.Xml.XmlNode fieldNode;
            List<string> statFields = new List<string>();
            if ((fieldNode = SolrSearcher.GetXmlNode(_xmlresults,
                   "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='stats.field']")) != null)
            {
                statFields.Add(fieldNode.InnerText);
            }
            else if ((fieldNode = SolrSearcher.GetXmlNode(_xmlresults,
                   "response/lst[@name='responseHeader']/lst[@name='params']/arr[@name='stats.field']")) != null)
            {
                foreach (XmlNode node in fieldNode.ChildNodes)
                {
                    statFields.Add(node.InnerText);
                }
            }

            return statFields;
        }

        /// <summary>
        /// Example: "min,max,,mean" gives [min, max, mean]; entries are not trimmed, so "min, max"
        /// yields " max".
        /// </summary>
        private List<string> GetStatsResultFields()
        {
            System.Xml.XmlNode fieldNode;
            List<string> statFields = null;
            if ((fieldNode = SolrSearcher.GetXmlNode(_xmlresults, "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='stats.fl']")) != null)
            {
                statFields = new List<string>();
                statFields.AddRange(fieldNode.InnerText.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
            }

            return statFields;
        }

        /// <summary>
        /// Example: field "price" looks up the parameter "f.price.stats.query", as str for one
        /// value or arr for several. Every field gets an entry, even with no queries. A field
        /// listed twice in stats.field makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, List<string>> GetStatsQueries(List<string> statsFields)
        {
            System.Xml.XmlNode fieldNode;
            Dictionary<string, List<string>> statsQueries = new Dictionary<string, List<string>>();
            //should have stat field then stat queries han lets handle
            foreach (string statsField in statsFields)
            {
                string queryName = string.Format("f.{0}.stats.query", statsField);
                List<string> queries = new List<string>();
                if ((fieldNode = SolrSearcher.GetXmlNode(_xmlresults,
                       string.Format("response/lst[@name='responseHeader']/lst[@name='params']/str[@name='{0}']", queryName))) != null)
                {
                    queries.Add(fieldNode.InnerText);
                }
                else if ((fieldNode = SolrSearcher.GetXmlNode(_xmlresults,
                       string.Format("response/lst[@name='responseHeader']/lst[@name='params']/arr[@name='{0}']", queryName))) != null)
                {
                    foreach (XmlNode node in fieldNode.ChildNodes)
                    {
                        queries.Add(node.InnerText);
                    }
                }

                statsQueries.Add(statsField, queries);
            }

            return statsQueries;
        }

        /// <summary>
        /// Records are kept as the raw XmlNode, with no mapping to another type.
        /// </summary>
        protected override XmlNode InitSearchRecord(XmlNode xn)
        {
            return xn;
        }

        /// <summary>
        /// Each call appends to _facetresults without clearing it.
        /// </summary>
        public override void InitFacetResults(System.Xml.XmlNode xn)
        {
            XmlNode xnResult = xn;
            System.Xml.XmlNode facetResultNode_fields = xnResult.SelectSingleNode(DM2SolrSearchResults.XPATH_FACETRESULTS_FIELDS);
            System.Xml.XmlNode facetResultNode_dates = xnResult.SelectSingleNode(DM2SolrSearchResults.XPATH_FACETRESULTS_DATES);
            System.Xml.XmlNode facetResultNode_ranges = xnResult.SelectSingleNode(DM2SolrSearchResults.XPATH_FACETRESULTS_RANGES);
            System.Xml.XmlNode facetResultNode_queries = xnResult.SelectSingleNode(DM2SolrSearchResults.XPATH_FACETRESULTS_QUERIES);

            // Sections without children are skipped. The order fields, dates, ranges, queries
            // fixes the order of entries in SolrFacetResults.
            if (facetResultNode_fields != null && facetResultNode_fields.HasChildNodes)
            {
                _facetresults.AddRange(CreateFacetList(facetResultNode_fields, DM2SolrFacetType.TEXT));
            }
            if (facetResultNode_dates != null && facetResultNode_dates.HasChildNodes)
            {
                _facetresults.AddRange(CreateFacetList(facetResultNode_dates, DM2SolrFacetType.DATE));
            }
            if (facetResultNode_ranges != null && facetResultNode_ranges.HasChildNodes)
            {
                _facetresults.AddRange(CreateFacetList(facetResultNode_ranges, DM2SolrFacetType.RANGE));
            }
            if (facetResultNode_queries != null && facetResultNode_queries.HasChildNodes)
            {
                _facetresults.AddRange(CreateFacetList(facetResultNode_queries, DM2SolrFacetType.QUERY));
            }
        }

        /// <summary>
        /// Reads the grouped section only when the request echoed a non-empty group.field. It
        /// replaces the result total with the group count, sets the start offset and adds each
        /// group's numFound to the row count.
        /// </summary>
        private void InitGroupedResults()
        {
            System.Xml.XmlNode start = SolrSearcher.GetXmlNode(this._xmlresults,
               "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='start']");
            System.Xml.XmlNode groupField = SolrSearcher.GetXmlNode(this._xmlresults,
               "response/lst[@name='responseHeader']/lst[@name='params']/str[@name='group.field']");

            System.Xml.XmlNode rootGroupedNode = SolrSearcher.GetXmlNode(this._xmlresults,
              "response/lst[@name='grouped']");

            // Grouped output is read only when the request echoed a non-empty group.field.
            if (rootGroupedNode != null && rootGroupedNode.ChildNodes != null &&
                rootGroupedNode.ChildNodes.Count > 0 && groupField != null && !string.IsNullOrEmpty(groupField.InnerText))
            {
                //first level is the group name.
                string groupOn = groupField.InnerText;
                // The grouped section is keyed by field name; for example, group.field=brand
                // selects lst[@name='brand'].
                string groupNode = string.Format("lst[@name='{0}']", groupOn);
                XmlNode docNode = SolrSearcher.GetXmlNode(rootGroupedNode, groupNode);

                if (docNode != null && docNode.ChildNodes != null && docNode.ChildNodes.Count > 0)
                {
                    // processing start indicators
                    System.Xml.XmlNode startField = SolrSearcher.GetXmlNode(docNode,
                       string.Format("int[@name='ngroups']", groupOn));

                    if (startField != null && !string.IsNullOrEmpty(startField.InnerText))
                    {
                        // ngroups replaces the total, so the total then counts groups, not
                        // documents; non-numeric text sets it to 0 through TryParse.
                        long.TryParse(startField.InnerText, out this._totalresults);
                    }

                    if (start != null && !string.IsNullOrEmpty(start.InnerText))
                    {
                        // Only the echoed start is used; non-numeric text sets the offset to 0.
                        int.TryParse(start.InnerText, out this._startat);
                    }

                    //processing the matching records.
                    XmlNodeList matchingRecords = SolrSearcher.GetXmlNodes(docNode,
                      string.Format("arr[@name='groups']/lst/result", groupOn));
                    
                    if (matchingRecords != null && matchingRecords.Count >0)
                    {
                        string numFound = string.Empty;
                        _groupedRecords = new List<XmlNodeList>();
                        foreach (XmlNode node in matchingRecords)
                        {
                            if (node != null)
                            {
                                // _rows is incremented, not assigned: groups with numFound 3 and 5
                                // add 8 to whatever _rows already held. int.Parse throws
                                // FormatException on non-numeric numFound, unlike the TryParse
                                // calls above.
                                if (!string.IsNullOrEmpty(numFound = node.Attributes["numFound"].Value))
                                {
                                    this._rows += int.Parse(numFound);
                                }
                                XmlNodeList docList = SolrSearcher.GetXmlNodes(node, "doc");

                                // Groups whose result holds no doc elements are not added, so
                                // GroupedRecords can hold fewer lists than there are groups.
                                if (docList != null && docList.Count > 0)
                                {
                                    _groupedRecords.Add(docList);
                                }
                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each named child that has children becomes one DM2SolrFacetResults tagged with
        /// facetType; children without content are skipped.
        /// </summary>
        private List<DM2SolrFacetResults> CreateFacetList(XmlNode facetFields, DM2SolrFacetType facetType)
        {
            List<DM2SolrFacetResults> results = new List<DM2SolrFacetResults>();
            if (facetFields.ChildNodes != null && facetFields.ChildNodes.Count > 0)
            {
                string facet_name;
                foreach (System.Xml.XmlNode node in facetFields.ChildNodes)
                {
                    facet_name = node.Attributes[DM2SolrSearchResults.XPATH_FACETRESULTS_FIELD_NAME].Value;
                    if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                    {
                        results.Add(new DM2SolrFacetResults(facet_name, facetType, node));
                    }
                }
            }
            return results;
        }

        public List<DM2SolrFacetResults> SolrFacetResults
        {
            get
            {
                return _facetresults;
            }
        }

        public List<string> SolrSpellcheckResults
        {
            get
            {
                return solrSpellcheckResults;
            }
        }

        /// <summary>
        /// Null when the response had no stats_fields children.
        /// </summary>
        public List<DM2SolrStatistics> SolrStatsResults
        {
            get
            {
                return this._statsresults;
            }
        }

        /// <summary>
        /// Null unless stats.fl was echoed.
        /// </summary>
        public List<string> SolrStatsResultFields
        {
            get
            {
                return this._statsResultFields;
            }
        }

        public bool IsGroupingEnabled
        {
            get
            {
                return this._groupingEnabled;
            }
        }

        /// <summary>
        /// Reflects the echoed hl parameter only.
        /// </summary>
        public bool IsHighlightingEnabled
        {
            get
            {
                return this._highlightingEnabled;
            }
        }

        /// <summary>
        /// Null unless group=true and group.field were both echoed.
        /// </summary>
        public string GroupingField
        {
            get
            {
                return this._groupingField;
            }
        }

        /// <summary>
        /// Null unless matching group results were found; it can be an empty list when none of them
        /// held docs.
        /// </summary>
        public List<XmlNodeList> GroupedRecords
        {
            get
            {
                return this._groupedRecords;
            }
        }
        /// <summary>
        /// Null unless the facets section had children; only InitJSONFacetResults assigns it.
        /// </summary>
        public JSONFacetResponseField JSONFacetResult { get; private set; }

     
    }

    /// <summary>
    /// One node of the JSON facet tree, either the root or a bucket. Facets maps a facet name to
    /// its entries, and ResponseFields maps a nested facet name to its first bucket value.
    /// </summary>
    public class JSONFacetResponseField
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public double Sum { get; set; }
        public double Average { get; set; }
        public double Max { get; set; }
        /// <summary>
        /// Set only on nodes built by ParseJSONFacet; bucket entries from ParseBuckets keep 0.
        /// </summary>
        public int NumBuckets { get; set; }
        public Dictionary<string, List<JSONFacetResponseField>> Facets { get; set; }

        /// <summary>
        /// Bucket entries from ParseBuckets replace this with their own value, which may be null;
        /// nodes from ParseJSONFacet keep the empty dictionary.
        /// </summary>
        public Dictionary<string, string> ResponseFields = new Dictionary<string, string>();
    }

    /// <summary>
    /// Summary description for DM2SolrStatistics.
    /// </summary>
    public class DM2SolrStatistics
    {
        protected string fieldName;
        protected List<DM2FacetStats> facetStats = new List<DM2FacetStats>();
        /// <summary>
        /// Statistic keys missing from the response keep whatever defaults DM2Statistics starts
        /// with.
        /// </summary>
        protected DM2Statistics statistics = new DM2Statistics();
        private const string STATS_QUERIES = "stats_queries";
        /// <summary>
        /// Text equal to this, compared case-sensitively, parses as 0; "nan" does not match and
        /// goes through normal parsing.
        /// </summary>
        private const string NaN = "NaN";
        private List<DM2QueryStats> queryStats = new List<DM2QueryStats>();
        private static readonly string XPATH_STATS_FACETS = "lst[@name='facets']";

        /// <summary>
        /// DM2SolrStatistics constructor
        /// </summary>
        /// <param name="fieldName"></param>
        protected DM2SolrStatistics(string fieldName)
        {
            this.fieldName = fieldName;
        }

        /// <summary>
        /// Example: null, "" or "NaN" give 0; "12.0" gives 12; "1.5E3" gives 1500. A leading sign
        /// is not allowed, so "-3" fails the en-US parse. "12.5" has a nonzero fraction and throws
        /// OverflowException. Both then go to the fallback.
        /// </summary>
        public static long longParseIgnoreNaN(String value)
        {
            long result = 0;
            try
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(NaN, value) != 0)
                {
                    result = long.Parse(value, System.Globalization.NumberStyles.AllowDecimalPoint |
                                               System.Globalization.NumberStyles.AllowExponent,
                                   new System.Globalization.CultureInfo("en-US", false));
                                   
                }
            }
            catch (Exception)
            {

                // Retries with the current culture, for example for a comma decimal separator. If
                // that also fails, the failure is logged and "throw;" rethrows the original en-US
                // exception with its stack.
                if (!long.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint |
                                          System.Globalization.NumberStyles.AllowExponent,
                              System.Globalization.CultureInfo.CurrentCulture, out result))
                {
                    DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("DM2SolrStatistics:longParseIgnoreNaN", 1,
                            "Exception in parsing long [" + value +
                             "]");

                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Same rules as longParseIgnoreNaN. For example, "NaN" or "" give 0.0 and "1.5E3" gives
        /// 1500. The current culture is tried as a fallback, for example for a comma decimal
        /// separator. Unlike longParseIgnoreNaN, a leading sign is allowed, so negative values parse.
        /// </summary>
        public static double doubleParseIgnoreNaN(String value)
        {
            double result = 0.0;
            try
            {
                if (!string.IsNullOrEmpty(value) && string.Compare(NaN, value) != 0)
                {
                    result = double.Parse(value, System.Globalization.NumberStyles.AllowDecimalPoint |
                                                 System.Globalization.NumberStyles.AllowLeadingSign |
                                                 System.Globalization.NumberStyles.AllowExponent,
                                     new System.Globalization.CultureInfo("en-US", false));
                }
            }
            catch (Exception)
            {
                if (!double.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint |
                                            System.Globalization.NumberStyles.AllowLeadingSign |
                                            System.Globalization.NumberStyles.AllowExponent,
                                 System.Globalization.CultureInfo.CurrentCulture, out result))
                {
                    DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("DM2SolrStatistics:doubleParseIgnoreNan", 1,
                            "Exception in parsing double [" + value +
                            "]");

                    // Rethrows the first exception from the en-US parse, not one from the
                    // fallback.
                    throw;
                }
            }
            return result;
        }



        /// <summary>
        /// DM2SolrStatistics constructor
        /// </summary>
        /// <param name="xn_statsField"></param>
        public DM2SolrStatistics(string fieldName, XmlNode xn_statsField, List<string> statsQueries)
        {
            string tmpval = string.Empty;
            // The stored name comes from the node's name attribute.
            this.fieldName = xn_statsField.Attributes[ "name"].Value;
            foreach (XmlNode xn_child in xn_statsField.ChildNodes)
            {
                String localName = "";
                localName = xn_child.Attributes["name"].Value;
                tmpval = xn_child.InnerText;
                switch (localName)
                {
                    case "min":
                        statistics.min = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "max":
                        statistics.max = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "sum":
                        statistics.sum = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "count":
                        // count, missing and duplicateCount use the long parser, so "12.0" gives
                        // 12 but "12.5" throws.
                        statistics.count = longParseIgnoreNaN(tmpval);
                    break;
                    case "missing":
                        statistics.missing = longParseIgnoreNaN(tmpval);
                        break;
                    case "sumOfSquares":
                        statistics.sumOfSquares = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "mean":
                        statistics.mean = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "stddev":
                        statistics.stdDev = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "duplicateSum":
                        statistics.duplicateSum = doubleParseIgnoreNaN(tmpval);
                        break;
                    case "duplicateCount":
                    statistics.duplicateCount = longParseIgnoreNaN(tmpval);
                        break;
                    default:
                        if (localName.Equals("facets", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Builds one DM2FacetStats per faceted field inside this stats field.
                            PopulateFacets(xn_child, ref facetStats);
                        }
                        else if (localName.Equals(STATS_QUERIES, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Only queries listed for this field in the request are kept; see
                            // PopulateStatsQueries.
                            PopulateStatsQueries(xn_child, statsQueries, ref queryStats);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Appends to the given list in place without clearing it; children without their own
        /// children are skipped.
        /// </summary>
        private void PopulateFacets(XmlNode xnFacets, ref List<DM2FacetStats> facetStats)
        {
            if (xnFacets != null && xnFacets.ChildNodes != null && xnFacets.ChildNodes.Count > 0)
            {
                string stat_facet_name = string.Empty;
                foreach(XmlNode child in xnFacets.ChildNodes)
                {
                    stat_facet_name = child.Attributes["name"].Value;
                    if(child.ChildNodes != null && child.ChildNodes.Count > 0)
                    {
                        facetStats.Add(new DM2FacetStats(stat_facet_name, child));
                    }
                }
            }
        }

        /// <summary>
        /// Enumerating the node visits its children. Example: with statsQueries ["inStock:true"], a
        /// child named "inStock:true" becomes a DM2QueryStats, and a child with any other name is
        /// dropped. The name match is exact and case-sensitive.
        /// </summary>
        private void PopulateStatsQueries(XmlNode xnStatsQueries, List<string> statsQueries, ref List<DM2QueryStats> queryStats)
        {
            if (xnStatsQueries != null && xnStatsQueries.ChildNodes != null && xnStatsQueries.ChildNodes.Count > 0)
            {
                foreach (XmlNode node in xnStatsQueries)
                {
                    string querykey = node.Attributes["name"].Value;
                    if (statsQueries.Contains(querykey))
                    {
                        DM2QueryStats querystat = new DM2QueryStats();
                        // The query's own facet list is filled in place and then assigned back, so
                        // FacetStats ends up as that same list.
                        List<DM2FacetStats> facetStats = querystat.FacetStats;
                        PopulateFacets(node.SelectSingleNode(XPATH_STATS_FACETS), ref facetStats);
                        querystat.Query = querykey;
                        // Built from all of the query node's children, including the facets child
                        // that was already handled above.
                        querystat.Statistics = new DM2Statistics(node.ChildNodes);
                        querystat.FacetStats = facetStats;
                        queryStats.Add(querystat);
                    }                  
                }
            }
        }

        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
        }

        public List<DM2QueryStats> QueryStats
        {
            get
            {
                return this.queryStats;
            }
        }

        public List<DM2FacetStats> FacetStats
        {
            get
            {
                return this.facetStats;
            }
            set
            {
                this.facetStats = value;
            }
        }

        public DM2Statistics Statistics
        {
            get
            {
                return this.statistics;
            }
            set
            {
                this.statistics = value;
            }
        }
    }

    /// <summary>
    /// Statistics and facet stats for one stats query of a field, filled by PopulateStatsQueries.
    /// </summary>
    public class DM2QueryStats
    {
        private DM2Statistics statistics = new DM2Statistics();
        private string statQuery;
        private List<DM2FacetStats> facetStats = new List<DM2FacetStats>();

        public DM2QueryStats()
        {

        }

        public List<DM2FacetStats> FacetStats
        {
            get
            {
                return facetStats;
            }
            set
            {
                facetStats = value;
            }
        }

        public DM2Statistics Statistics
        {
            get
            {
                return statistics;
            }
            set
            {
                statistics = value;
            }
        }

        public string Query
        {
            get
            {
                return statQuery;
            }
            set
            {
                statQuery = value;
            }
        }

    }

    /// <summary>
    /// Per-value statistics for one stats facet. Paging fields are read from reserved children, and
    /// every other named child becomes a facet value.
    /// </summary>
    public class DM2FacetStats
    {
        protected string facetName;
        protected long totalCount;
        protected long offset;
        protected long count;
        protected long minCount;
        protected DM2Statistics minCountStats;
        protected List<KeyValuePair<string, DM2Statistics>> facetResults = new List<KeyValuePair<string, DM2Statistics>>();

        protected DM2FacetStats(string facetName)
        {
            this.facetName = facetName;
        }

        public DM2FacetStats(string facetName, XmlNode facet)
        {
            this.facetName = facetName;

            // Names are matched ignoring case. Example: children totalCount=3, offset=0, limit=10,
            // then "red" and "blue" give TotalCount 3, Count 10 and FacetResults [red, blue] in
            // response order.
            foreach(XmlNode node in facet.ChildNodes)
            {
                // Children with an empty name are skipped.
                if(node.Attributes["name"] != null && !string.IsNullOrEmpty(node.Attributes["name"].Value))
                {
                    if(string.Equals(node.Attributes["name"].Value, "totalCount", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Uses default integer parsing, unlike longParseIgnoreNaN, so "NaN" or
                        // "3.0" throws FormatException.
                        this.totalCount = long.Parse(node.InnerText);
                    }
                    else if (string.Equals(node.Attributes["name"].Value, "offset", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.offset = long.Parse(node.InnerText);
                    }
                    else if (string.Equals(node.Attributes["name"].Value, "limit", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The limit child is stored as Count.
                        this.count = long.Parse(node.InnerText);
                    }
                    else if (string.Equals(node.Attributes["name"].Value, "minCount", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.minCount = long.Parse(node.InnerText);
                    }
                    else if (string.Equals(node.Attributes["name"].Value, "minCountStats", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Stays null unless a minCountStats child is present.
                        this.minCountStats = new DM2Statistics(node.ChildNodes);
                    }
                    else
                    {
                        facetResults.Add(new KeyValuePair<string, DM2Statistics>(node.Attributes["name"].Value, new DM2Statistics(node.ChildNodes)));
                    }
                }
                
            }
        }

        public string FacetName
        {
            get
            {
                return facetName;
            }
        }


        public long TotalCount
        {
            get
            {
                return this.totalCount;
            }
        }

        public long Offset
        {
            get
            {
                return this.offset;
            }
        }

        public long Count
        {
            get
            {
                return this.count;
            }
        }

        public long MinCount
        {
            get
            {
                return this.minCount;
            }
        }

        public DM2Statistics MinCountStats
        {
            get
            {
                return this.minCountStats;
            }
        }

        /// <summary>
        /// A list rather than a dictionary, so response order is kept and repeated names stay as
        /// separate pairs.
        /// </summary>
        public List<KeyValuePair<string, DM2Statistics>> FacetResults
        {
            get
            {
                return this.facetResults;
            }
            set
            {
                this.facetResults = value;
            }
        }

    }
}
