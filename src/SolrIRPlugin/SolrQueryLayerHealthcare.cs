/*
 * Adapts the Solr query layer to DICOM imaging data. It sets up five DICOM facet fields and sorts
 * DICOM value fields on their '_sort_' companions. It also copies known DICOM fields from each
 * result into the item's custom properties under their client names. String fields pass through
 * unchanged, and date fields are turned into UTC Unix time before the optional dynamic-property
 * filter decides whether to keep them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevel.Utils;
using DM2ContentIndexingMsg;
using System.Xml;
using System.Security.Cryptography;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;

namespace SolrIRPlugin
{
    /// <summary>
    /// Describes PACS multimeda and Healthcare data handling in Solr Plugin.
    /// </summary>
    public class SolrQueryLayerHealthcare : SolrQueryLayer
    {
        /// <summary>
        /// Calls SetFacetData with null data for each DICOM field faceted by default.
        /// </summary>
        protected override void PopulateDefaultFacetFields()
        {
            SetFacetData("_string_dicom_val_institutionname", null);
            SetFacetData("_string_dicom_val_studyid", null);
            SetFacetData("dicom_date_val_contentdate", null);
            SetFacetData("_string_dicom_val_seriesnumber", null);
            SetFacetData("_string_dicom_val_patientname", null);
        }

        protected internal override string GetSortingFieldName(SolrQuery.DM2SolrQueryBuilder queryBuilder, string field)
        {
            string sortField = GetDefaultSolrFieldName(field);
            logger.DebugLvl("SolrQueryLayerHealthcare:GetSortingFieldName", dbgLvlVerbose, string.Format("Input field: {0}", sortField));

            // Example: the mapped name 'dicom_val_patientname' sorts on
            // '_sort_dicom_val_patientname', and the test ignores case. Other fields go to the
            // base method with the original, unmapped field.
            if (sortField.StartsWith("dicom_val", StringComparison.CurrentCultureIgnoreCase))
            {
                sortField = "_sort_" + sortField;
            }
            else
            {
                sortField = base.GetSortingFieldName(queryBuilder, field);
            }
            return sortField;
        }


        protected override void PopulateCustomItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            NameValueMap nvm = null;

            switch (propName)
            {
                case "dicom_val_institutionname":
                case "dicom_val_patientname":
                case "dicom_val_patientsex":
                case "dicom_val_studyid":
                case "dicom_val_studydescription":
                case "dicom_val_seriesnumber":
                case "dicom_val_modality":
                case "dicom_val_contenttime":
                case "dicom_val_windowwidth":
                case "dicom_val_windowcenter":
                case "dicom_val_manufacturermodelname":
                case "dicom_val_slicethickness":
                case "dicom_val_slicelocation":
                case "dicom_val_cv_firstname":
                case "dicom_val_cv_lastname":
                case "dicom_val_patientid":
                case "dicom_val_seriesdescription":
                case "dicom_val_seriestime":
                case "dicom_val_cv_level":
                case "dicom_val_studydate":
                case "_string_dicom_val_accessionnumber":

                    // These fields keep their stored text as the value, stored under the client
                    // field name.
                    nvm = new NameValueMap();
                    nvm.name = GetClientFieldName(propName);
                    nvm.value = propValue;
                    break;

                case "dicom_date_val_patientbirthdate":
                case "dicom_date_val_contentdate":
                case "dicom_date_val_studydate":
                case "dicom_date_val_seriesdate":
                case "dicom_date_val_acquisitiondate":
                    nvm = new NameValueMap();
                    nvm.name = GetClientFieldName(propName);
                    // DateTime.Parse uses the current culture and throws on text it cannot read. A
                    // value without an offset is treated as local time before conversion to UTC,
                    // and the Unix time is sent as a decimal string.
                    DateTime time = DateTime.Parse(propValue).ToUniversalTime();
                    nvm.value = Helpers.DateTimeToUnixTime(time).ToString();
                    break;
            }

            // Property names not listed above leave nvm null and add nothing.
            if (nvm != null)
            {
                if (resultItem.customProperties == null)
                {
                    // The custom property containers are created even when the filter below then
                    // skips the value.
                    resultItem.customProperties = new NameValueMaps();
                }
                if (resultItem.customProperties.nameValues == null)
                {
                    resultItem.customProperties.nameValues = new List<NameValueMap>();
                }

                // This is an additional filter to return only dynamic properties from the search engine
                if (ReturnOnlyDynamicProps == false || IsDynamicProperty(propName))
                {
                    resultItem.customProperties.nameValues.Add(nvm);
                }
            }
        }



        public override void InitializeDataStructures(bool initHosts = true)
        {
            base.InitializeDataStructures(initHosts);
        }
    }
}
