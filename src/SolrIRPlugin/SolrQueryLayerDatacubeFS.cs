/*
 * Adapts the file-system Solr query layer to Datacube field names. Several profile keys resolve to
 * fixed Datacube names before falling back to the base lookup. CISTATE and FAST_URL get extra Solr
 * field names. Result parsing also reads a deleted-date property. The other Datacube layers derive
 * from this class and inherit these mappings.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DM2ContentIndexingMsg;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    /// <summary>
    /// Solr Query Layer for Datacube FS view
    /// </summary>
    public class SolrQueryLayerDatacubeFS : SolrQueryLayerFS
    {
        public SolrQueryLayerDatacubeFS() : base()
        { }


        internal protected override string GetValueFromIndexProfileMap(string key)
        {
            string output = string.Empty;
            switch (key)
            {
                case "CISTATE":
                    output = "ItemState";
                    break;

                // FAST_URL and CI_URL both resolve to Url, and keys not listed go to the base
                // lookup.
                case "FAST_URL":
                case "CI_URL":
                    output = "Url";
                    break;

                case "FILE_FOLDER":
                    output = "FolderName";
                    break;

                case "BODY":
                    output = "content";
                    break;

                default:
                    output = base.GetValueFromIndexProfileMap(key);
                    break;

            }
            return output;
        }

        internal protected override List<string> GetAdditionalSolrFieldNames(string inputFieldName)
        {
            List<string> output = null;

            switch(inputFieldName)
            {   
                case "CISTATE":
                    // CISTATE always gets the lowercase cistate name here, with no schema or
                    // cloud-mode check.
                    output = new List<string>()
                    {
                        "cistate"
                    };
                    break;

                case "FAST_URL":
                    // Calls the base lookup directly, not this class's override, so the extra name
                    // is the base mapping for FAST_URL rather than Url.
                    output = new List<string>()
                    {
                        base.GetValueFromIndexProfileMap(inputFieldName)
                    };
                    break;

                default:
                    output = base.GetAdditionalSolrFieldNames(inputFieldName);
                    break;
            }
            return output;
        }

        protected override bool PopulateGeneralItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool catched = false;

            switch (propName)
            {
                case "DateDeletedAsInt":
                    // Int32.Parse throws on a non-numeric or out-of-range value, and nothing here
                    // catches it; on success catched is true and the base is not consulted.
                    resultItem.dateDeleted = Int32.Parse(propValue);
                    catched = true;
                    break;

                default:
                    catched = base.PopulateGeneralItems(childNode, propName, propValue, resultItem);
                    break;
            }

            return catched;
        }
    }
}
