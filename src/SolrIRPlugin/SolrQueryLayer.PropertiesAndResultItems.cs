/*
 * Turns the XML document nodes of a Solr response into result items, and sets paging and grouping
 * parameters on a query builder. PopulateResultItem walks each named, non-empty field of a
 * document node and hands it to all seven category populators in turn. Each populator returns
 * whether it recognised the name, and a name that none of them claim is stored as a custom
 * name-value property. All populators see every field and write to the same result item, so a name
 * claimed by several populators is written by each, and some populators read state that another
 * one set earlier. SetPagingParameters and SetGroupingParameters work apart from this and
 * translate the layer's paging values and grouping dictionary into builder rows, page, offset and
 * group.* parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SolrIRPlugin
{
    using Pelvevel.InfoRetrieval.Constants;
    using DM2ContentIndexingMsg;
    using DM2WebLib;
    using DM2WebLib.Utils;
    using org.apache.solr.SolrSharp;
    using org.apache.solr.SolrSharp.Configuration;
    using System.Text;
    using DM2ContentIndexingMsg.DM2ContentIndexingMsgUtil;
    using SolrIRPlugin.SolrQuery;
    using Pelvevel.Utils;
    using AppMsg;

    public partial class SolrQueryLayer : Pelvevel.InfoRetrieval.IQueryLayer
    {

        #region Properties

        public List<string> CustomFieldName
        {
            get
            {
                // Returns null instead of throwing when either the searcher or its schema is
                // missing, so callers must handle a null list.
                if (solrSearcher == null || solrSearcher.SolrSchema == null)
                {
                    return null;
                }
                else
                {
                    return this.solrSearcher.SolrSchema.CustomFields;
                }
            }

            set
            {
                // A null value, or a missing searcher or schema, makes the assignment a silent
                // no-op, so this setter can never reset the list to null.
                if (value != null && solrSearcher != null && solrSearcher.SolrSchema != null)
                {
                    solrSearcher.SolrSchema.CustomFields = value;
                }
            }
        }

        public bool GetSchemaUsingLuke { get; set; }

        public bool EnableJSONFacets { get; set; }

        #endregion

        /// <summary>
        /// Member method to populate result item properties
        /// </summary>
        /// <param name="node">XML node for a solr field property</param>
        /// <param name="resultItem">Result item to be populated for the property</param>
        protected virtual void PopulateResultItem(System.Xml.XmlNode node, GResultItem resultItem)
        {
            XmlNodeList propertiesListOfResult = node.ChildNodes;
            if (propertiesListOfResult != null)
            {
                foreach (XmlNode propertyNode in propertiesListOfResult)
                {
                    // Only children that carry a name attribute count as fields, as in Solr's XML
                    // response format (for example <str name="Subject">). Unnamed nodes are
                    // skipped.
                    if (propertyNode.Attributes.Count > 0 && propertyNode.Attributes["name"] != null)
                    {
                        string propName = propertyNode.Attributes["name"].Value;
                        if (!string.IsNullOrEmpty(propName))
                        {
                            // InnerText joins all descendant text, so for an array field this
                            // value is its items run together with no separator.
                            // ReadMultiValueNode is used where a separator is needed.
                            string propValue = propertyNode.InnerText;
                            // Fields whose text is empty are dropped here, so no populator and no
                            // custom property ever sees an empty value.
                            if (!string.IsNullOrEmpty(propValue))
                            {
                                // The populators are combined with |= rather than ||, so each one
                                // runs for every field even after an earlier one has claimed it. A
                                // name handled by two populators, such as ModifiedTime or conv, is
                                // written to both destinations. Order matters too:
                                // PopulateEMailItems creates appSpecific, and the stub and state
                                // cases of PopulateGeneralItems dereference it.
                                bool propPopulated = PopulateEMailItems(propertyNode, propName, propValue, resultItem);
                                propPopulated |= PopulateGeneralItems(propertyNode, propName, propValue, resultItem);
                                propPopulated |= PopulateFileSystemItems(propertyNode, propName, propValue, resultItem);
                                propPopulated |= PopulateTagItems(propertyNode, propName, propValue, resultItem);
                                propPopulated |= PopulateADItems(propertyNode, propName, propValue, resultItem);
                                propPopulated |= PopulateD365Items(propertyNode, propName, propValue, resultItem);
                                propPopulated |= PopulateTeamsItems(propertyNode, propName, propValue, resultItem);

                                //Victoria archiver use turboguid as the uniqueidentifier
                                if (resultItem.appType == (int)Pelvevel.InfoRetrieval.Constants.CvApplicationTypes.CV_VICTORIA_ARCHIVER && string.IsNullOrEmpty(resultItem.turboGuid))
                                {
                                    // This check runs after every field, so it takes effect once
                                    // both the app type and documentId are known. If atyp arrives
                                    // before contentid, turboGuid stays empty and is retried on
                                    // each later field until contentid fills documentId. A later
                                    // cvturboguid field still overwrites it.
                                    resultItem.turboGuid = resultItem.documentId;
                                }

                                //By default any unknown property gets populated as part of the metadata for the item
                                if (!propPopulated)
                                {
                                    // Reached only when every populator returned false for this
                                    // name.
                                    PopulateCustomItems(propertyNode, propName, propValue, resultItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate any items not defined by the content indexing schema as result item custom properties
        /// </summary>
        /// <param name="childNode">XML node for a solr field property</param>
        /// <param name="propName">Name of the field/property</param>
        /// <param name="propValue">Value of the field/property</param>
        /// <param name="resultItem">Result item to be populated for the property</param>
        protected virtual void PopulateCustomItems(System.Xml.XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            NameValueMap nameValue = null;

            // Three groups of names get special handling. Every other name falls to the default
            // case, which keeps both the concatenated text and the per-child values.
            switch (propName)
            {
                case "emailmtm": //Convert mail modified time (in string format) to epoch time as part of query results
                    nameValue = new NameValueMap();
                    nameValue.name = GetClientFieldName(propName);
                    // DateTime.Parse throws FormatException on unparsable text, and the exception
                    // propagates out of PopulateResultItem. The parsed time is converted to UTC
                    // and then to a Unix time stored as a string.
                    DateTime mtime = DateTime.Parse(propValue);
                    DateTime mtimeUTC = mtime.ToUniversalTime();
                    nameValue.value = Pelvevel.Utils.Helpers.DateTimeToUnixTime(mtimeUTC).ToString();
                    break;
                case "custom_extent_size": //Corner case - For Extent attribute created via core index picked as is via import and prefixed by custom_
                // The prefixed and plain names both map to the fixed client name EXTENT_SIZE
                // instead of going through GetClientFieldName. LINK_TARGET below follows the same
                // pattern.
                case "ExtentSize":
                    nameValue = new NameValueMap();
                    nameValue.name = "EXTENT_SIZE";
                    nameValue.value = propValue;
                    break;
                case "custom_link_target": //Corner case - For Extent attribute created via core index picked as is via import and prefixed by custom_
                case "LinkTarget":
                    nameValue = new NameValueMap();
                    nameValue.name = "LINK_TARGET";
                    nameValue.value = propValue;
                    break;
                default:
                    nameValue = new NameValueMap();
                    nameValue.name = GetClientFieldName(propName);
                    nameValue.value = propValue;
                    // A text-only node still has one text child, so this branch runs for single
                    // values too. <str name="x">abc</str> gives value "abc" and values ["abc"].
                    // <arr name="x"><str>a</str><str>b</str></arr> gives value "ab" and values
                    // ["a","b"].
                    if (childNode.HasChildNodes)
                    {
                        if (nameValue.values == null)
                        {
                            nameValue.values = new List<string>();
                        }

                        foreach (XmlNode valueNode in childNode.ChildNodes)
                        {
                            nameValue.values.Add(valueNode.InnerText);
                        }
                    }
                    break;
            }

            if (nameValue != null)
            {
                // These containers are created even when the filter below drops the entry, so an
                // item can end with an empty custom property list rather than null.
                if (resultItem.customProperties == null)
                {
                    resultItem.customProperties = new NameValueMaps();
                }

                if (resultItem.customProperties.nameValues == null)
                {
                    resultItem.customProperties.nameValues = new List<NameValueMap>();
                }

                // With ReturnOnlyDynamicProps set, only names absent from the Solr schema are
                // kept. The test uses the raw Solr name, not the client name stored in the map.
                if (!this.ReturnOnlyDynamicProps || IsDynamicProperty(propName))
                {
                    resultItem.customProperties.nameValues.Add(nameValue);
                }
            }
        }

        /// <summary>
        /// Check if given field name is defined as part of the static/dynamic Solr Schema
        /// </summary>
        /// <param name="propName">Name of the field</param>
        /// <returns>True if the field does not exit in the Solr Schema</returns>
        protected bool IsDynamicProperty(string propName)
        {
            // Dereferences solrSearcher and its schema without null checks, so a loaded schema is
            // required. A name counts as dynamic only when it matches neither a declared field nor
            // any dynamic-field pattern; the strict flag passed is false.
            return solrSearcher.SolrSchema.GetSolrField(propName) == null && solrSearcher.SolrSchema.GetMatchingSolrDynamicField(propName, false) == null;
        }

        /// <summary>
        /// Creates list of child nodes and store it as comma separated list
        /// </summary>
        /// <param name="node">Node might contain multiple child nodes</param>
        /// <returns>Comma separated list of child nodes</returns>
        protected string ReadMultiValueNode(XmlNode node)
        {
            string multiValueData = string.Empty;
            if (node.HasChildNodes)
            {
                List<string> multiValueItems = new List<string>();
                foreach (System.Xml.XmlNode childNode in node.ChildNodes)
                {
                    multiValueItems.Add(childNode.InnerText);
                }

                // Children "a", "b" and "c" become "a ; b ; c". A node holding plain text has a
                // single text child and returns that text unchanged.
                multiValueData = String.Join(" ; ", multiValueItems);
            }
            else
            {
                multiValueData = node.InnerText;
            }

            return multiValueData;
        }

        /// <summary>
        /// Populate email specific properties from xml node
        /// </summary>
        /// <param name="childNode">XML node for a solr field property</param>
        /// <param name="propName">Name of the field/property</param>
        /// <param name="propValue">Value of the field/property</param>
        /// <param name="resultItem">Result item to be populated for the property</param>
        protected virtual bool PopulateEMailItems(System.Xml.XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool propPopulated = true;
            // This runs for every field of every item before the switch, so each result item
            // leaves PopulateResultItem with appSpecific and eMail objects, even when it is not
            // mail. PopulateGeneralItems relies on appSpecific existing.
            if (resultItem.appSpecific == null)
            {
                resultItem.appSpecific = new GAppSpecificResult();
            }
            if (resultItem.appSpecific.eMail == null)
            {
                resultItem.appSpecific.eMail = new GEMailResult();
                // A new eMail object starts at normal importance, which an Importance or
                // msgimportance field later replaces.
                resultItem.appSpecific.eMail.importance = (int)globals_def.cimapiPriority.CIMAPI_PRIO_NORMAL;
            }

            switch (propName)
            {
                //Case specific for popupalting owner information
                case "cvownerdisp":
                // Each case pairs a short index field name with its longer form, so either naming
                // fills the same member.
                case "OwnerName":
                    resultItem.appSpecific.eMail.mailBox = propValue;
                    break;
                case "cvowner":
                case "OwnerId":
                    resultItem.appSpecific.eMail.owner = propValue;
                    break;
                case "ObjectEntryId":
                case "objectEntryId":
                    resultItem.appSpecific.eMail.entryId = propValue;
                    break;
                case "ReceivedTime":
                    // ReceivedTime writes the item-level modifiedTime, not an eMail member. It
                    // therefore competes with mtm and ModifiedTime in PopulateGeneralItems, and
                    // whichever field comes later in the node wins.
                    DateTime recvdTimeDT = DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.modifiedTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(recvdTimeDT);
                    break;
                case "msgmodifiedtime": //Convert mail modified time (in string format) to epoch time as part of query results
                case "ModifiedTime":
                    // PopulateGeneralItems also matches ModifiedTime, so that name fills both
                    // msgModifiedTime here and the item's modifiedTime there.
                    DateTime mmtimeDT = DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.appSpecific.eMail.msgModifiedTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(mmtimeDT);
                    break;
                case "conv": //Populated what is has been matched
                case "Subject":
                    {
                        // PopulateGeneralItems also matches conv and writes the same text to
                        // fileName. When an hlVal attribute is present, it supplies the
                        // highlighted form for subjectHTML; otherwise subjectHTML repeats the
                        // plain subject.
                        resultItem.appSpecific.eMail.subject = propValue;
                        string subjectHTML = propValue;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            subjectHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.subjectHTML = subjectHTML;
                    }
                    break;
                case "hasattach":  //DEPRECATED: Use hasAnyAttach attribute Populated if attachment condition is specified in the search expression.
                case "HasAttachment":
                    // Only a case-insensitive "true" sets the HasAttach flag. The raw text is
                    // stored in hasAttach whatever it is.
                    if (propValue != null && propValue.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                    {
                        resultItem.appSpecific.eMail.specialFlag = "HasAttach";
                    }
                    resultItem.appSpecific.eMail.hasAttach = propValue;
                    break;
                case "hasAnyAttach": //Populated if attachment condition is not specified in the search expression.
                case "HasAnyAttachment":
                    resultItem.appSpecific.eMail.hasAnyAttach = Pelvevel.InfoRetrieval.Utils.Helper.ConvertValToBoolean(propValue);
                    break;
                case "Lnks":
                case "lnks":
                    resultItem.appSpecific.eMail.links = propValue;
                    break;
                case "lnkows":
                    resultItem.appSpecific.eMail.linkOwners = propValue;
                    break;
                case "atto":
                    resultItem.appSpecific.eMail.attachedTo = propValue;
                    break;
                case "atts": //Get all attachments in the mail
                case "Attachment":
                    // Multi-valued attachment lists are flattened by ReadMultiValueNode into one "
                    // ; "-separated string.
                    resultItem.appSpecific.eMail.attachments = ReadMultiValueNode(childNode);
                    break;
                case "todisp":
                case "ToDisplay":
                    {
                        // The plain to value is the joined list, while toHTML takes the whole
                        // hlVal attribute instead when one is present. The same pattern repeats
                        // for cc, bcc and the SMTP address fields.
                        string txtData = ReadMultiValueNode(childNode);
                        resultItem.appSpecific.eMail.to = txtData;
                        string txtHTML = txtData;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            txtHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.toHTML = txtHTML;
                    }
                    break;
                case "fromdisp"://Start : EMail client fields
                case "FromDisplay":
                    {
                        resultItem.appSpecific.eMail.from = propValue;
                        string txtHTML = propValue;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            txtHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.fromHTML = txtHTML;
                    }
                    break;
                case "ccdisp":
                case "CCDisplay":
                    {
                        string txtData = ReadMultiValueNode(childNode);
                        resultItem.appSpecific.eMail.cc = txtData;
                        string txtHTML = txtData;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            txtHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.ccHTML = txtHTML;
                    }
                    break;
                case "bccdisp":
                case "BccDisplay":
                case "bccdisp_admin":
                // Four names, including the admin and compliance variants, all fill bcc. When more
                // than one is present, the last one processed wins.
                case "BccComplianceDisp":
                    {
                        string txtData = ReadMultiValueNode(childNode);
                        resultItem.appSpecific.eMail.bcc = txtData;
                        string txtHTML = txtData;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            txtHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.bccHTML = txtHTML;
                    }
                    break;
                case "tosmtp":
                case "ToSMTP":
                    {
                        string txtData = ReadMultiValueNode(childNode);
                        resultItem.appSpecific.eMail.smtpTo = txtData;
                        string txtHTML = txtData;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            txtHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.smtpToHTML = txtHTML;
                    }
                    break;
                case "fmsmtp":
                case "FromSMTP":
                    resultItem.appSpecific.eMail.smtpFrom = propValue;
                    string fmkkHTML = propValue;
                    if (childNode.Attributes["hlVal"] != null)
                    {
                        fmkkHTML = childNode.Attributes["hlVal"].InnerText;
                    }
                    resultItem.appSpecific.eMail.smtpFromHTML = fmkkHTML;
                    break;
                case "ccsmtp":
                case "CCSMTP":
                    {
                        string txtData = ReadMultiValueNode(childNode);
                        resultItem.appSpecific.eMail.smtpCC = txtData;
                        string txtHTML = txtData;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            txtHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.smtpCCHTML = txtHTML;
                    }
                    break;
                case "bcsmtp":
                case "BccSMTP":
                    {
                        // The chained assignment stores the joined text in smtpBCC and also seeds
                        // the local that becomes the HTML form.
                        string bcsmtp = resultItem.appSpecific.eMail.smtpBCC = ReadMultiValueNode(childNode);
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            bcsmtp = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.appSpecific.eMail.smtpBCCHTML = bcsmtp;
                    }
                    break; //End: EMail client fields
                case "attname":
                    resultItem.appSpecific.eMail.attachmentName = propValue;
                    break;
                case "msgflags"://Start : Optional Compliance related fields
                case "MessageFlags":
                    // Convert.ToInt32 throws FormatException on non-numeric text, which abandons
                    // the rest of the item in PopulateResultItem. The other Convert.ToInt32 cases
                    // in this switch behave the same way.
                    resultItem.appSpecific.eMail.messageFlags = Convert.ToInt32(propValue);
                    break;
                case "xheader":
                case "XHeader":
                    resultItem.appSpecific.eMail.header = propValue;
                    break;
                case "conv_topic":
                case "ConversationTopic":
                    resultItem.appSpecific.eMail.convtopic = propValue;
                    break;
                case "conv_index":
                case "ConversationIndex":
                    resultItem.appSpecific.eMail.convid = propValue;
                    break;
                case "msgcategory":
                case "Category":
                    resultItem.appSpecific.eMail.category = propValue;
                    break;
                case "msgimportance":
                case "Importance":
                    resultItem.appSpecific.eMail.importance = Convert.ToInt32(propValue);
                    break;
                case "msgsensitivity":
                case "Sensitivity":
                    resultItem.appSpecific.eMail.sensitivity = Convert.ToInt32(propValue);
                    break;
                case "msgpriority":
                case "Priority":
                    resultItem.appSpecific.eMail.priority = Convert.ToInt32(propValue);
                    break;
                case "type":
                    resultItem.appSpecific.eMail.emailType = Convert.ToInt32(propValue);
                    break;
                case "groupcount":
                    resultItem.appSpecific.eMail.groupCount = Convert.ToInt32(propValue);
                    break;
                case "srcAppGUID":
                case "ApplicationGUID":
                    resultItem.appSpecific.eMail.srcAppGUID = propValue;
                    break;
                case "migrated":
                case "IsMigrated":
                    // Convert.ToBoolean accepts only "True" or "False", in any case, so a value
                    // such as "1" throws.
                    resultItem.appSpecific.eMail.migrated = Convert.ToBoolean(propValue);
                    break;
                case "mbxPropertyType":
                case "MailBoxPropertyType":
                    resultItem.appSpecific.eMail.mbxPropertyType = Convert.ToInt32(propValue);
                    break;
                case "dataGUID":
                case "DataGUID":
                    resultItem.appSpecific.eMail.dataGUID = propValue;
                    break;
                case "importStatus":
                case "ImportStatus":
                    resultItem.appSpecific.eMail.importStatus = Convert.ToInt32(propValue);
                    break;
                case "CMStatus":
                    resultItem.appSpecific.eMail.cmstatus = Convert.ToInt32(propValue);
                    break;
                case "cvretentiontags":
                case "RetentionTags":
                    string tagId = ReadMultiValueNode(childNode);
                    // With the GET_TAG_INFO extended parameter set, the tag text is resolved
                    // through ExchangeRetentionTagUtil; otherwise only the raw text is kept as
                    // tagId. A multi-valued field arrives as one " ; "-joined string either way.
                    if (IsExtendedSearchParameterSet(ExtendedParams.GET_TAG_INFO, false))
                    {
                        resultItem.appSpecific.eMail.retentionTag = ExchangeRetentionTagUtil.GetTagInfo(tagId);
                    }
                    else
                    {
                        resultItem.appSpecific.eMail.retentionTag = new RetentionTagInfo { tagId = tagId };
                    }
                    break; //End: Optional Compliance related fields
                default:
                    // Returning false tells PopulateResultItem that this populator did not claim
                    // the name.
                    propPopulated = false;
                    break;
            }
            return propPopulated;
        }

        /// <summary>
        /// Populate feilsystem specific properties from xml node
        /// </summary>
        /// <param name="childNode">XML node for a solr field property</param>
        /// <param name="propName">Name of the field/property</param>
        /// <param name="propValue">Value of the field/property</param>
        /// <param name="resultItem">Result item to be populated for the property</param>
        protected virtual bool PopulateFileSystemItems(System.Xml.XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            // Claims no field, so file-system fields go to the other populators or to custom
            // properties unless an override handles them.
            return false;
        }

        /// <summary>
        /// Populate general specific properties from xml node
        /// </summary>
        /// <param name="childNode">XML node for a solr field property</param>
        /// <param name="propName">Name of the field/property</param>
        /// <param name="propValue">Value of the field/property</param>
        /// <param name="resultItem">Result item to be populated for the property</param>
        protected virtual bool PopulateGeneralItems(System.Xml.XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool propPopulated = true;
            switch (propName)
            {
                case "location":
                case "Location":
                    {
                        // Expects "lat,lon". For example, "12.5,-7.25" gives latitude "12.5" and
                        // longitude "-7.25", both kept as strings. Any other number of commas
                        // leaves geoLocation unchanged.
                        string[] geoCoordinates = propValue.Split(',');
                        if (null != geoCoordinates && geoCoordinates.Length == 2)
                        {
                            resultItem.geoLocation = new GeoLocation
                            {
                                latitude = geoCoordinates[0],
                                longitude = geoCoordinates[1]
                            };
                        }
                        break;
                    }
                case "isduplicate":
                    // Any count above zero marks the item as a duplicate. "0" or a negative number
                    // clears the mark, and non-numeric text throws.
                    resultItem.isDuplicate = Convert.ToInt32(propValue) > 0 ? true : false;
                    break;
                case "uniquehash":
                    resultItem.itemHash = propValue;
                    break;
                case "cvturboguid":
                case "CVTurboGUID":
                    resultItem.turboGuid = propValue;
                    break;
                case "contentid":
                    resultItem.documentId = propValue;
                    // The content ID serves both as the document ID and as the input to
                    // GetViewSourceURL. It is also the value PopulateResultItem copies into
                    // turboGuid for the archiver app type.
                    resultItem.viewsourceurl = GetViewSourceURL(propValue);
                    break;
                case "parentguid":
                case "ParentGUID":
                    resultItem.parentGuid = propValue;
                    break;
                case "tranclentid":
                case "TransactionClientId":
                    resultItem.tranClientID = Convert.ToInt32(propValue);
                    break;
                case "ticks":
                case "Ticks":
                    resultItem.ticks = Convert.ToInt64(propValue);
                    break;
                case "atyp":
                case "AppType":
                    resultItem.appType = Convert.ToInt32(propValue);
                    break;
                case "apid":
                case "ApplicationId":
                    resultItem.appId = Convert.ToInt32(propValue);
                    break;
                case "ccn":
                case "CommcellNumber":
                    resultItem.commcellNo = Convert.ToInt32(propValue);
                    break;
                case "clid":
                case "ClientId":
                    resultItem.clientId = Convert.ToInt32(propValue);
                    // The client name is looked up as soon as the ID is read, once per clientId
                    // field.
                    resultItem.clientName = ClientNameUtil.getClientName((uint)resultItem.clientId);
                    break;
                case "szkb":
                case "Size":
                    resultItem.sizeKB = Convert.ToInt64(propValue);
                    break;
                case "mtm":
                case "ModifiedTime":
                    DateTime modifiedTimeDT = DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.modifiedTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(modifiedTimeDT);
                    break;
                case "AccessTime":
                case "accesstime":
                    DateTime accessTimeDT;
                    // Unlike the other date fields, an unparsable access time is skipped through
                    // TryParse instead of throwing.
                    if (DateTime.TryParse(propValue, out accessTimeDT))
                    {
                        resultItem.accessTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(accessTimeDT.ToUniversalTime());
                    }
                    break;
                case "jid":
                case "JobId":
                    resultItem.jobId = Convert.ToInt64(propValue);
                    break;
                case "cijid":
                case "CIJobId":
                    resultItem.ciJobId = Convert.ToInt64(propValue);
                    break;
                case "BackupStartTime":
                case "bktm":
                    DateTime backupStartTimeDT = DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.backupTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(backupStartTimeDT);
                    break;
                case "BackupEndTime":
                case "cvbkpendtm":
                    DateTime backupEndTimeDT = DateTime.Parse(propValue).ToUniversalTime();
                    resultItem.backupEndTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(backupEndTimeDT);
                    break;
                case "afid":
                case "AchiveFileId":
                    resultItem.aFileId = Convert.ToInt64(propValue);
                    break;
                case "extafid":
                    // afid and extafid both write aFileId, and afof and extafof both write
                    // aFileOffset. When both forms are present, the one processed later in the
                    // node wins.
                    resultItem.aFileId = Convert.ToInt64(propValue);
                    break;
                case "extafof":
                    resultItem.aFileOffset = Convert.ToInt64(propValue);
                    break;
                case "afof":
                case "ArchiveFileOffset":
                    resultItem.aFileOffset = Convert.ToInt64(propValue);
                    break;
                case "afln":
                    resultItem.aFileLength = Convert.ToInt64(propValue);
                    break;
                case "errno":
                case "ErrorNumber":
                    resultItem.pushError = propValue;
                    break;
                case "rank":
                    resultItem.rank = Convert.ToDouble(propValue);
                    break;
                case "body":
                    resultItem.dynTeaser = propValue;
                    break;
                case "url":
                case "FilePath":
                case "Url":
                    resultItem.filePath = propValue;
                    // Uses whatever appType holds at this point, which reflects an atyp or AppType
                    // field only if that field came earlier in the node. getPaths rewrites
                    // providerName through its ref argument, and that result replaces the stored
                    // path.
                    if (Utilities.isSharePointTypeIDA(resultItem.appType))
                    {
                        string providerName = propValue;
                        string spsUrl = string.Empty;
                        Helpers.getPaths(ref providerName, ref spsUrl);
                        resultItem.filePath = providerName;
                        logger.DebugLvl("PopulateGeneralItems", 10, string.Format("File Path evaluated: {0}", resultItem.filePath));
                    }
                    break;
                case "filefolder":
                case "folder":
                case "FolderPath":
                case "Folder":
                case "FolderName":
                    // Turns a "UNC-NT_" prefix back into a UNC root: "UNC-NT_srv\share" becomes
                    // "\\srv\share", and a value containing '/' gets "//" instead. Replace acts on
                    // every occurrence, not only the prefix.
                    if (propValue.StartsWith("UNC-NT_"))
                    {
                        string replace = "\\\\";
                        if (propValue.Contains("/"))
                        {
                            replace = "//";
                        }
                        propValue = propValue.Replace("UNC-NT_", replace);
                    }
                    resultItem.folderPath = propValue;
                    string folderPathHTML = propValue;
                    if (childNode.Attributes["hlVal"] != null)
                    {
                        folderPathHTML = childNode.Attributes["hlVal"].InnerText;
                    }
                    resultItem.folderPathHTML = folderPathHTML;
                    break;
                case "contenttype":
                case "ContentType":
                    resultItem.MIMEType = propValue;
                    break;
                case "cvreadacls":
                case "ReadAccessSID":
                    // ACL fields have no result-item member of their own. They are added to
                    // customProperties under the fixed name FILE_READACLS and then claimed, so
                    // PopulateCustomItems does not add them again.
                    if (string.IsNullOrEmpty(propValue)) { break; } //Skip blank ACLs
                    if (resultItem.customProperties == null)
                    {
                        resultItem.customProperties = new NameValueMaps();
                    }
                    if (resultItem.customProperties.nameValues == null)
                    {
                        resultItem.customProperties.nameValues = new List<NameValueMap>();
                    }
                    NameValueMap nameValue = new NameValueMap();
                    nameValue.name = "FILE_READACLS";
                    // Replace changes every X in the string; for example, "X123;X456" becomes
                    // "-123;-456".
                    nameValue.value = propValue.Replace("X", "-"); //Replace all prefix X of each ACL (legacy commserve were sid prefixed by X)
                    resultItem.customProperties.nameValues.Add(nameValue);
                    break;
                case "cvdenyacls":
                case "DenyReadExecuteSID":
                    if (string.IsNullOrEmpty(propValue)) { break; } //Skip blank ACLs
                    if (resultItem.customProperties == null)
                    {
                        resultItem.customProperties = new NameValueMaps();
                    }
                    if (resultItem.customProperties.nameValues == null)
                    {
                        resultItem.customProperties.nameValues = new List<NameValueMap>();
                    }
                    NameValueMap nameValue1 = new NameValueMap();
                    nameValue1.name = "FILE_DENYACLS";
                    // Same treatment as the read ACLs, stored under FILE_DENYACLS.
                    nameValue1.value = propValue.Replace("X", "-"); //Replace all prefix X of each ACL (legacy commcell were sid prefixed by X)
                    resultItem.customProperties.nameValues.Add(nameValue1);
                    break;
                case "docvector":
                    resultItem.docVector = propValue;
                    break;
                case "cvex": //Entity to which item is part of (e.g. Team/Group Library for MS O365
                    resultItem.entity = propValue;
                    break;
                case "conv":
                case "FileName":
                    {
                        // conv also reaches PopulateEMailItems, so the same text lands both in
                        // fileName here and in the mail subject there.
                        resultItem.fileName = propValue;
                        string fileNameHTML = propValue;
                        if (childNode.Attributes["hlVal"] != null)
                        {
                            fileNameHTML = childNode.Attributes["hlVal"].InnerText;
                        }
                        resultItem.fileNameHTML = fileNameHTML;
                        break;
                    }
                case "thumbnailimage":
                    resultItem.thumbnail = propValue;
                    break;
                case "datatype":
                case "DocumentType":
                    {
                        int val = 1;
                        // Int32.TryParse always assigns its out argument, so the initial 1 is
                        // overwritten and unparsable text yields 0.
                        Int32.TryParse(propValue, out val);
                        resultItem.dataType = val;
                        break;
                    }
                case "cvstub":
                case "IsStub":
                    {
                        int val = 0;
                        Int32.TryParse(propValue, out val);
                        // appSpecific is dereferenced without a check. It exists only because
                        // PopulateEMailItems, which runs earlier for the same field, creates it.
                        if (resultItem.appSpecific.appSpecificFlags == null)
                        {
                            resultItem.appSpecific.appSpecificFlags = new AppSpecificItemFlags();
                        }
                        resultItem.appSpecific.appSpecificFlags.stub = val > 0 ? true : false;
                        break;
                    }
                case "cistate":
                case "ItemState":
                    {
                        int val = 0;
                        Int32.TryParse(propValue, out val);
                        if (resultItem.appSpecific.appSpecificFlags == null)
                        {
                            resultItem.appSpecific.appSpecificFlags = new AppSpecificItemFlags();
                        }
                        // Three specific state codes mark the item as deleted. Any other value,
                        // including unparsable text (read as 0), clears the flag.
                        resultItem.appSpecific.appSpecificFlags.deleted = (val == 3334 || val == 3335 || val == 3333) ? true : false;
                        break;
                    }
                case "cvrefcopyguid":
                    resultItem.refcopyClientGuid = propValue;
                    resultItem.refcopyClientName = ClientNameUtil.getClientName(resultItem.refcopyClientGuid);
                    break;
                case "cvrefcopyatyp":
                    {
                        int val = 0;
                        Int32.TryParse(propValue, out val);
                        resultItem.refcopyAppType = val;
                        break;
                    }
                case "cloudid":
                    {
                        int val = 0;
                        Int32.TryParse(propValue, out val);
                        resultItem.cloudId = val;
                        break;
                    }
                case "itemAddedTime": // Item added time as DNX Int format CoreIndex
                    {
                        int val = 0;
                        Int32.TryParse(propValue, out val);
                        resultItem.itemAddedTime = val;
                        break;
                    }
                case "dateadded":
                case "DateAdded":
                    {
                        // These two dates go to Unix time as parsed, without the ToUniversalTime
                        // step that the other dates take.
                        DateTime dateAdded = DateTime.Parse(propValue);
                        resultItem.dateAdded = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dateAdded);
                        break;
                    }
                case "DateDeleted":
                case "datedeleted":
                    {
                        DateTime dateDeleted = DateTime.Parse(propValue);
                        resultItem.dateDeleted = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dateDeleted);
                        break;
                    }
                case "roc":
                    // roc and fcount are claimed and dropped, which keeps them out of the custom
                    // properties.
                    break;
                case "fcount":
                    break;
                default:
                    propPopulated = false;
                    break;
            }
            return propPopulated;
        }

        /// <summary>
        /// Populate tag specific properties from xml node
        /// </summary>
        /// <param name="childNode">XML node for a solr field property</param>
        /// <param name="propName">Name of the field/property</param>
        /// <param name="propValue">Value of the field/property</param>
        /// <param name="resultItem">Result item to be populated for the property</param>
        protected virtual bool PopulateTagItems(System.Xml.XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            bool propPopulated = true;
            // Every item gets a tags object, even when it has no tag fields.
            if (resultItem.tags == null)
            {
                resultItem.tags = new GTags();
            }

            switch (propName)
            {
                case "tagGuid":
                    //Tags are defined to be provided as multiValues
                    if (childNode.HasChildNodes && ExtendedSearchParameters.ContainsKey(ExtendedParams.FILTER_TAG_SEARCH.ToString()))
                    {
                        List<string> tagList = this.ExtendedSearchParameters[ExtendedParams.FILTER_TAG_SEARCH.ToString()];

                        if (tagList != null && tagList.Any())
                        {
                            // Each child's text is a tag ID. It is kept only if it is in the
                            // filter list and TagNameUtil returns a non-blank full name. For
                            // example, children t1, t2 and t3 with filter [t1, t3], and no name
                            // for t3, give the single tag t1. The lookups run lazily when ToList
                            // materialises the query.
                            var nodes = childNode.ChildNodes.Cast<System.Xml.XmlNode>().Select(node => new { node = node, tagId = node.InnerText })
                                                 .Select(a => new { a, tagName = TagNameUtil.GetFullName(a.tagId) })
                                                 .Where(a => tagList.Contains(a.a.tagId) && !string.IsNullOrWhiteSpace(a.tagName))
                                                 .Select(a => new DM2ContentIndexingMsg.GTag { id = a.a.tagId, name = a.tagName });
                            if (nodes != null)
                            {
                                // Replaces any tag list set by an earlier tag field.
                                resultItem.tags.tag = nodes.ToList<DM2ContentIndexingMsg.GTag>();
                            }
                        }
                    }
                    break;
                case "tagusers": //Populate User associated with Tag and Tag info in the same child property
                    if (!string.IsNullOrEmpty(propValue))
                    {
                        // Expects "user/tag" pairs separated by ';'. For example, "u1/t1;u2/t2"
                        // yields two tags: userId u1 with id t1, and userId u2 with id t2. An
                        // entry without exactly one '/' is skipped.
                        string[] tags = propValue.Split(';');
                        if (null != tags && tags.Length > 0)
                        {
                            // Replaces any tags already set, including those from tagGuid, so
                            // whichever tag field comes later in the node wins.
                            resultItem.tags.tag = new List<DM2ContentIndexingMsg.GTag>();
                            foreach (string propVal in tags)
                            {
                                GTag tagInfo = new GTag();
                                if (propVal != null)
                                {
                                    string[] multiProps = propVal.Split('/');
                                    if (multiProps != null && multiProps.Length > 0)
                                    {
                                        if (multiProps.Length == 2)
                                        {
                                            tagInfo.userId = multiProps[0];
                                            tagInfo.id = multiProps[1];
                                            resultItem.tags.tag.Add(tagInfo);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    propPopulated = false;
                    break;
            }
            return propPopulated;
        }


        /// <summary>
        /// Translates a page size and an absolute offset into the builder's rows, page and offset.
        /// The builder's Offset is left untouched unless a branch below sets it.
        /// </summary>
        protected void SetPagingParameters(DM2SolrQueryBuilder queryBuilder, uint pagesize, ulong offset)
        {
            if (offset < 0)
            {
                offset = 0;
            }
            // With CustomPageSize on, the raw offset is passed through and the page is pinned to
            // 1, so the builder pages by offset alone.
            if (CustomPageSize)
            {
                queryBuilder.CustomPaging = true;
                queryBuilder.Rows = (int)pagesize;
                queryBuilder.Page = 1;
                queryBuilder.Offset = (int)offset;//queried only when CustomPageSize is enabled
            }
            else if (pagesize > 0)
            {
                queryBuilder.Rows = (int)pagesize;
                // Integer division picks the page that holds the offset: a page size of 10 with
                // offset 25 gives page 25/10+1 = 3.
                queryBuilder.Page = (int)offset / (int)pagesize + 1;

                // Offset is also set when offset-1 is not a multiple of the page size. Offset 25
                // gives 24 % 10 = 4, so Offset = 25 is sent. Offset 21 gives 20 % 10 = 0, and
                // offset 0 skips the test, so only rows and page go out in those cases.
                if (offset > 0 && (((int)offset - 1) % (int)pagesize > 0))
                {
                    queryBuilder.Offset = (int)offset;//queried only when offset is in the middle of page
                }
            }
            else
            {
                if (pagesize < 0) { pagesize = 0; }
                if (offset < 0) { offset = 0; }

                // With a page size of 0, rows is 0 and the raw offset is used as both the page
                // number and the offset.
                queryBuilder.Rows = (int)pagesize;
                queryBuilder.Page = (int)offset;
                queryBuilder.Offset = (int)offset;
            }
        }

        //Should be overridden in derived classes
        protected virtual void SetGroupingParameters(DM2SolrQueryBuilder queryBuilder)
        {
            // Grouping stays off unless the dictionary has at least one entry. Once it is on,
            // GROUP_RESULTS_BY is read through the indexer without a presence check.
            if (GroupingParameter != null && GroupingParameter.Count > 0)
            {
                queryBuilder.AddSearchParameter("group", "true");
                // The client field name is mapped to its Solr name before it is used as
                // group.field.
                queryBuilder.AddSearchParameter("group.field", GetDefaultSolrFieldName(this.GroupingParameter["GROUP_RESULTS_BY"]));
                queryBuilder.AddSearchParameter("group.ngroups", "true"); //Forcefully defining as we will always need number of groups found

                // Each optional key below is passed to Solr as given, with no checking of its
                // value.
                if (GroupingParameter.TryGetValue("GROUP_FLAT_RESULTS", out string groupMain))
                {
                    queryBuilder.AddSearchParameter("group.main", groupMain);
                }

                if (GroupingParameter.TryGetValue("GROUP_FACETS", out string groupFacet))
                {
                    queryBuilder.AddSearchParameter("group.facet", groupFacet);
                }

                if (GroupingParameter.TryGetValue("GROUP_LIMIT", out string groupLimit))
                {
                    queryBuilder.AddSearchParameter("group.limit", groupLimit);
                }

                if (GroupingParameter.TryGetValue("GROUP_MIN_COUNT", out string groupMincount))
                {
                    queryBuilder.AddSearchParameter("group.mincount", groupMincount);
                }

                if (GroupingParameter.TryGetValue("SORT_GROUPS_BY", out string groupBy))
                {
                    string groupSort = string.Empty;
                    // A comma list is rebuilt field by field. "name asc, size desc" is split on
                    // commas, each part is trimmed at the start and split on a space, and the
                    // result is "<mapped name> asc,<mapped size> desc", with each field mapped by
                    // GetSortingFieldName. Parts that are not exactly two words are dropped.
                    if (groupBy.Contains(','))
                    {
                        string[] tokenizedGroupSort = groupBy.Split(',');
                        StringBuilder sb = new StringBuilder();
                        foreach (var currGroup in tokenizedGroupSort)
                        {
                            string[] tokenizedGroup = currGroup.TrimStart().Split(' ');
                            if (tokenizedGroup.Length == 2)
                            {
                                if (sb.Length > 0) { sb.Append(","); }
                                sb.AppendFormat("{0} {1}", GetSortingFieldName(queryBuilder, tokenizedGroup[0]), tokenizedGroup[1]);
                            }
                        }
                        groupSort = sb.ToString();
                    }
                    else
                    {
                        // A single field takes its order from SORT_ORDER_GROUPS_BY, joined with
                        // '+'. For example, field size with order desc gives "<mapped size>+desc".
                        // Without that key, the mapped field is sent alone.
                        groupSort = GetSortingFieldName(queryBuilder, groupBy);
                        if (GroupingParameter.TryGetValue("SORT_ORDER_GROUPS_BY", out string sortorder))
                        {
                            groupSort += "+" + sortorder;
                        }
                    }

                    queryBuilder.AddSearchParameter("group.sort", groupSort);
                }

            }
        }
    }
}
