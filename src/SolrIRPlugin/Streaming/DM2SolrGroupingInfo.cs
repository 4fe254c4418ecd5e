/*
 * Plain settable data: group-by fields, the fields to sort within groups, and a group limit.
 */
using System.Collections.Generic;

namespace SolrIRPlugin.Streaming
{
    public class DM2SolrGroupingInfo
    {
        public List<string> GroupBy { get; set; }
        public List<string> GroupSortBy { get; set; }
        public int GroupLimit { get; set; }
    }
}
