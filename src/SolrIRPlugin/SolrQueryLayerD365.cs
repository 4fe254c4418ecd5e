/*
 * Adapts the shared Solr query layer to D365 data. It declares the v2 schema and builds its
 * private field map from the base, protected, common and D365 mappings. Each returned property is
 * copied into a D365 record attached to the result item. Writes pick a numeric handler code per
 * operation type. Extra request parameters are scanned one by one: commit and batch-size keys
 * become Solr parameters, and every other key is passed to the base class.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Web;
using System.Collections.Concurrent;
using Pelvevel.InfoRetrieval.Constants;
using DM2ContentIndexingMsg;
using SolrIRPlugin.SolrQuery;
using Newtonsoft.Json.Linq;

namespace SolrIRPlugin
{
    public class SolrQueryLayerD365 : SolrQueryLayerCommon
    {
        protected override bool Isv2schema()
        {
            return true;
        }

        /// <summary>
        /// Fills one property per call. appSpecific and its d365Item are created on first use and
        /// reused afterwards, so calls for the same item build up one record. Returns false only
        /// when the name matches no case, leaving the item unchanged apart from those containers.
        /// </summary>
        protected override bool PopulateD365Items(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool retVal = true;
            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            IdxMetadataMsg.D365Data d365Item = resultItem.appSpecific.d365Item ?? new IdxMetadataMsg.D365Data();
            resultItem.appSpecific.d365Item = d365Item;

            switch (propName)
            {
                case "CVObjectGUID":
                    // This key is written to the result item itself rather than to d365Item,
                    // although d365Item has already been created above.
                    resultItem.cvObjectGuid = propValue;
                    break;
                case "ObjectType":
                    // Convert.ToInt32 throws FormatException on non-numeric text and returns 0 for
                    // null; the enum cast keeps any integer, whether or not it is a defined
                    // member.
                    d365Item.type = (IdxMetadataMsg.D365ObjectType)Convert.ToInt32(propValue);
                    break;
                case "D365Id":
                    d365Item.id = propValue;
                    break;
                case "D365DisplayName":
                    d365Item.displayName = propValue;
                    break;
                case "D365Name":
                    d365Item.name = propValue;
                    break;
                case "InternalDetails":
                    d365Item.internalDetails = propValue;
                    break;
                case "Flags":
                    d365Item.flags = (IdxMetadataMsg.D365Flags)Convert.ToInt32(propValue);
                    break;
                case "CreatedTime":
                    // A time without a zone designator is treated as local and shifted to UTC by
                    // ToUniversalTime; a value with an offset or Z is parsed to local time and
                    // converted back, so dt holds the same UTC instant either way.
                    DateTime dt = DateTime.Parse(propValue).ToUniversalTime();
                    d365Item.createdTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dt);
                    break;
                case "EntityId":
                    d365Item.entityId = propValue;
                    break;
                case "EntityName":
                    d365Item.entityName = propValue;
                    break;
                case "InstanceId":
                    d365Item.instanceId = propValue;
                    break;
                case "InstanceName":
                    d365Item.instanceName = propValue;
                    break;
                case "CreatedByGUID":
                    d365Item.createdByGuid = propValue;
                    break;
                case "CreatedByName":
                    d365Item.createdByName = propValue;
                    break;
                case "ModifiedByGUID":
                    d365Item.modifiedByGuid = propValue;
                    break;
                case "ModifiedByName":
                    d365Item.modifiedByName = propValue;
                    break;
                case "OwnerGUID":
                    d365Item.ownerGuid = propValue;
                    break;
                case "OwnerName":
                    d365Item.ownerName = propValue;
                    break;
                default:
                    retVal = false;
                    break;
            }

            return retVal;
        }

        public SolrQueryLayerD365() : base()
        {
            // Each instance builds its own PrivateIndexProfileMap from the four mappings, with the
            // D365-specific one last.
            PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                                        SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                                        SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                                        SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                                        SolrFieldMapping.GetContentStoreD365FieldMapping() );
        }

        /// <summary>
        /// Any operation type other than Insert, Delete or Update yields 0.
        /// </summary>
        protected override Int32 GetHanlderType(SolrQueryLayer.SolrOperationType type)
        {
            Int32 retType = 0;
            switch (type)
            {
                case SolrQueryLayer.SolrOperationType.Insert:
                    retType = 4; // indexer handler
                    break;
                case SolrQueryLayer.SolrOperationType.Delete:
                    retType = 9; // deleter handler
                    break;
                case SolrQueryLayer.SolrOperationType.Update:
                    retType = 5; // updater handler
                    break;
            }

            return retType;
        }

        /// <summary>
        /// Any extra parameters
        /// </summary>
        internal protected override void HandleExtraParameters(DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            // commitChanges is declared once for the loop; each CommitChanges key overwrites it
            // through TryParse, which writes false when parsing fails.
            bool commitChanges = false;
            int commitBatchSize = 0;
            if (extraParams != null)
            {
                foreach (KeyValuePair<string, string> param in extraParams)
                {
                    EdgeExtendedParams extParam = EdgeExtendedParams.QueryTerms;
                    // The parse result is ignored. Enum.TryParse also accepts numeric strings, and
                    // on failure it writes the enum's zero value into extParam, replacing the
                    // QueryTerms initial value.
                    Enum.TryParse<EdgeExtendedParams>(param.Key, out extParam);
                    switch (extParam)
                    {
                        case EdgeExtendedParams.CommitChanges:
                            bool.TryParse(param.Value, out commitChanges);
                            // Only a value that bool.TryParse reads as true, such as "True" or
                            // "true", adds commit=true; "false", "yes" or an empty value fall
                            // through to softCommit=true.
                            if (commitChanges)
                            {
                                queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
                            }
                            else
                            {
                                queryBuilder.AddSearchParameter("softCommit", true.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.CommitBatchSize:
                            // A value that is not a valid Int32, such as "abc" or "5000000000",
                            // leaves commitBatchSize at 0, so updateRows=0 is sent.
                            Int32.TryParse(param.Value, out commitBatchSize);
                            queryBuilder.AddSearchParameter("updateRows", commitBatchSize.ToString());
                            break;

                        default:
                            // The base class gets only the unmatched parameter.
                            base.HandleExtraParameters(queryBuilder, new[] { param });
                            break;
                    }
                }
            }
        }
    }
}
