/*
 * Turns facet settings into the query-string fragment Solr expects for faceting. UrlParameters
 * clears the shared _facetparams map, fills it through AddToFacetParam with a list of values per
 * parameter key, then joins every key=value pair with '&', URL-encoding each value.
 * UrlParamaterKey prefixes per-field options with f.<Field>. whenever a Field is set. Subclasses
 * reuse _facetparams and AddToFacetParam for their own parameters and join their fragment in front
 * of this one. Which branch runs depends on _emptyFacet, fixed by the constructor: an empty facet
 * with no field emits just facet=true, a non-empty one emits facet.field and its options.
 */
using System;
using System.Collections.Generic;
using System.Web;
using org.apache.solr.SolrSharp.Query;

namespace SolrIRPlugin.SolrQuery
{
    /*
    /select?
q=electronics&
facet=true&
facet.field=cat&
facet.field=manu_exact&
facet.query=price:[0 TO 500]&
     */
    public class DM2SolrFacet : Facet
    {
        /// <summary>
        /// Parameter names as Solr reads them; all but facet and facet.field are emitted with the
        /// per-field prefix from UrlParamaterKey.
        /// </summary>
        private static readonly String SOLR_FACET = "facet";
        private static readonly String SOLR_FACET_FIELD = "facet.field";
        private static readonly String SOLR_FACET_LIMIT = "facet.limit";
        private static readonly String SOLR_FACET_ZEROS = "facet.zeros";
        private static readonly String SOLR_FACET_MISSING = "facet.missing";
        private static readonly String SOLR_FACET_QUERY = "facet.query";
        private static readonly String SOLR_FACET_PREFIX = "facet.prefix";
        private static readonly String SOLR_FACET_SORT = "facet.sort";
        private static readonly String SOLR_FACET_OFFSET = "facet.offset";
        private static readonly String SOLR_FACET_MINCOUNT = "facet.mincount";
        private static readonly String SOLR_FACET_METHOD = "facet.method";
        private static readonly String SOLR_FACET_MINDF = "facet.enum.cache.minDF";

        private static readonly String SOLR_FACET_SORT_COUNT = "count";
        private static readonly String SOLR_FACET_SORT_INDEX = "index";

        private static readonly String SOLR_FACET_METHOD_ENUM = "enum";
        private static readonly String SOLR_FACET_METHOD_FIELDCACHE = "fc";
        private static readonly String SOLR_FACET_METHOD_FIELD_CACHE_SEGMENT = "fcs";
        
        /// <summary>
        /// Default maps to an empty string, and UrlParameters sends no facet.method parameter for
        /// it.
        /// </summary>
        public enum MethodType{
            Default,
            Enumerate,
            FieldCache,
            FieldCacheSegment
        };
        /// <summary>
        /// As with MethodType, Default means no facet.sort parameter is sent.
        /// </summary>
        public enum SortType{
            Default,
            Count,
            Index
        };
        /// <summary>
        /// Selects the key in UrlParamaterKey; only Facet and Field resolve to unprefixed keys.
        /// </summary>
        private enum FacetParameter
        {
            Facet,
            Field,
            Limit,
            Zeros,
            Missing,
            Query,
            Prefix,
            Sort,
            Offset,
            MinCount,
            Method,
            MinDF
        };
        /// <summary>
        /// Maps each parameter key to its values, since a key such as facet.query may repeat. Every
        /// URL builder here and in the subclasses clears it before filling, so it holds only the
        /// pairs of the last build.
        /// </summary>
        protected Dictionary<string, List<string>> _facetparams = new Dictionary<string, List<string>>();
        /// <summary>
        /// True makes UrlParameters emit only facet=true while Field is empty, and nothing at all
        /// once Field is set; false enables the facet.field branch.
        /// </summary>
        private bool _emptyFacet = true;
        private String _facetName;
        /// <summary>
        /// Written unencoded in front of the encoded facet.field value; see the constructor that
        /// takes it.
        /// </summary>
        private String _functionQuery;
        private String _prefix;
        private SortType _sort;
        private int _offset;
        private int _mincount;
        private MethodType _method;
        private int _minDF;

        /// <summary>
        /// Each entry becomes its own facet.query pair, in insertion order.
        /// </summary>
        private List<String> _query = new List<string>();

        /// <summary>
        /// Default and out-of-range values give an empty string; UrlParameters skips Default before
        /// calling this.
        /// </summary>
        private static string GetSortTypeString(SortType sortType)
        {
            switch (sortType)
            {
                case SortType.Default:
                    return string.Empty;
                case SortType.Count:
                    return SOLR_FACET_SORT_COUNT;
                case SortType.Index:
                    return SOLR_FACET_SORT_INDEX;
                default:
                    return string.Empty;
            }
        }
        private static string GetMethodTypeString(MethodType methodType)
        {
            switch (methodType)
            {
                case MethodType.Default:
                    return string.Empty;
                case MethodType.Enumerate:
                    return SOLR_FACET_METHOD_ENUM;
                case MethodType.FieldCache:
                    return SOLR_FACET_METHOD_FIELDCACHE;
                case MethodType.FieldCacheSegment:
                    return SOLR_FACET_METHOD_FIELD_CACHE_SEGMENT;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// A plain facet with no field: UrlParameters yields just facet=true while Field stays
        /// empty.
        /// </summary>
        public DM2SolrFacet()
        {
            _emptyFacet = true;
            Name = "";
        }
        /// <summary>
        /// Name starts empty, so with false the base emits facet.field only once both Field and
        /// Name are set; the per-field options are emitted either way.
        /// </summary>
        public DM2SolrFacet(Boolean emptyFacet)
        {
            _emptyFacet = emptyFacet;
            Name = "";
        }




        /// <summary>
        /// Name starts equal to facetField, so as long as Field matches it, facet.field is sent
        /// without the {!key=...} form.
        /// </summary>
        public DM2SolrFacet(String facetField) : base(facetField)
        {
            _emptyFacet = false;
            Name = facetField;
        }
        /*
         * When dealing with monolithic functions which should be treated as special cases and never intermingled with normal field names, 
         * you can use the {!key=...} syntax to specify an output key for those functions, and not fuss with trying to map them back to a 
         * field name... 
        q=*:*&facet=true&
        facet.field={!key#the_only}the_only:if(standard_version_b,second_release_s,first_release_s)
        -- will return the resulting computed values with a key of the_only instead of something crazy...

        */
        public DM2SolrFacet(String facetField, string functionQuery)
            : base(facetField)
        {
            // The function query is not encoded and goes before the encoded facet.field value; see
            // the join loop in UrlParameters.
            _emptyFacet = false;
            Name = facetField;
            _functionQuery = functionQuery;
        }

        public String Name
        {
            get { return _facetName; }
            set { _facetName = value; }
        }

        public List<String> Query
        {
            get { return _query; }
        }

        public void AddQuery(String query)
        {
            _query.Add(query);
        }


        public String Prefix
        {
            get { return _prefix; }
            set { _prefix = value; }
        }
        public SortType Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }

        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }


        public int MinCount
        {
            get { return _mincount; }
            set { _mincount = value; }
        }

        public MethodType Method
        {
            get { return _method; }
            set { _method = value; }
        }

        public int MinDF
        {
            get { return _minDF; }
            set { _minDF = value; }
        }
 
        /// <summary>
        /// For Field "jid" the prefix is "f.jid.", so facet.limit becomes f.jid.facet.limit; with
        /// no Field the options are emitted unprefixed.
        /// </summary>
        private string UrlParamFieldPreset
        {
           get{
                return string.IsNullOrEmpty(Field) ? "" : "f." + Field + "." ;
            }
        }
        /// <summary>
        /// Facet and Field are returned bare, every other option gets UrlParamFieldPreset in front.
        /// The prefix is read on each call, so the key follows the current Field.
        /// </summary>
        private string UrlParamaterKey(FacetParameter eParam)
        {
            String key = "";
            switch (eParam)
            {
                case FacetParameter.Facet:
                    key = SOLR_FACET;
                    break;
                case FacetParameter.Field:
                    key = SOLR_FACET_FIELD;
                    break;
                case FacetParameter.Limit:
                    key = UrlParamFieldPreset + SOLR_FACET_LIMIT;
                    break;
                case FacetParameter.Missing:
                    key = UrlParamFieldPreset + SOLR_FACET_MISSING;
                    break;
                case FacetParameter.Zeros:
                    key = UrlParamFieldPreset + SOLR_FACET_ZEROS;
                    break;
                case FacetParameter.Query:
                    key = UrlParamFieldPreset + SOLR_FACET_QUERY;
                    break;
                case FacetParameter.Prefix:
                    key = UrlParamFieldPreset + SOLR_FACET_PREFIX;
                    break;
                case FacetParameter.Sort:
                    key = UrlParamFieldPreset + SOLR_FACET_SORT;
                    break;
                case FacetParameter.Offset:
                    key = UrlParamFieldPreset + SOLR_FACET_OFFSET;
                    break;
                case FacetParameter.MinCount:
                    key = UrlParamFieldPreset + SOLR_FACET_MINCOUNT;
                    break;
                case FacetParameter.Method:
                    key = UrlParamFieldPreset + SOLR_FACET_METHOD;
                    break;
                case FacetParameter.MinDF:
                    key = UrlParamFieldPreset + SOLR_FACET_MINDF;
                    break;
            }
            return key;
        }

        public override string UrlParameters
        {
            get
            {
                // Clearing first keeps repeated reads from piling up duplicate pairs.
                _facetparams.Clear();
                // Three cases: an empty facet with no Field gives facet=true; a non-empty facet
                // builds facet.field and its options; an empty facet that has a Field gives an
                // empty string.
                if (string.IsNullOrEmpty(Field) && (_emptyFacet==true))
                {
                    AddToFacetParam(SOLR_FACET, "true");
                }
                else if (_emptyFacet == false)
                {
                    if (!string.IsNullOrEmpty(Field) && !string.IsNullOrEmpty(Name))
                    {
                        // When Name differs from Field, Solr's {!key=Name} local param makes the
                        // response use Name as the key; e.g. Field "tags" and Name "Tags" give
                        // {!key=Tags}tags before encoding, since CompareTo is case-sensitive.
                        if (Field.CompareTo(Name) != 0)
                        {
                            AddToFacetParam(UrlParamaterKey(FacetParameter.Field), "{!key=" + Name + "}" + Field);
                        }
                        else
                        {
                            AddToFacetParam(UrlParamaterKey(FacetParameter.Field), Field);
                        }
                    } 
                    // build query url
                    if (Limit != 0 && !string.IsNullOrEmpty(Field))
                    {
                        // A Limit of 0 is never sent; negative values such as -1 pass through
                        // unchanged.
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Limit), Limit.ToString());
                    }
                    if (DisplayZeros == true)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Zeros), "true");
                    }
                    if (DisplayMissing == true)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Missing), "true");
                    }
                    if (Query.Count > 0)
                    {
                        foreach (var query in Query)
                        {
                            // Each stored query adds another value under the same key, giving one
                            // pair per query.
                            AddToFacetParam(UrlParamaterKey(FacetParameter.Query), query.ToString());
                        }
                    }
                    if (!String.IsNullOrEmpty(this.Prefix))
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Prefix), Prefix.ToString());
                    }
                    if (this.Sort != SortType.Default)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Sort), GetSortTypeString(Sort));
                    }
                    // Offset and MinCount are sent only when positive, so 0 and negatives are left
                    // out.
                    if (this.Offset > 0)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Offset), Offset.ToString());
                    }
                    if (this.MinCount > 0)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.MinCount), MinCount.ToString());
                    }
                    if (this.Method != MethodType.Default)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.Method), GetMethodTypeString(Method));
                    }
                    // facet.enum.cache.minDF is left out under the fc method but still sent for
                    // Default, Enumerate and FieldCacheSegment.
                    if (this.MinDF > 0 && Method != MethodType.FieldCache)
                    {
                        AddToFacetParam(UrlParamaterKey(FacetParameter.MinDF), MinDF.ToString());
                    }

                }

                // One pair per value: a key holding three values yields three key=value pairs.
                List<string> items = new List<string>();
                foreach (KeyValuePair<string, List<string>> kvp in _facetparams)
                {
                    foreach (var value in kvp.Value)
                    {
                        // Only the facet.field pair gets the function query, placed raw before the
                        // URL-encoded value; every other value is only URL-encoded.
                        if (kvp.Key == UrlParamaterKey(FacetParameter.Field) && !string.IsNullOrEmpty(_functionQuery))
                            items.Add(kvp.Key + "=" + this._functionQuery + HttpUtility.UrlEncode(value));
                        else
                            items.Add(kvp.Key + "=" + HttpUtility.UrlEncode(value));
                    }
                }
                string clause = string.Empty;
                // No pairs gives an empty string rather than a lone separator.
                if (items.Count > 0)
                {
                    clause = string.Join("&", items.ToArray());
                }
                return clause;
            }
        }
        /// <summary>
        /// Appends rather than replaces, so calling twice with one key keeps both values.
        /// </summary>
        protected void AddToFacetParam(string key, string value)
        {
            if (!_facetparams.ContainsKey(key))
                _facetparams.Add(key, new List<string>());
            _facetparams[key].Add(value);
        }
        /// <summary>
        /// A fixed facet=true fragment, independent of this object's settings.
        /// </summary>
        public String EnableFacet{
            get{
                return SOLR_FACET + "=true";
            }           
        }
        // this method is for backward compatiblity with DM2SolrQueryBuilder.appendUrl
        public virtual string GetUrlParams()
        {
            // UrlParameters is virtual, so a subclass's override is what this returns.
            return UrlParameters;
        }
    }
}
