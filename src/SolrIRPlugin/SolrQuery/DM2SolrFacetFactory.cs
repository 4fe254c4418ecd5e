/*
 * Builds the fixed facet set once and caches it: the first GetFacets call creates a size range
 * facet, a modified-time date facet and six string facets, then sets _isInitialized. Later calls
 * return the same list without rebuilding, so changes a caller makes to it are seen by every later
 * caller.
 */
using System.Collections.Generic;

namespace SolrIRPlugin.SolrQuery
{
    public static class DM2SolrFacetFactory
    {
        private static List<DM2SolrFacet> _facets = new List<DM2SolrFacet>();
        private static bool _isInitialized = false;

        public static List<DM2SolrFacet> GetFacets()
        {
            if (_isInitialized) return _facets;
            // size facet
            DM2SolrRangeFacet rangeFileNumbers = new DM2SolrRangeFacet("szkb");
            rangeFileNumbers.Name = "Size";
            // With a start but no RangeEnd, the range facet writes "*" as its end.
            rangeFileNumbers.RangeStart = "10";
            rangeFileNumbers.RangeGap = "1024";
            rangeFileNumbers.Limit = 4;
            _facets.Add(rangeFileNumbers);

            //  modified time
            DM2SolrDateTimeFacet mtimeFacet = new DM2SolrDateTimeFacet("mtm");
            mtimeFacet.Name = "Modified Time";
            mtimeFacet.DateTimeGap = "1440";
            mtimeFacet.Limit = 4;
            _facets.Add(mtimeFacet);


            _facets.Add(new DM2SolrStringFacet("tags") { Name = "Tags" });
            _facets.Add(new DM2SolrStringFacet("clid") { Name = "ClientID", Limit = -1 });
            _facets.Add(new DM2SolrStringFacet("jid") { Name = "JobID", Limit = 500 });
            _facets.Add(new DM2SolrStringFacet("cistate") { Name = "CI State" });
            _facets.Add(new DM2SolrStringFacet("contenttype") { Name = "MIME", Limit = -1 });
            DM2SolrStringFacet keywordsFacet = new DM2SolrStringFacet("keywords");
            keywordsFacet.Name = "KeyWords";
            keywordsFacet.Limit = 20;
            keywordsFacet.Method = DM2SolrFacet.MethodType.Enumerate;
            // Stored under the prefixed facet.query key, which is emitted because this facet was
            // built non-empty.
            keywordsFacet.AddQuery("_val_:score");
            _facets.Add(keywordsFacet);

            _isInitialized = true;
            return _facets;
        }
    }
}
