/*
 * Cloud variant of the Exchange layer. It keeps the parent's handler mapping and parameter
 * handling, but uses email field mappings and renames facet fields in both directions.
 * GetFacetQueryFieldName turns the logical FOLDER_PATH into a sort field for the query, and
 * GetFacetResponseFieldName maps schema field names in the reply back to logical names.
 * SolrQueryLayerExchangeIdxV2Schema differs only in reporting the v2 schema.
 */
using SolrIRPlugin.SolrQuery;
using DistributedIndexServer.ServeFragment;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage Exchange indices query on cloud.
    /// </summary>
    public class SolrQueryLayerExchangeIdxCloud: SolrQueryLayerExchangeIdx
    {
        /// <summary>
        /// Gets the facet query field name.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        protected internal override string GetFacetQueryFieldName(string s)
        {
            var queryFieldName = base.GetFacetQueryFieldName(s);
            // Only FOLDER_PATH is renamed; every other name keeps the base result.
            if (s == "FOLDER_PATH")
            {
                queryFieldName = "EMAIL_FOLDER_SORT";
            }

            return queryFieldName;
        }

        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type)
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type)
            {
                case SolrOperationType.Insert:
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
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
        /// Gets the facet response field name.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        protected override string GetFacetResponseFieldName(string s)
        {
            var responseFieldName = base.GetFacetResponseFieldName(s);
            // If the searcher or its schema is null, nothing throws, and each lookup below yields
            // null.
            var solrSchemaMetaData = this.solrSearcher?.SolrSchema;

            // Folder is matched through its sortable name format, while OwnerName and FromDisplay
            // are matched through their searchable names; the first match wins, and a name with no
            // match keeps the base result.
            if (string.Equals(s, solrSchemaMetaData?.GetSortAbleFieldNameFormat("Folder")))
            {
                responseFieldName = "Folder";
            }
            else if (string.Equals(s, solrSchemaMetaData?.GetSearchAbleFieldName("OwnerName")))
            {
                responseFieldName = "OwnerName";
            }
            else if (string.Equals(s, solrSchemaMetaData?.GetSearchAbleFieldName("FromDisplay")))
            {
                responseFieldName = "FromDisplay";
            }

            return responseFieldName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolrQueryLayerExchangeIdxCloud"/> class.
        /// </summary>
        public SolrQueryLayerExchangeIdxCloud()
        {
            // Unlike the file layers, no file-system mapping is included.
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreEmailFieldMapping());
        }
    }

    /// <summary>
    /// Class to manage Exchange indices query on cloud.
    /// </summary>
    public class SolrQueryLayerExchangeIdxV2Schema : SolrQueryLayerExchangeIdxCloud
    {
        protected override bool Isv2schema()
        {
            return true;
        }
    }
}
