/*
 * Builds the Solr query layer for the combined "all" view. Its field map joins the content-store
 * base, common, protected and all-view mappings. When the file and email search flags are equal
 * (both on or both off), it uses a fixed facet set and strips the file-system-only and email-only
 * facets before the base class builds the facet query. Otherwise it leaves facets to the base
 * class. It also adds an extra lowercase cistate field name for CISTATE, but only on the v2 schema
 * outside cloud mode.
 */
using System.Collections.Generic;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    public class SolrQueryLayerAllView : SolrQueryLayerCommon
    {
        /// <summary>
        /// Set once by the constructor and returned by Isv2schema, which
        /// GetAdditionalSolrFieldNames checks for CISTATE.
        /// </summary>
        protected bool v2Schema;
        protected override bool Isv2schema() {
            return v2Schema;
        }

        public SolrQueryLayerAllView(bool v2schema) : base()
        {
            v2Schema = v2schema;
            // Assigned after base() has run, so this combined map is the one in place once
            // construction ends.
            PrivateIndexProfileMap = Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.CombineFieldMappings(
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreAllViewFieldMapping());
        }

        protected override void PopulateDefaultFacetFields()
        {
            //All Search should not have FS & Exchange specific facets
            if (enableFileSearch == enableEmailSearch)
            {
                // Only these four facets are set when neither view or both views are selected,
                // each with a null second argument.
                SetFacetData("MODIFIEDTIME", null);
                SetFacetData("SIZEINKB", null);
                SetFacetData("CLIENTID", null);
                SetFacetData("DATA_TYPE", null);
            }
            else
            {
                //Exchange or FileSystem view, set the default facet fields.
                base.PopulateDefaultFacetFields();
            }
        }

        protected override void SetFacetQuery(DM2SolrQueryBuilder queryBuilder)
        {
            if (enableFileSearch == enableEmailSearch)
            {
                // For All view, do not show FS and Email specific fields
                foreach (string fileSystemOnlyFacet in Pelvevel.InfoRetrieval.Constants.IProfileFields.FileSystemOnlyFacets)
                {
                    logger.DebugLvl("SolrQueryLayerAllView:SetFacetQuery", 5, "Removing facet [" + fileSystemOnlyFacet + "] as it cannot be supported in Files/Email view for v2 schema");
                    facets.Remove(fileSystemOnlyFacet);
                }

                foreach (string emailOnlyFacet in Pelvevel.InfoRetrieval.Constants.IProfileFields.EmailOnlyFacets)
                {
                    logger.DebugLvl("SolrQueryLayerAllView:SetFacetQuery", 5, "Removing facet [" + emailOnlyFacet + "] as it cannot be supported in Files/Email view for v2 schema");
                    facets.Remove(emailOnlyFacet);
                }
            }
            base.SetFacetQuery(queryBuilder);
        }

        internal protected override List<string> GetAdditionalSolrFieldNames(string inputFieldName)
        {
            // Stays null for CISTATE when the schema is not v2 or cloud mode is on, so the caller
            // gets null rather than the base result in that case.
            List<string> output = null;
            switch(inputFieldName)
            {
                case "CISTATE":
                    if (Isv2schema() && IsCloudMode == false)
                    {
                        output = new List<string>()
                        {
                            "cistate"
                        };
                    }
                    break;

                default:
                    output = base.GetAdditionalSolrFieldNames(inputFieldName);
                    break;
            }
            return output;
        }
    }
}
