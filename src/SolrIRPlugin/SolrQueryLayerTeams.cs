/*
 * Adapts the shared Solr query layer to Teams data. It declares the v2 schema, builds its private
 * field map from the base, protected, common and Teams mappings, and maps each returned property
 * onto a Teams record attached to the result item. Top-level properties are set directly. Grouped
 * ones (source team, group, channel, tab, conversation, file) are routed to private helpers that
 * each fill one nested sub-record, relying on the dispatcher having already created appSpecific
 * and teamsItem. Writes pick a numeric handler code per operation type, and only the CommitChanges
 * extra parameter is handled here; all others go to the base class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval.Constants;
using SolrIRPlugin.SolrQuery;
using System.Web;
using System.Xml.Serialization;
using System.Collections.Concurrent;

namespace SolrIRPlugin
{
    public class SolrQueryLayerTeams : SolrQueryLayerCommon
    {
        protected override bool Isv2schema()
        {
            return true;
        }

        /// <summary>
        /// Precondition: resultItem.appSpecific.teamsItem is already set, which PopulateTeamsItems
        /// ensures before calling; if either is null this throws NullReferenceException. The
        /// sub-record is created even when the name matches no case, and the method returns true in
        /// every case.
        /// </summary>
        private bool PopulateSrcTeamInfo(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem;
            teamsItem.srcTeamInfo = teamsItem.srcTeamInfo ?? new IdxMetadataMsg.SrcTeamInfo();
            switch (propName)
            {
                case "TeamsName":
                    teamsItem.srcTeamInfo.srcTeamName = propValue;
                    break;
                case "TeamsSMTP":
                    teamsItem.srcTeamInfo.srcTeamSmtpAddress = propValue;
                    break;
                case "TeamsGUID":
                    teamsItem.srcTeamInfo.srcTeamGUID = propValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Lazily creates groupData on the existing teamsItem and sets at most one of its two
        /// fields per call; names outside the switch are ignored.
        /// </summary>
        private bool PopulateGroupData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem;
            teamsItem.groupData = teamsItem.groupData ?? new IdxMetadataMsg.TeamsGroupData();
            switch (propName)
            {
                case "TeamsGroupSMTP":
                    teamsItem.groupData.teamSmtp = propValue;
                    break;
                case "TeamsGroupVisibility":
                    teamsItem.groupData.teamVisibility = propValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Handles only TeamsChannelType; any other name still leaves an empty channelData
        /// attached.
        /// </summary>
        private bool PopulateChannelData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem;
            teamsItem.channelData = teamsItem.channelData ?? new IdxMetadataMsg.TeamsChannelData();
            switch (propName)
            {
                case "TeamsChannelType":
                    teamsItem.channelData.channelType = propValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sets tabType or canvasId on a lazily created tabData, and returns true even when nothing
        /// is set.
        /// </summary>
        private bool PopulateTabData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem;
            teamsItem.tabData = teamsItem.tabData ?? new IdxMetadataMsg.TeamsTabData();
            switch (propName)
            {
                case "TeamsTabType":
                    teamsItem.tabData.tabType = propValue;
                    break;
                case "TeamsTabCanvasId":
                    teamsItem.tabData.canvasId = propValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// String fields are copied as-is. The enum, count and flag fields go through Convert,
        /// which throws on text it cannot read and leaves that field unchanged.
        /// </summary>
        private bool PopulateConvData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem;
            teamsItem.convData = teamsItem.convData ?? new IdxMetadataMsg.TeamsConvData();
            switch (propName)
            {
                case "TeamsConvItemType":
                    // Convert.ToInt32 returns 0 for null and throws FormatException on non-numeric
                    // text; the enum cast keeps any integer, whether or not it is a defined
                    // member.
                    teamsItem.convData.convItemType = (IdxMetadataMsg.TeamsConvItemType)Convert.ToInt32(propValue);
                    break;
                case "TeamsConvMessageType":
                    teamsItem.convData.teamsConvMessageType = propValue;
                    break;
                case "TeamsConvSubject":
                    teamsItem.convData.teamsConvSubject = propValue;
                    break;
                case "TeamsConvImportance":
                    teamsItem.convData.teamsConvImportance = propValue;
                    break;
                case "TeamsConvSenderType":
                    teamsItem.convData.teamsConvSenderType = (IdxMetadataMsg.TeamsSourceType)Convert.ToInt32(propValue);
                    break;
                case "TeamsConvSenderId":
                    teamsItem.convData.teamsConvSenderId = propValue;
                    break;
                case "TeamsConvSenderName":
                    teamsItem.convData.teamsConvSenderName = propValue;
                    break;
                case "TeamsConvAttachmentList":
                    teamsItem.convData.teamsConvAttachmentList = propValue;
                    break;
                case "TeamsConvAttachmentCount":
                    // Convert.ToUInt32 throws OverflowException for negative text such as "-1" and
                    // returns 0 for null.
                    teamsItem.convData.teamsConvAttachmentCount = Convert.ToUInt32(propValue);
                    break;
                case "TeamsConvHasReplies":
                    // Convert.ToBoolean accepts only "true" or "false", ignoring case and
                    // surrounding spaces; "1" throws FormatException, and null gives false.
                    teamsItem.convData.teamsConvHasReplies = Convert.ToBoolean(propValue);
                    break;
                case "TeamsConvHasHostedContent":
                    teamsItem.convData.teamsConvHasHostedContents = Convert.ToBoolean(propValue);
                    break;
            }
            return true;
        }

        private bool PopulateFileData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem;
            teamsItem.fileData = teamsItem.fileData ?? new IdxMetadataMsg.TeamsFileData();
            switch (propName)
            {
                case "TeamsFileCreatorType":
                    // The creator and modifier types use the same TeamsSourceType enum and Int32
                    // conversion as the conversation sender type.
                    teamsItem.fileData.teamsFileCreatorType = (IdxMetadataMsg.TeamsSourceType)Convert.ToInt32(propValue);
                    break;
                case "TeamsFileCreatorId":
                    teamsItem.fileData.teamsFileCreatorId = propValue;
                    break;
                case "TeamsFileCreatorName":
                    teamsItem.fileData.teamsFileCreatorName = propValue;
                    break;
                case "TeamsFileModifierType":
                    teamsItem.fileData.teamsFileModifierType = (IdxMetadataMsg.TeamsSourceType)Convert.ToInt32(propValue);
                    break;
                case "TeamsFileModifierId":
                    teamsItem.fileData.teamsFileModifierId = propValue;
                    break;
                case "TeamsFileModifierName":
                    teamsItem.fileData.teamsFileModifierName = propValue;
                    break;
                case "TeamsFileMimeType":
                    teamsItem.fileData.teamsFileMimeType = propValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Entry point for one property of a Teams result. It makes sure appSpecific and teamsItem
        /// exist, then either sets a top-level field or hands grouped names to the matching helper.
        /// Helper return values are not checked, so every routed name returns true; false comes
        /// only from names that no case lists.
        /// </summary>
        protected override bool PopulateTeamsItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool retVal = true;
            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            // Reassigning attaches a newly created record while keeping one from an earlier call,
            // so all properties of an item accumulate in one TeamsData.
            IdxMetadataMsg.TeamsData teamsItem = resultItem.appSpecific.teamsItem ?? new IdxMetadataMsg.TeamsData();
            resultItem.appSpecific.teamsItem = teamsItem;
            switch (propName)
            {
                case "CreatedTime":
                    // A time without a zone designator is treated as local by ToUniversalTime; a
                    // value with an offset or Z is parsed to local time and converted back, so dt
                    // holds the same UTC instant either way.
                    DateTime dt = DateTime.Parse(propValue).ToUniversalTime();
                    teamsItem.createdTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dt);
                    break;
                case "CVObjectGUID":
                    // This key writes to the result item itself rather than to teamsItem, although
                    // teamsItem has already been created above.
                    resultItem.cvObjectGuid = propValue;
                    break;
                case "TeamsItemType":
                    teamsItem.teamsItemType = (IdxMetadataMsg.TeamsItemType)Convert.ToInt32(propValue);
                    break;
                case "TeamsItemId":
                    teamsItem.teamsItemId = propValue;
                    break;
                case "TeamsItemName":
                    teamsItem.teamsItemName = propValue;
                    break;
                case "TeamsName":
                case "TeamsSMTP":
                case "TeamsGUID":
                    // TeamsName, TeamsSMTP and TeamsGUID all land in one srcTeamInfo; the helper
                    // switches on propName again to pick the field.
                    PopulateSrcTeamInfo(childNode, propName, propValue, resultItem);
                    break;
                case "TeamsGroupSMTP":
                case "TeamsGroupVisibility":
                    PopulateGroupData(childNode, propName, propValue, resultItem);
                    break;
                case "TeamsChannelType":
                    PopulateChannelData(childNode, propName, propValue, resultItem);
                    break;
                case "TeamsTabType":
                case "TeamsTabCanvasId":
                    PopulateTabData(childNode, propName, propValue, resultItem);
                    break;
                case "TeamsConvItemType":
                case "TeamsConvMessageType":
                case "TeamsConvSubject":
                case "TeamsConvImportance":
                case "TeamsConvSenderType":
                case "TeamsConvSenderId":
                case "TeamsConvSenderName":
                case "TeamsConvAttachmentList":
                case "TeamsConvAttachmentCount":
                case "TeamsConvHasReplies":
                case "TeamsConvHasHostedContent":
                    // Every name listed here must also have a case in PopulateConvData; otherwise
                    // the call returns true without storing anything.
                    PopulateConvData(childNode, propName, propValue, resultItem);
                    break;
                case "TeamsFileCreatorType":
                case "TeamsFileCreatorId":
                case "TeamsFileCreatorName":
                case "TeamsFileModifierType":
                case "TeamsFileModifierId":
                case "TeamsFileModifierName":
                case "TeamsFileMimeType":
                    // The same holds for these seven names and PopulateFileData's cases.
                    PopulateFileData(childNode, propName, propValue, resultItem);
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;
        }

        public SolrQueryLayerTeams() : base()
        {
            // Each instance builds its own PrivateIndexProfileMap from the four mappings, with the
            // Teams-specific one last.
            PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
            SolrFieldMapping.GetContentStoreBaseFieldMapping(),
            SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
            SolrFieldMapping.GetContentStoreCommonFieldMapping(),
            SolrFieldMapping.GetContentStoreTeamsFieldMapping()
            );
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
            if (extraParams != null)
            {
                foreach (KeyValuePair<string, string> param in extraParams)
                {
                    EdgeExtendedParams extParam = EdgeExtendedParams.QueryTerms;
                    // The parse result is ignored. Enum.TryParse also accepts numeric strings, and
                    // on failure it writes the enum's zero value into extParam in place of
                    // QueryTerms.
                    Enum.TryParse<EdgeExtendedParams>(param.Key, out extParam);
                    
                    switch (extParam)
                    {
                        case EdgeExtendedParams.CommitChanges:
                            bool.TryParse(param.Value, out commitChanges);
                            // Example: "True" or "true" adds commit=true, while "false", "no" or
                            // an empty string all add softCommit=true, so every CommitChanges key
                            // requests one of the two commits.
                            if (commitChanges)
                            {
                                queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
                            }
                            else
                            {
                                queryBuilder.AddSearchParameter("softCommit", true.ToString().ToLower());
                            }
                            break;
                        default:
                            // Only the unmatched parameter is passed to the base class.
                            base.HandleExtraParameters(queryBuilder, new[] { param });
                            break;
                    }
                }
            }
        }
    }
}
