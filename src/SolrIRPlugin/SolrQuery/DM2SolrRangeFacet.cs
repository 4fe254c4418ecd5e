using System;
using System.Collections.Generic;
using System.Web;

namespace SolrIRPlugin.SolrQuery
{
    /*
    facet.range
 * This param indicates what field will be used to generate range facet buckets.

    facet.range.start
 * This param specifies the lower bound of the first bucket to generate.

    facet.range.end
 * This param specifies the final upper bound to generate. Ranges are generated using the "gap" param below, starting with the start value, adding the gap until an interval is reached that ends on or after the end value. In the event that the gap does not divid evenly into the difference between start and end values, the upper bound will come after the end value in order to ensure that the full interval is included. Use facet.range.hardend to change this behavior.

    facet.range.gap
 * The size of each range bucket generated. It must be a value of the type used by the range field being faceted over (ie: integer or tint for numeric fields, float or tfloat or numeric value type string such as "1.5", "*20%" age intervals such as "+3MONTHS", "+5YEARS-2DAYS" or distance measurements in miles or kilometers such as "5000miles" "+120kilometers" or "150mi"

    facet.range.hardend
 * A boolean parameter instructing Solr what to do in the event that facet.range.gap does not divide evenly between facet.range.start and facet.range.end. If this is true, the last range in the list will end at facet.range.end even if this is less then a full facet.range.gap. If false (the default) then that last range will still get the full facet.range.gap span, causing the end of the range to follow facet.range.end.

    facet.range.other
 * This indicates that in addition to the counts for each range constraint between facet.range.start and facet.range.end, counts should also be computed for...

    before
    All records with field values lower then lower bound of the first range.
    after
    All records with field values greater then the upper bound of the last range.
    between
    All records with field values between the start and end bounds of all ranges.
    none
    Compute no additional bounds. No count will be computed for records outside of the range defined by start and end
    all
    Shortcut for before, between, and after

    facet.range.include
 * By default the ranges used to compute range faceting between facet.range.start and facet.range.end are inclusive of their bounds. (ie: [A..B}). This parameter allows you to override this behavior and indicates which end points should be included in when checking each range constraint.

    Valid options when one or two may be specified to indicate both:
            lower
            Include all values greater then lower bound, and less then or equal to the upper bound.
            upper
            Include all values greater then or equal to lower bound, and lower then the upper bound.
            edge
            Inclusive of values matching the upper/lower bound. (both edges are included in ranges determined by gap).
            outer
            Explicitly specify that the lower and upper bounds should be added to the "before" and "after" counts. (this is the default for facet.range.other) If both outer and edge are specified 'outer' takes precident
            all
            Shortcut for lower, upper and edge

        Example A: Default behavior.
            Given... [A..B} (Range A to B: Value Starts at A and count anything below B)
            Then... (X) in the doc set is a regular field when ($A lte X lt $B)
            Example B: Override the upper default.
            Given... [A..B} (Range A to B: Value Starts at A and count anything below B)
            With facet.range.include=upper
            Then... (X) in the doc set when ($A lte X lte $B)

    facet.range.mincount
 * This param indicates the minimum document count for a range to be included in the response - defaults to 0. Changing this value can be useful for omitting uninteresting data from the response.

    facet.range
 * The name of a numeric field that should be used  to  generate  range facet counts  over  the  specified  range  using intervals defined  by  the  facet.range.end  and facet.range.gap  params.
     */
    public class DM2SolrRangeFacet : DM2SolrFacet
    {
        private static readonly String SOLR_FACET_RANGE = "facet.range";
        private static readonly String SOLR_FACET_RANGE_START = "facet.range.start";
        private static readonly String SOLR_FACET_RANGE_END = "facet.range.end";
        private static readonly String SOLR_FACET_RANGE_GAP = "facet.range.gap";
        private static readonly String SOLR_FACET_RANGE_HARDEND = "facet.range.hardend";
        private static readonly String SOLR_FACET_RANGE_OTHER = "facet.range.other";

        private static readonly String SOLR_FACET_RANGE_OTHER_BEFORE = "before";
        private static readonly String SOLR_FACET_RANGE_OTHER_AFTER = "after";
        private static readonly String SOLR_FACET_RANGE_OTHER_BETWEEN = "between";
        private static readonly String SOLR_FACET_RANGE_OTHER_NONE = "none";
        private static readonly String SOLR_FACET_RANGE_OTHER_ALL = "all";
        /// <summary>
        /// Default maps to an empty value. If added, it is still emitted as facet.range.other with
        /// nothing after the equals sign.
        /// </summary>
        public enum RangeOtherType
        {
            Default,
            Before,
            After,
            Between,
            None,
            All
        };
        private string _rangeField;
        private string _rangeStart;
        private string _rangeEnd;
        private string _rangeGap;
        private Boolean _rangeHardEnd;
        private List<RangeOtherType> _rangeOther = new List<RangeOtherType>();
               
        private static string GetRangeOtherTypeString(RangeOtherType otherType)
        {
            switch (otherType)
            {
                case RangeOtherType.Default:
                    return string.Empty;
                case RangeOtherType.Before:
                    return SOLR_FACET_RANGE_OTHER_BEFORE;
                case RangeOtherType.After:
                    return SOLR_FACET_RANGE_OTHER_AFTER;
                case RangeOtherType.Between:
                    return SOLR_FACET_RANGE_OTHER_BETWEEN;
                case RangeOtherType.None:
                    return SOLR_FACET_RANGE_OTHER_NONE;
                case RangeOtherType.All:
                    return SOLR_FACET_RANGE_OTHER_ALL;
                default:
                    return string.Empty;
            }
        }
        /*
            For example: 
                q=*:*&
                facet=true&
                facet.range=price&
                f.price.facet.range.start=0&
                f.price.facet.range.end=100&
                f.price.facet.range.gap=10&
                facet.range=age&
                facet.range.start=0&
                facet.range.end=10&
                facet.range.gap=2
            The queries  below are equivalent to the example above, but simpler to write: 
                q=*:*&
                facet=true&
                facet.range=price&
                price.facet.range.start=0&
                price.facet.range.end=50&
                price.facet.range.gap=10
                price.facet.range=age&
                age.facet.range.start=0&
                age.facet.range.end=10&
                age.facet.range.gap=2
        */
        public string RangeField
        {
            get
            {
                return _rangeField;
            }
            // Setting the range field also sets the base Field, so the base part names the same
            // field and uses the same f.<field>. prefix.
            set
            {
                _rangeField = value;
                Field = _rangeField;
            }
        }
        /// <summary>
        /// Start and end are stored as given. Assigning null throws, because the setters call
        /// ToString on the value.
        /// </summary>
        public string RangeStart
        {
            get
            {
                return _rangeStart;
            }
            set
            {

                _rangeStart = value.ToString();
            }
        }
        public string RangeEnd
        {
            get
            {
                return _rangeEnd;
            }
            set
            {
                _rangeEnd = value.ToString();
            }
        }
        /// <summary>
        /// The gap is sent unchanged, so its form must suit the field's type, for example a plain
        /// number such as 1024 for a numeric field.
        /// </summary>
        public string RangeGap
        {
            get
            {
                return _rangeGap;
            }
            set
            {
                _rangeGap = value;
            }
        }
        public Boolean RangeHardEnd
        {
            get
            {
                return _rangeHardEnd;
            }
            set
            {                
                _rangeHardEnd = value;

            }
        }

        public List<RangeOtherType> RangeOthers
        {
            get { return _rangeOther; }
        }

        public void AddRangeOtherOp(RangeOtherType otherType)
        {
            _rangeOther.Add(otherType);
        }

        /// <summary>
        /// Built as a non-empty facet so the base still adds facet.field and the options. An empty
        /// name leaves the field unset and the range parameters unscoped.
        /// </summary>
        public DM2SolrRangeFacet(string fieldName):base(false)
        {
            if(!string.IsNullOrEmpty(fieldName))
            {
                RangeField = fieldName;
            }
        }
        private string UrlParamFieldPreset
        {
            get
            {
                return string.IsNullOrEmpty(RangeField) ? "" : "f." + RangeField + ".";
            }
        }
        /// <summary>
        /// Builds only the range part. A start without an end is closed with *, and an end without
        /// a start is opened with *, so one missing bound gives an open range. Example: start 10
        /// alone on szkb gives f.szkb.facet.range.start=10 and f.szkb.facet.range.end=*.
        /// </summary>
        public string RangeUrlParameters
        {
            get
            {
                _facetparams.Clear();
                // Without a field name no facet.range is written, and the bound parameters go out
                // unscoped.
                if (!string.IsNullOrEmpty(RangeField))
                {
                    AddToFacetParam(SOLR_FACET_RANGE, RangeField);
                }
                if (!string.IsNullOrEmpty(RangeStart))                
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_START, RangeStart);
                    if(!string.IsNullOrEmpty(RangeEnd))
                    {
                        AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_END, RangeEnd);
                    }
                    else{
                        AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_END, "*");
                    }
                }
                else if(!string.IsNullOrEmpty(RangeEnd))
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_START, "*");
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_END, RangeEnd);
                }
                // Gap, hard end and the other-counts are each optional and are written only when
                // set.
                if (!string.IsNullOrEmpty(RangeGap))
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_GAP, RangeGap);
                }
                if (RangeHardEnd)
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_HARDEND, "true");
                }
                if (RangeOthers.Count > 0)
                {
                    // Every added choice becomes a repeated facet.range.other parameter,
                    // duplicates included.
                    foreach(RangeOtherType otherType in RangeOthers)
                    {
                        AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_RANGE_OTHER, GetRangeOtherTypeString(otherType));
                    }
                }

                string clause = string.Empty;
                List<string> items = new List<string>();
                foreach (KeyValuePair<string, List<string>> kvp in _facetparams)
                {
                    foreach (var value in kvp.Value)
                    {
                        items.Add(kvp.Key + "=" + HttpUtility.UrlEncode(value));
                    }
                }
                if (items.Count > 0)
                {
                    clause = string.Join("&", items.ToArray());
                }
                return clause;
            }
        }

        public override string UrlParameters
        {
            get
            {
                // The range part must be turned into text before the base runs, since both clear
                // and refill the shared parameter map. The base then adds facet.field and the
                // per-field options for the same field.
                return this.RangeUrlParameters + "&" + base.UrlParameters;
            }
        }
    }  
}
