/*
 * Builds Solr request parameters and reads Solr results for the edge file-system layer, which the
 * FS, NFS and virtual machine layers extend. GetHanlderType picks a handler id for each operation.
 * HandleExtraParameters turns caller key/value pairs into URL parameters on the
 * DM2SolrQueryBuilder, and hands any key it does not handle to SolrQueryLayerCommon one pair at a
 * time. CreateSearchResponse fully parses only select and tail-log replies. PopulateGeneralItems
 * runs once per result property, fills cache and share-permission objects on the GResultItem,
 * creating them on first use, and defers any other name to the base.
 */
using System.Collections.Generic;
using System.Security;
using System.Xml;

using Pelvevel.Utils;
using Pelvevel.InfoRetrieval.Constants;
using DM2ContentIndexingMsg;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;

using DistributedIndexServer.ServeFragment;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to build the SolrQuery as per the request.
    /// </summary>
    public class SolrQueryLayerEdge : SolrQueryLayerCommon
    {
        /// <summary>
        /// Insert and Delete share the plain update handler, and Update uses the content-index
        /// update handler. Any SolrOperationType not listed in the switch keeps CHND_INVALID.
        /// </summary>
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type) 
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type)
            {
                case SolrOperationType.Insert:
                    handlerType = (int)HandlerType.CHND_UPDATE;
                    break;
                case SolrOperationType.Delete:
                    handlerType = (int)HandlerType.CHND_UPDATE;
                    break;
                case SolrOperationType.Update:
                    handlerType = (int)HandlerType.CHND_UPDATE_CONTENTINDEX;
                    break;
                case SolrOperationType.PruneVersions:
                    handlerType = (int)HandlerType.CHND_PRUNEVERSIONS;
                    break;
                case SolrOperationType.Transaction:
                    handlerType = (int)HandlerType.CHND_APPEND_TO_TRANSACTION;
                    break;
            }

            return handlerType;
        }

        /// <summary>
        /// Extended solr params
        /// </summary>
        protected internal override void HandleExtraParameters(
            DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            // Each TryParse below overwrites these locals, so a value that does not parse becomes
            // false or 0 rather than the initial value; for example MAX_VERSIONS with the value
            // abc sends maxversions=0, not -1.
            bool addVersion = false;
            bool commitAction = false;
            int maxVersions = -1;

            if (extraParams != null)
            {
                foreach (var keyValuePair in extraParams)
                {
                    var extendedParamKey = EdgeExtendedParams.MAX_EXTENDED_PARAM;
                    // Keys are matched case-sensitively against the member names of
                    // EdgeExtendedParams.
                    System.Enum.TryParse(keyValuePair.Key, out extendedParamKey);
                    switch (extendedParamKey)
                    {
                        case EdgeExtendedParams.ADD_VERSION:
                            bool.TryParse(keyValuePair.Value, out addVersion);
                            // bool.ToString gives True or False, so the value is lowered before it
                            // is sent; an unparsable value is sent as false.
                            queryBuilder.AddSearchParameter("addversion", addVersion.ToString().ToLower());
                            break;
                        case EdgeExtendedParams.COMMIT_ACTION:
                            bool.TryParse(keyValuePair.Value, out commitAction);
                            // Exactly one of the two commit parameters is sent: true gives
                            // commit=true, while false or an unparsable value gives
                            // softCommit=true.
                            if (commitAction)
                            {
                                queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
                            }
                            else
                            {
                                queryBuilder.AddSearchParameter("softCommit", true.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.MAX_VERSIONS:
                            int.TryParse(keyValuePair.Value, out maxVersions);
                            queryBuilder.AddSearchParameter("maxversions", maxVersions.ToString());
                            break;
                        // UPDATE_FIELDS, TRANSACTION_ID, SYNTH_FULL, ATOMIC and SKIP_COPY_FIELDS
                        // are forwarded as raw strings, with no parsing.
                        case EdgeExtendedParams.UPDATE_FIELDS:
                            queryBuilder.AddSearchParameter("updateFields", keyValuePair.Value);
                            break;
                        case EdgeExtendedParams.CURRENT_CORE:
                            bool currentCore = false;
                            bool.TryParse(keyValuePair.Value, out currentCore);
                            // The value is sent only when it parses as true, and then in its
                            // original spelling, so True stays True; any other value adds nothing.
                            if (currentCore)
                            {
                                queryBuilder.AddSearchParameter("currentCore", keyValuePair.Value);
                            }
                            break;
                        case EdgeExtendedParams.DROP_ALL_VERSIONS:
                            bool dropAllVersions = false;
                            bool.TryParse(keyValuePair.Value, out dropAllVersions);
                            // This flag and the next one are sent only as lowercase true, and a
                            // false or unparsable value sends nothing at all rather than false.
                            if (dropAllVersions)
                            {
                                queryBuilder.AddSearchParameter("dropallversions", true.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.UPDATE_ALL_VERSIONS:
                            bool updateAllVersions = false;
                            bool.TryParse(keyValuePair.Value, out updateAllVersions);
                            if (updateAllVersions)
                            {
                                queryBuilder.AddSearchParameter("updateallversions", true.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.OPERATION:
                            {
                                int operation = (int)HandlerType.CHND_UPDATE;
                                // A value that does not parse sends 0, because TryParse overwrites
                                // the CHND_UPDATE default.
                                int.TryParse(keyValuePair.Value, out operation);
                                queryBuilder.AddSearchParameter("operation", operation.ToString());
                            }
                            break;
                        case EdgeExtendedParams.TRANSACTION_ID:
                            queryBuilder.AddSearchParameter("transactionid", keyValuePair.Value);
                            break;
                        case EdgeExtendedParams.MODTIME_FIELD_NAME:
                            // The caller supplies a logical field name, and it is translated to
                            // its Solr field name before being sent as mtf.
                            queryBuilder.AddSearchParameter("mtf", GetDefaultSolrFieldName(keyValuePair.Value));
                            break;
                        case EdgeExtendedParams.SYNTH_FULL:
                            queryBuilder.AddSearchParameter("synthfull", keyValuePair.Value);
                            break;
                        case EdgeExtendedParams.ATOMIC:
                            queryBuilder.AddSearchParameter("atomic", keyValuePair.Value);
                            break;
                        case EdgeExtendedParams.DISABLE_QUERY_LOG:
                            bool log = false;
                            bool.TryParse(keyValuePair.Value, out log);
                            // This sets a builder property instead of adding a URL parameter;
                            // false or an unparsable value sets the property to false.
                            queryBuilder.DisableQueryLog = log;
                            break;
                        case EdgeExtendedParams.INCREASE_TICK:
                            bool incrTick = false;
                            bool.TryParse(keyValuePair.Value, out incrTick);
                            // A true value is forwarded only in cloud mode, while false or an
                            // unparsable value is always forwarded in its original spelling; for
                            // example increaseTick=true with IsCloudMode false adds nothing.
                            if (!incrTick || this.IsCloudMode)
                            {
                                queryBuilder.AddSearchParameter("increaseTick", keyValuePair.Value);
                            }
                            break;
                        case EdgeExtendedParams.SKIP_COPY_FIELDS:
                            queryBuilder.AddSearchParameter("skipCopyFields", keyValuePair.Value);
                            break;
                        default:
                            // The base receives only this unrecognised pair, so each entry is
                            // processed once.
                            base.HandleExtraParameters(queryBuilder, new[] { keyValuePair });
                            break;
                    }
                }
            }

            // This is added after the loop on every call, even when extraParams is null or empty.
            queryBuilder.AddSearchParameter("disableAtomicCheck", true.ToString().ToLower());
        }

        public override CVSearchResp CreateSearchResponse(DM2SolrQueryBuilder queryBuilder, DM2SolrSearchResults solrResults)
        {
            // Only select and tail-log handlers get full parsing from the base. Every other
            // handler, including the update handlers chosen above, yields a response whose only
            // content is totalHits taken from solrResults.Rows.
            if (queryBuilder.QueryHandlerType == (int)HandlerType.CHND_SELECT
                || (queryBuilder.QueryHandlerType == (int)HandlerType.CHND_TAIL_LOG)
                )
            {
                return base.CreateSearchResponse(queryBuilder, solrResults);
            }

            var retVal = new CVSearchResp
            {
                proccessingInfo = new GProcessingInfo
                {
                    totalHits = solrResults.Rows
                }
            };

            return retVal;
        }

        /// <summary>
        /// Populates the general items for a lucene result item.
        /// </summary>
        /// <param name="childNode">The child node.</param>
        /// <param name="propName">Name of the property.</param>
        /// <param name="propValue">The property value.</param>
        /// <param name="resultItem">The result item.</param>
        protected override bool PopulateGeneralItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            // success stays true for every name handled in this switch; only the default case can
            // change it, to whatever the base returns.
            bool success = true;

            switch (propName) 
            {
                // Each property is accepted under a lowercase name and a mixed-case name, and both
                // set the same member. nfsCacheInfo is created only on first use, so all cache
                // properties of one document collect in a single object.
                case "cvreadacls":
                case "ReadAccessSID":
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.groupInfo = propValue;
                    break;
                case "cvowner":
                case "OwnerID":
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.ownerInfo = propValue;
                    break;
                case "entitymode":
                case "EntityMode":
                    // int.Parse throws FormatException on non-numeric text, and the exception
                    // propagates to the caller; the same holds for the other bool.Parse,
                    // long.Parse and DateTime.Parse calls in this method.
                    int entityMode = int.Parse(propValue.ToLower());
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.mode = entityMode;
                    break;
                case "containsextent":
                case "ContainsExtent":
                    bool containsExtents = false;
                    // Unlike isextent below, this case uses TryParse, so an unreadable value gives
                    // false instead of an exception.
                    bool.TryParse(propValue.ToLower(), out containsExtents);
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.containsExtent = containsExtents;
                    break;
                case "isextent":
                    bool containsExtentSolr = bool.Parse(propValue.ToLower());
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.isExtent = containsExtentSolr;
                    break;
                case "changetime":
                case "FileChangeTime":
                    // DateTime.Parse reads the text under the current culture, and ToUniversalTime
                    // treats a value of unspecified kind as local time before the Unix-time
                    // conversion.
                    var changeTime = System.DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.changeTime = Helpers.DateTimeToUnixTime(changeTime);
                    break;
                case "cachingtime":
                case "AccessTime":
                    var accessTime = System.DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.cachingTime = Helpers.DateTimeToUnixTime(accessTime);
                    break;
                case "cachestatus":
                case "STMode":
                    int cacheStatus = int.Parse(propValue.ToLower());
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.cacheStatus = cacheStatus;
                    break;
                case "extentnumber":
                case "ExtentNumber":
                    int extentNumber = int.Parse(propValue.ToLower());
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.extentNumber = extentNumber;
                    break;
                case "versiontime":
                case "VersionTime":
                    // versiontime arrives as a number and is stored as parsed, while vtimesec
                    // below is a date string converted in the same way as changetime.
                    long vTime = long.Parse(propValue.ToLower());
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.versionTime = vTime;
                    break;
                case "vtimesec":
                case "VtimeSec":
                    var vTimeSec = System.DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.nfsCacheInfo = resultItem.nfsCacheInfo ?? new NFSCacheInfo();
                    resultItem.nfsCacheInfo.vtimeSec = Helpers.DateTimeToUnixTime(vTimeSec);
                    break;
                // shareDetails is also created only on first use, and every share property of the
                // item writes into it.
                case "ispermissionsset":
                case "IsPermissionSet":
                    resultItem.shareDetails = resultItem.shareDetails ?? new ShareDetails();
                    resultItem.shareDetails.isPermissionSet = bool.Parse(propValue);
                    break;
                case "viewuserpermissions":
                case "viewgrouppermissions":
                case "edituserpermissions":
                case "editgrouppermissions":
                    // The names come from the node's child elements, one per child; a property
                    // with no children leaves shareDetails untouched.
                    if (childNode.HasChildNodes)
                    {
                        resultItem.shareDetails = resultItem.shareDetails ?? new ShareDetails();
                        resultItem.shareDetails.permissions = resultItem.shareDetails.permissions ?? new SharePermissions();
                        resultItem.shareDetails.permissions.allow = resultItem.shareDetails.permissions.allow ?? new ShareControl();
                        // The property name chooses both the target entity and the user/group
                        // flag; for example viewgrouppermissions fills allow.view.groups.
                        if (propName == "viewuserpermissions" || propName == "viewgrouppermissions")
                        {
                            PopulateViewShare(resultItem.shareDetails.permissions.allow, childNode, propName == "viewuserpermissions");
                        }
                        else
                        {
                            PopulateEditShare(resultItem.shareDetails.permissions.allow, childNode, propName == "edituserpermissions");
                        }
                    }
                    break;
                // These are the mixed-case forms of the previous case; for example
                // AllowEditGroupId fills allow.edit.groups.
                case "AllowViewUserId":
                case "AllowViewGroupId":
                case "AllowEditUserId":
                case "AllowEditGroupId":
                    if (childNode.HasChildNodes)
                    {
                        resultItem.shareDetails = resultItem.shareDetails ?? new ShareDetails();
                        resultItem.shareDetails.permissions = resultItem.shareDetails.permissions ?? new SharePermissions();
                        resultItem.shareDetails.permissions.allow = resultItem.shareDetails.permissions.allow ?? new ShareControl();
                        if (propName == "AllowViewUserId" || propName == "AllowViewGroupId")
                        {
                            PopulateViewShare(resultItem.shareDetails.permissions.allow, childNode, propName == "AllowViewUserId");
                        }
                        else
                        {
                            PopulateEditShare(resultItem.shareDetails.permissions.allow, childNode, propName == "AllowEditUserId");
                        }
                    }
                    break;
                case "denyviewgrouppermissions":
                case "denyviewuserpermissions":
                case "denyeditgrouppermissions":
                case "denyedituserpermissions":
                    if (childNode.HasChildNodes)
                    {
                        resultItem.shareDetails = resultItem.shareDetails ?? new ShareDetails();
                        resultItem.shareDetails.permissions = resultItem.shareDetails.permissions ?? new SharePermissions();
                        // Deny properties fill permissions.deny, which is created apart from
                        // permissions.allow.
                        resultItem.shareDetails.permissions.deny = resultItem.shareDetails.permissions.deny ?? new ShareControl();
                        if (propName == "denyviewuserpermissions" || propName == "denyviewgrouppermissions")
                        {
                            PopulateViewShare(resultItem.shareDetails.permissions.deny, childNode, propName == "denyviewuserpermissions");
                        }
                        else
                        {
                            PopulateEditShare(resultItem.shareDetails.permissions.deny, childNode, propName == "denyedituserpermissions");
                        }
                    }
                    break;
                // These are the mixed-case deny forms; for example DenyViewUserId fills
                // deny.view.users.
                case "DenyViewUserId":
                case "DenyViewGroupId":
                case "DenyEditUserId":
                case "DenyEditGroupId":
                    if (childNode.HasChildNodes)
                    {
                        resultItem.shareDetails = resultItem.shareDetails ?? new ShareDetails();
                        resultItem.shareDetails.permissions = resultItem.shareDetails.permissions ?? new SharePermissions();
                        resultItem.shareDetails.permissions.deny = resultItem.shareDetails.permissions.deny ?? new ShareControl();
                        if (propName == "DenyViewUserId" || propName == "DenyViewGroupId")
                        {
                            PopulateViewShare(resultItem.shareDetails.permissions.deny, childNode, propName == "DenyViewUserId");
                        }
                        else
                        {
                            PopulateEditShare(resultItem.shareDetails.permissions.deny, childNode, propName == "DenyEditUserId");
                        }
                    }
                    break;
                case "inheritfromparent":
                case "InheritFromParent":
                    resultItem.shareDetails = resultItem.shareDetails ?? new ShareDetails();
                    resultItem.shareDetails.permissions = resultItem.shareDetails.permissions ?? new SharePermissions();
                    // bool.Parse accepts true or false in any letter case and throws on anything
                    // else.
                    resultItem.shareDetails.permissions.inheritFromParent = bool.Parse(propValue);
                    break;
                default:
                    // Any unknown name goes to the base, and the base's return value becomes this
                    // method's result.
                    success = base.PopulateGeneralItems(childNode, propName, propValue, resultItem);
                    break;
            }

            return success;
        }

        /// <summary>
        /// Collects the InnerText of every child node into a new list and assigns it. A later
        /// property for the same slot therefore replaces an earlier list rather than extending it.
        /// </summary>
        protected void PopulateShareEntity(ShareEntity shareEntity, XmlNode childNode, bool user)
        {
            var users = new List<string>();
            foreach (XmlNode userNode in childNode.ChildNodes)
            {
                users.Add(userNode.InnerText);
            }

            // When user is true the names go into users; otherwise the same list goes into groups.
            if (user)
            {
                shareEntity.users = users;
            }
            else
            {
                shareEntity.groups = users;
            }
        }

        /// <summary>
        /// Creates the view entity on first use, then fills its users or its groups.
        /// </summary>
        protected void PopulateViewShare(ShareControl shareControl, XmlNode childNode, bool user)
        {
            shareControl.view = shareControl.view ?? new ShareEntity();
            PopulateShareEntity(shareControl.view, childNode, user);
        }

        /// <summary>
        /// Creates the edit entity on first use, then fills its users or its groups.
        /// </summary>
        protected void PopulateEditShare(ShareControl shareControl, XmlNode childNode, bool user)
        {
            shareControl.edit = shareControl.edit ?? new ShareEntity();
            PopulateShareEntity(shareControl.edit, childNode, user);
        }
    }
}
