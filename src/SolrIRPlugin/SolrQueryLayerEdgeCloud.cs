using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;
using System.Collections.Generic;

namespace SolrIRPlugin
{
    /// <summary>
    /// Suffixes appended to field names to pick dynamic fields and path kinds.
    /// </summary>
    internal class FieldSuffix
    {
        /// <summary>
        /// _idx dynamic field
        /// </summary>
        public const string IndexField = "_idx";

        /// <summary>
        /// _sort dynamic field
        /// </summary>
        public const string SortField = "_sort";

        /// <summary>
        /// FolderPath.
        /// </summary>
        public const string FolderPath = "_4";
        /// <summary>
        /// FilePath.
        /// </summary>
        public const string FilePath = "_1";
        /// <summary>
        /// fifo path.
        /// </summary>
        public const string Fifo = "_6";
        /// <summary>
        /// block devices.
        /// </summary>
        public const string BlockDevice = "_7";
        /// <summary>
        /// chararacter devices.
        /// </summary>
        public const string CharDevice = "_8";
    }

    /// <summary>
    /// Class to manage fs indices query on cloud.
    /// </summary>
    public class SolrQueryLayerEdgeCloud : SolrQueryLayerEdge
    {
        public SolrQueryLayerEdgeCloud()
        {
            // Mappings are combined in this order; the mapping helper decides which one wins on a
            // duplicate key.
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreEdgeFieldMapping());
        }

        /// <summary>
        /// Unlike the edge layer, Delete uses the write-delete handler and Insert and Update use
        /// the V2 handlers.
        /// </summary>
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type)
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type) {
                case SolrOperationType.Insert:
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
                    break;
                case SolrOperationType.Transaction:
                    handlerType = (int)HandlerType.CHND_APPEND_TO_TRANSACTION;
                    break;
                case SolrOperationType.PruneVersions:
                    handlerType = (int)HandlerType.CHND_PRUNEVERSIONS;
                    break;
                case SolrOperationType.Delete:
                    handlerType = (int)HandlerType.CHND_WRITE_DELETE;
                    break;
                case SolrOperationType.Update: 
                    handlerType = (int)HandlerType.CHND_UPDATE_CONTENTINDEX_V2;
                    break;
            }

            return handlerType;
        }

        /// <summary>
        /// Build recursive update Query.
        /// </summary>
        public override string BuildRecursiveUpdateQuery(List<string> values, string query, string subQuery,
            string updateCondition, string mainQueryFetchFieldName, string subQueryQFieldName, bool softCommit, bool incrementTicks)
        {
            // The update fragments are joined with no separator, so each one must already be a
            // complete element.
            var updateFields = string.Join("",values);
            var trimParenthesis = new char[] { '(', ')' };
            // Strips parentheses that enclose the whole query, so "((a))" becomes "a", before the
            // query is wrapped in a graph query.
            query = StripEnclosingParenthesis(query, trimParenthesis);
            // The graph follows parent GUID to content id, so matching documents and their
            // descendants are selected.
            var graphquery = this.BuildGraphQueryParameter(
                    this.GetDefaultSolrFieldName("PARENT_GUID"),
                    this.GetDefaultSolrFieldName("CONTENTID"),
                    query, true, subQuery);

            // The graph query is escaped for XML; the update fields are placed into the XML as
            // they are.
            updateFields = $"<doc><query>{System.Security.SecurityElement.Escape(graphquery)}</query>{updateFields}</doc>";

            this.logger.Error("SolrQueryLayerEdgeCloud:BuildRecursiveUpdateQuery", "Update query:" + updateFields);

            return updateFields;
        }
    }
}
