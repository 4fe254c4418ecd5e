/*
 * Builds the Solr "reduce" decorator, which groups a sorted source stream by one or more fields
 * and keeps a limited, sorted set of tuples per group. SetProperty collects group fields, group
 * sort fields and the limit into GroupInfo, creating it on first use. PrepareParameters checks
 * them against SortFields, the sort of the source stream, then writes the by parameter and a
 * group(...) operation before the base check for a source.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using org.apache.solr.SolrSharp;
    using org.apache.solr.SolrSharp.Query;

    public class ReduceStream : StreamDecorator
    {
        private static string BY = "by";
        private static string REDUCE_OP = "group";
        private static string LIMIT = "n";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "reduce";

        public ReduceStream() : base(name)
        { }

        public ReduceStream(StreamExpression sourceStream) : base(name, sourceStream)
        { }

        public DM2SolrGroupingInfo GroupInfo { get; set; }

        public List<string> SortFields { get; set; }

        public override void SetProperty(string propName, string propValue)
        {
            switch (propName)
            {
                case "GROUP_BY":
                    {
                        // GROUP_BY and SORT_GROUP_BY append, so repeated keys build ordered lists
                        // and duplicates are kept.
                        this.GroupInfo = this.GroupInfo ?? new DM2SolrGroupingInfo();
                        this.GroupInfo.GroupBy = this.GroupInfo.GroupBy ?? new List<string>();
                        this.GroupInfo.GroupBy.Add(propValue);
                        break;
                    }
                case "GROUP_LIMIT":
                    {
                        this.GroupInfo = this.GroupInfo ?? new DM2SolrGroupingInfo();
                        // Convert.ToInt32 throws FormatException on non-numeric text and turns a
                        // null value into 0, which PrepareParameters later replaces with 5.
                        this.GroupInfo.GroupLimit = Convert.ToInt32(propValue);
                        break;
                    }
                case "SORT_GROUP_BY":
                    {
                        this.GroupInfo = this.GroupInfo ?? new DM2SolrGroupingInfo();
                        this.GroupInfo.GroupSortBy = this.GroupInfo.GroupSortBy ?? new List<string>();
                        this.GroupInfo.GroupSortBy.Add(propValue);
                        break;
                    }
                default:
                    {
                        base.SetProperty(propName, propValue);
                        break;
                    }

            }
        }

        protected override void PrepareParameters()
        {
            // Group fields and group sort fields are both required and a negative limit is
            // rejected; a limit of zero is allowed and means the default.
            if (this.GroupInfo == null
                || this.GroupInfo.GroupBy == null
                || this.GroupInfo.GroupBy.Count == 0
                || this.GroupInfo.GroupSortBy == null
                || this.GroupInfo.GroupSortBy.Count == 0
                || this.GroupInfo.GroupLimit < 0)
            {
                throw new Exception("Invalid group input received for reduce stream");
            }
            else
            {
                //Streaming expression load-data.optimized requires sort params to be a super set 
                //of or at least have the same fields as in the by.
                //and expects the same order of the fields as well. 
                if (SortFields?.Count > 0 && 
                    GroupInfo.GroupBy.Except(SortFields).Any() )
                {
                    // Except only tests membership: GroupBy [a,b] with SortFields [b,a,c] passes,
                    // while SortFields [a] fails because b is missing. Field order is not
                    // compared, and the check is skipped when SortFields is null or empty.
                    throw new Exception(string.Format("SubStream sort [{0}] should be super set of this stream GroupBy [{1}] parameter",
                        string.Join(",", SortFields),
                        string.Join(",", GroupInfo.GroupBy)));
                }
                if (this.GroupInfo.GroupLimit == 0)
                {
                    // The default is written back into GroupInfo, so the caller's object keeps 5
                    // after the build.
                    this.GroupInfo.GroupLimit = 5;
                }

                AddParameter(BY, GroupInfo.GroupBy);

                StringBuilder groupOpp = new StringBuilder();
                groupOpp.Append(REDUCE_OP);
                groupOpp.Append("(");    //start of reduce operation (sort, limit)
                // Example: GroupSortBy ["x desc"] and limit 5 give group(<sort param>="x
                // desc",n="5"), with the sort parameter name taken from QueryBuilder; the whole
                // string is added as one unnamed parameter.
                groupOpp.AppendFormat("{0}=\"{1}\"", QueryBuilder.SOLR_PARAM_SORT, string.Join(",", GroupInfo.GroupSortBy));
                groupOpp.AppendFormat(",{0}=\"{1}\"", LIMIT, GroupInfo.GroupLimit);
                groupOpp.Append(")");   //end of reduce operation (sort, limit)
                AddParameter(groupOpp.ToString());

                base.PrepareParameters();

            }
        }
    }
}
