/*
 * NFS layer on edge. It adds two NFS-only request keys and two NFS result fields on top of
 * SolrQueryLayerEdge, and gives its own field-name lookup priority. HandleExtraParameters and
 * PopulateGeneralItems handle their own names and pass every other name to the edge layer, while
 * GetValueFromIndexProfileMap consults the local privateIndexProfileMap before the base lookup.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;
using System.Collections.Generic;
using System.Xml;
using DM2ContentIndexingMsg;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage fs indices query on edge.
    /// </summary>
    public class SolrQueryLayerNFS : SolrQueryLayerEdge
    {
        protected internal override void HandleExtraParameters(
            DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            foreach (var keyValuePair in extraParams)
            {
                var extendedParamKey = EdgeExtendedParams.MAX_EXTENDED_PARAM;
                System.Enum.TryParse(keyValuePair.Key, out extendedParamKey);
                // Each pair forwarded to the edge layer runs that layer's whole method, which
                // appends disableAtomicCheck on every such call, so a call holding only NFS keys
                // adds no disableAtomicCheck.
                switch (extendedParamKey)
                {
                    case EdgeExtendedParams.UPDATE_ALL_EXTENTS:
                        bool updateAllExtents = false;
                        bool.TryParse(keyValuePair.Value, out updateAllExtents);
                        // The flag is sent only as lowercase true; a false or unparsable value
                        // adds nothing.
                        if (updateAllExtents)
                        {
                            queryBuilder.AddSearchParameter("updateallextents", true.ToString().ToLower());
                        }

                        break;
                    case EdgeExtendedParams.CD_HANDLER_OVERRIDE:
                        queryBuilder.AddSearchParameter("cvUpdateHandlerOverride", keyValuePair.Value);
                        break;
                    default:
                        // Only the entry that is not handled here is handed over to the edge layer.
                        base.HandleExtraParameters(queryBuilder, new[] { keyValuePair });
                        break;
                }
            }
        }

        protected internal override string GetValueFromIndexProfileMap(string key)
        {
            string keyValue = null;
            // The local map wins. A missing key, or a map set to null as the cloud subclass does,
            // falls back to the base lookup.
            if (this.privateIndexProfileMap != null && this.privateIndexProfileMap.ContainsKey(key))
            {
                keyValue = this.privateIndexProfileMap[key];
            }
            else
            {
                keyValue = base.GetValueFromIndexProfileMap(key);
            }

            return keyValue;
        }

        /// <summary>
        /// These two entries take precedence over the base lookup for the file name and folder sort
        /// fields. The initializer runs before any constructor body, so a subclass can replace or
        /// clear the map.
        /// </summary>
        protected Dictionary<string, string> privateIndexProfileMap = new Dictionary<string, string> {
            {"FILE_NAME_STRING", "conv_original" },
            {"FILE_FOLDER_SORT", "filefolder_orig" }
        };

        /// <summary>
        /// Populates the nfs Start times.
        /// </summary>
        /// <param name="childNode">The child node.</param>
        /// <param name="propName">Name of the property.</param>
        /// <param name="propValue">The property value.</param>
        /// <param name="resultItem">The result item.</param>
        protected override bool PopulateGeneralItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool retVal = false;
            switch (propName)
            {
                case "datedeleted":
                case "DateDeletedHighPrec":
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    long timeDeleted = 0;
                    // A non-numeric value stores 0 instead of throwing.
                    resultItem.nfsCacheInfo.dateDeleted = long.TryParse(propValue, out timeDeleted) ? timeDeleted : 0;
                    retVal = true;
                    break;
                case "XtndAttrs":
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    // The extended attributes are stored as the raw string.
                    resultItem.nfsCacheInfo.extendedAttr = propValue;
                    retVal = true;
                    break;
                default:
                    // Any other name, including the cache and share fields, is handled by the edge
                    // layer.
                    retVal = base.PopulateGeneralItems(childNode, propName, propValue, resultItem);
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Class to manage fs indices query on edge.
        /// </summary>
        public SolrQueryLayerNFS()
        {
        }


    }
}
