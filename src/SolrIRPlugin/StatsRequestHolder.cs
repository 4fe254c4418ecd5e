/*
 * Plain holder for one stats request: the field, extra response fields, facet requests and stats
 * parameters.
 */
using System.Collections.Generic;

namespace SolrIRPlugin
{
    public class StatsRequestHolder
    {
        public string statsField;
        public string[] additionalResponseFields;
        public List<StatsFacetRequestHolder> statsFacet;
        public List<object> statsParam;
        public string responseFields = string.Empty;
    }
}
