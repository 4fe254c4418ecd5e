using SolrIRPlugin.SolrQuery;
using org.apache.solr.SolrSharp.Query;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolrIRPlugin.Streaming
{
    /// <summary>
    /// Builds a Solr "search" stream. Rows of zero selects the /export handler; anything else
    /// selects paged /select.
    /// </summary>
    public class SearchStream : StreamExpression
    {
        private const string HANDLER = "qt";
        private static readonly string name = "search";

        public List<string> SortFields { get; set; }
        public List<string> FieldList { get; set; }

        public long Rows { get; set; }
        public long Offset { get; set; }

        public SearchStream():base(name)
        {            
        }

        public override void SetProperty(string propName, string propValue)
        {
            switch (propName)
            {
                case "SORT":
                    SortFields = SortFields ?? new List<string>();
                    SortFields.Add(propValue);
                    break;
                case "ROWS":
                    // Convert.ToInt64 throws on non-numeric text or values outside long range.
                    Rows = Convert.ToInt64(propValue);
                    break;
                case "START":
                    Offset = Convert.ToInt64(propValue);
                    break;
                case "FIELD_LIST":
                    FieldList = FieldList ?? new List<string>();
                    FieldList.Add(propValue);
                    break;
                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        /// <summary>
        /// Adds the field part of each "field+order" sort entry to the field list, because /export
        /// needs every sort field to be returned too. A sort entry without '+' makes Substring
        /// throw, and the rest is silently skipped.
        /// </summary>
        protected void AdjustFL()
        {
            try
            {
                // Insure the required sort fields are included in the export fields as well
                var additionalFields = SortFields.Select(s => s.Substring(0, s.IndexOf('+'))).Except(FieldList);

                FieldList.AddRange(additionalFields);
            }
            catch (System.Exception)
            {   // Silence exception
                // There is a chance that the field list is not provided when use the search stream to 
                // query some results and we want to export the everything in that field
                // There is also a chance that sort value is not provided. Current query format does not
                // support two different sort field lists. 
            }
        }

        /// <summary>
        /// Sort, field list and query are all mandatory. This check runs before AdjustFL, so the
        /// silent catch there only covers malformed sort entries.
        /// </summary>
        protected override void PrepareParameters()
        {
            // Check if required parameters are present
            if (SortFields == null || SortFields.Count == 0)
            {
                throw new Exception("Sort parameter is missing in search stream request");
            }
            if (FieldList == null || FieldList.Count == 0)
            {
                throw new Exception("Field list is missing in search stream request");
            }
            if (string.IsNullOrEmpty(QueryString))
            {
                throw new Exception("Query string is missing in search stream request");
            }
            AdjustFL();

            AddParameter(QueryBuilder.SOLR_PARAM_SORT, SortFields);
            AddParameter(QueryBuilder.SOLR_PARAM_FIELD_LIST, FieldList);

            // With paging, Offset is only sent when Rows is non-zero; it is ignored for export.
            if (Rows != 0)
            {
                AddParameter(QueryBuilder.SOLR_PARAM_ROWS, Rows.ToString());
                AddParameter(QueryBuilder.SOLR_PARAM_STARTAT, Offset.ToString());
                AddParameter(HANDLER, "/select");
            }
            else
            {
                AddParameter(HANDLER, "/export");
            }

            // Query and filter parameters come last, after the handler.
            base.PrepareParameters();
        }
    }
}
