using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace SolrIRPlugin.SolrQuery
{
    /*
            facet.date
         * This param indicates what DateField will be used to generate range facet buckets.

            facet.date.start
         * This param specifies the lower bound of the first bucket to generate.

            facet.date.end
         * This param specifies the final upper bound to generate. Ranges are generated using the "gap" param below, starting with the start date, adding the gap until an interval is reached that ends on or after the end date. In the event that the gap does not divid evenly into the difference between start and end dates, the upper bound will come after the end date in order to ensure that the full interval is included. Use facet.range.hardend to change this behavior.

            facet.date.gap
         * This param indicates what size the range intervals should be. It is a string that can be parsed as a DateMathParser expression. See the javadocs for DateMathParser.parseMath for more information.

            facet.date.hardend
         * A boolean parameter instructing Solr what to do in the event that facet.range.gap does not divide evenly between facet.range.start and facet.range.end. If this is true, the last range in the list will end at facet.range.end even if this is less then a full facet.date.gap. If false (the default) then that last range will still get the full facet.date.gap span, causing the end of the range to follow facet.range.end.

            facet.range.other
         * This indicates that in addition to the counts for each range constraint between facet.date.start and facet.date.end, counts should also be computed for...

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

            facet.date.other
         * This param indicates that sBefore, after, and/or between should be computed, relative to the start and end dates. This param can be specified multiple times to indicate multiple choices. The possible options are the same as for FacetParams.FACET_DATE_OTHER. See the discussion of that param for the semantics of each option.      
     */
    public class DM2SolrDateTimeFacet : DM2SolrFacet
    {
        private static readonly string SOLR_FACET_DATE = "facet.date";
        private static readonly string SOLR_FACET_DATE_START = "facet.date.start";
        private static readonly string SOLR_FACET_DATE_END = "facet.date.end";
        private static readonly string SOLR_FACET_DATE_GAP = "facet.date.gap";
        private static readonly string SOLR_FACET_DATE_HARDEND = "facet.date.hardend";
        private static readonly string SOLR_FACET_DATE_OTHER = "facet.date.other";

        private static readonly string SOLR_FACET_DATE_OTHER_BEFORE = "before";
        private static readonly string SOLR_FACET_DATE_OTHER_AFTER = "after";
        private static readonly string SOLR_FACET_DATE_OTHER_BETWEEN = "between";
        private static readonly string SOLR_FACET_DATE_OTHER_NONE = "none";
        private static readonly string SOLR_FACET_DATE_OTHER_ALL = "all";

        /// <summary>
        /// Default maps to an empty value. If added, it is still emitted as facet.date.other with
        /// nothing after the equals sign.
        /// </summary>
        public enum DateOtherType
        {
            Default,
            Before,
            After,
            Between,
            None,
            All
        };
        private string _dateField;
        private string _dateStart;
        private string _dateEnd;
        private string _dateGap;
        private Boolean _dateHardEnd;
        private List<DateOtherType> _dateOther = new List<DateOtherType>();
        private static string GetDateOtherTypeString(DateOtherType otherType)
        {
            switch (otherType)
            {
                case DateOtherType.Default:
                    return string.Empty;
                case DateOtherType.Before:
                    return SOLR_FACET_DATE_OTHER_BEFORE;
                case DateOtherType.After:
                    return SOLR_FACET_DATE_OTHER_AFTER;
                case DateOtherType.Between:
                    return SOLR_FACET_DATE_OTHER_BETWEEN;
                case DateOtherType.None:
                    return SOLR_FACET_DATE_OTHER_NONE;
                case DateOtherType.All:
                    return SOLR_FACET_DATE_OTHER_ALL;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Setting the date field also sets the base Field, so the base part names the same field
        /// and uses the same f.&lt;field&gt;. prefix.
        /// </summary>
        public string DateTimeField
        {
            get
            {
                return _dateField;
            }
            set
            {
                _dateField = value;
                Field = _dateField;
            }
        }
        /// <summary>
        /// Start and end are stored as given. Assigning null throws, because the setters call
        /// ToString on the value.
        /// </summary>
        public string StartDateTime
        {
            get
            {
                return _dateStart;
            }
            set
            {

                _dateStart = value.ToString();
            }
        }
        public string EndDateTime
        {
            get
            {
                return _dateEnd;
            }
            set
            {
                _dateEnd = value.ToString();
            }
        }
        public string DateTimeGap
        {
            get
            {
                return _dateGap;
            }
            set
            {
                _dateGap = value;
            }
        }
        public Boolean DateTimeHardEnd
        {
            get
            {
                return _dateHardEnd;
            }
            set
            {
                _dateHardEnd = value;

            }
        }

        public List<DateOtherType> DateTimeOthers
        {
            get { return _dateOther; }
        }

        public void AddDateTimeOtherOp(DateOtherType otherType)
        {
            _dateOther.Add(otherType);
        }

        /// <summary>
        /// Built as a non-empty facet so the base still adds facet.field and the options. An empty
        /// name leaves the field unset and the date parameters unscoped.
        /// </summary>
        public DM2SolrDateTimeFacet(String fieldName)
            : base(false)
        {
            if (!string.IsNullOrEmpty(fieldName))
            {
                DateTimeField = fieldName;
            }
        }
        
        private string UrlParamFieldPreset
        {
            get
            {
                return string.IsNullOrEmpty(DateTimeField) ? "" : "f." + DateTimeField + ".";
            }
        }
        /// <summary>
        /// Builds only the date part. A start without an end gets DateTime.MaxValue as its end, and
        /// an end without a start gets DateTime.MinValue as its start. Both fill-ins are written
        /// in the engine's ISO UTC date format, so the engine always receives both bounds.
        /// </summary>
        public string DateTimeUrlParameters
        {
            get
            {
                _facetparams.Clear();
                if (!string.IsNullOrEmpty(DateTimeField))
                {
                    AddToFacetParam(SOLR_FACET_DATE, DateTimeField);
                }
                if (!string.IsNullOrEmpty(StartDateTime))                
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_START, StartDateTime);
                    if(!string.IsNullOrEmpty(EndDateTime))
                    {
                        AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_END, EndDateTime);
                    }
                    else{
                        AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_END,  DateTime.MaxValue.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
                    }
                }
                else if(!string.IsNullOrEmpty(EndDateTime))
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_START,  DateTime.MinValue.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_END, EndDateTime);
                }
                // Gap, hard end and the other-counts are each optional and are written only when
                // set.
                if (!string.IsNullOrEmpty(DateTimeGap))
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_GAP, DateTimeGap);
                }
                if (DateTimeHardEnd)
                {
                    AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_HARDEND, "true");
                }
                if (DateTimeOthers.Count > 0)
                {
                    // Every added choice becomes a repeated facet.date.other parameter, duplicates
                    // included.
                    foreach (DateOtherType otherType in DateTimeOthers)
                    {
                        AddToFacetParam(UrlParamFieldPreset + SOLR_FACET_DATE_OTHER, GetDateOtherTypeString(otherType));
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
                // The date part must be turned into text before the base runs, since both clear
                // and refill the shared parameter map. The base then adds facet.field and the
                // per-field options for the same field.
                return this.DateTimeUrlParameters + "&" + base.UrlParameters;
            }
        }

    }
}
