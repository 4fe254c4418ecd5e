/*
 * Turns Azure AD search results read from Solr into typed result items, and supplies the field
 * mappings, index handler types and commit parameters that the shared query layer asks for through
 * its overrides. Each result property arrives as a name, a string value and its XML node.
 * PopulateADItems fills the fields common to every object, then routes any other name by the
 * item's object type to one of nine per-kind populators. Every populator first makes sure the
 * appSpecific, azureADItem and commonData chain exists and attaches its own sub-object, so they
 * can run in any order on the same item. Routing reads objType as already stored on the item, so
 * the ObjectType property needs to be processed before the kind-specific names can reach the right
 * populator.
 */
using DM2ContentIndexingMsg;
using IdxMetadataMsg;
using Newtonsoft.Json;
using SolrIRPlugin.SolrQuery;
using System;
using System.Collections.Generic;
using System.Xml;

namespace SolrIRPlugin
{
    /// <summary>
    /// Azure AD form of the common Solr query layer: it overrides the schema, property-population,
    /// handler-type and extra-parameter hooks, and it builds its own field map in the constructor.
    /// </summary>
    public class SolrQueryLayerAzureAD : SolrQueryLayerCommon
    {
        /// <summary>
        /// Answers true on every call, so any base-class code that branches on this hook treats
        /// this layer as using the v2 schema.
        /// </summary>
        protected override bool Isv2schema()
        {
            return true;
        }

        /// <summary>
        /// Fills one property of an Azure AD result item and reports whether it was recognised.
        /// Names shared by all object kinds go straight into commonData. Any other name goes to the
        /// per-kind populators chosen by the objType already on the item. On the METADATA path the
        /// result is true only if some populator knew the name. On every other path, including an
        /// objType that matches no case, the method returns true whether or not the name was used.
        /// </summary>
        protected override bool PopulateADItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            // Starts as true: common names and every single-kind path report handled, and only the
            // METADATA branch can turn it false.
            var dataHandled = true;

            // Builds the appSpecific and azureADItem containers only when they are missing, so the
            // first property of a fresh item has somewhere to go and later calls reuse what is
            // there.
            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new IdxMetadataMsg.AzureADDataV2();

            var azureADItem = resultItem.appSpecific.azureADItem;
            // commonData is created and attached before the switch, so even an item whose
            // properties all fall to the default branch ends up with an empty commonData object.
            var commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            azureADItem.commonData = commonData;

            switch (propName)
            {
                case "ObjectType":
                    // The integer is cast to the enum without a range check, so an unlisted number
                    // is stored as is. A non-numeric string makes Convert.ToInt32 throw a
                    // FormatException, and a null string gives 0. The value stored here decides
                    // how every later kind-specific name of this item is routed.
                    resultItem.appSpecific.azureADItem.objType = (AzureADObjectType)Convert.ToInt32(propValue);
                    break;

                // AzureAD generic properties
                case "ADId":
                    // ADId fills commonData.id; the SKU populator keeps its own SkuId in a
                    // separate id field on subscribedSKUData.
                    commonData.id = propValue;
                    break;
                case "DisplayName":
                    commonData.displayName = propValue;
                    break;
                case "SourceDeletedTime":
                    //convert to unix epoch time seconds
                    DateTime dt = DateTime.Parse(propValue);
                    // DateTime.Parse uses the current culture and throws on null or unparseable
                    // text. ToUniversalTime treats a value with no offset (Unspecified kind) as
                    // local time, so it is shifted by the server's zone before the epoch
                    // conversion. Text carrying an offset or Z is parsed to local time and
                    // converted back, so it keeps its stated instant.
                    dt = dt.ToUniversalTime();
                    commonData.deletedTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dt);
                    break;
                case "Mail":
                    commonData.mail = propValue;
                    break;
                case "MailNickName":
                    commonData.mailNickName = propValue;
                    break;
                case "Flags":
                    // Flags is cast from its integer form in the same way as ObjectType, with no
                    // check that the bits match defined members.
                    commonData.flags = (AzureADFlags)Convert.ToInt32(propValue);
                    break;

                default:
                    // azureADItem always exists here because it was created at the top of the
                    // method. A METADATA item is not tied to one kind, so the name is offered to
                    // every populator.
                    if (resultItem?.appSpecific?.azureADItem?.objType == AzureADObjectType.METADATA)
                    {
                        // The first result is assigned and the rest are combined with the
                        // non-short-circuit |=, so every populator runs even after one has claimed
                        // the name. A name shared by several kinds fills each of them. For
                        // example, City sets both tenantData.city and userData.city, and
                        // Description sets groupData, dirRolesData and dirRoleTemplateData. Each
                        // populator attaches its sub-object before matching, so a METADATA item
                        // carries all nine sub-objects once any non-common name has passed
                        // through.
                        dataHandled = PopulateAzureADTenantData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADUserData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADGroupData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADDomainData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADApplicationData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADServicePrincipalData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADDirectoryRolesData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADDirRoleTemplateData(childNode, propName, propValue, resultItem);
                        dataHandled |= PopulateAzureADSubscribedSKUData(childNode, propName, propValue, resultItem);
                    }
                    else
                    {
                        // For a single-kind item only the matching populator runs, and its return
                        // value is dropped, so dataHandled stays true. The other eight sub-objects
                        // are then set to null on every such call. This also discards anything
                        // attached to them earlier for this item, for instance while objType still
                        // held another value.
                        switch (resultItem?.appSpecific?.azureADItem?.objType)
                        {
                            // Each case keeps the sub-object of its own kind and clears exactly
                            // the eight it does not own; the tenant case keeps tenantData.
                            case AzureADObjectType.TENANT:
                                PopulateAzureADTenantData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.USER:
                                // The user case keeps userData and clears the eight others,
                                // including tenantData, even though user and tenant share names
                                // such as City and BusinessPhones.
                                PopulateAzureADUserData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.GROUP:
                                // The group case keeps groupData; group shares Description with
                                // the directory role kinds and Members with dirRolesData, and both
                                // of those are cleared here.
                                PopulateAzureADGroupData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.DOMAIN:
                                PopulateAzureADDomainData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.APPLICATION:
                                PopulateAzureADApplicationData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.SERVICE_PRINCIPLE:
                                PopulateAzureADServicePrincipalData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.DIRECTORY_ROLES:
                                PopulateAzureADDirectoryRolesData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.DIRECTORY_ROLE_TEMPLATE:
                                PopulateAzureADDirRoleTemplateData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.subscribedSKUData = null;
                                break;
                            case AzureADObjectType.SUBSCRIBED_SKU:
                                PopulateAzureADSubscribedSKUData(childNode, propName, propValue, resultItem);
                                resultItem.appSpecific.azureADItem.groupData = null;
                                resultItem.appSpecific.azureADItem.tenantData = null;
                                resultItem.appSpecific.azureADItem.userData = null;
                                resultItem.appSpecific.azureADItem.applicationData = null;
                                resultItem.appSpecific.azureADItem.servicePrincipalData = null;
                                resultItem.appSpecific.azureADItem.domainData = null;
                                resultItem.appSpecific.azureADItem.dirRolesData = null;
                                resultItem.appSpecific.azureADItem.dirRoleTemplateData = null;
                                break;
                        }
                    }

                    // Leaves the default branch with dataHandled still true, unless the METADATA
                    // path found no populator that knew the name.
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Maps user properties onto userData and returns false only for names it does not list.
        /// PopulateADItems relies on that result to combine the populators on the METADATA path.
        /// </summary>
        protected virtual bool PopulateAzureADUserData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            // Repeats the container set-up from PopulateADItems, so this method also works when
            // called on its own without the common pass having run first.
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            // Reuses the userData left by earlier properties of the same item, so fields
            // accumulate across calls; a new object is made only on the first call.
            var userData = resultItem.appSpecific.azureADItem.userData ?? new AzureADUserData();
            azureADItem.userData = userData;
            switch (propName)
            {
                case "SourceType":
                    // SourceType is cast from an integer without a range check; the group
                    // populator reads the same name into groupData.
                    userData.sourceType = (AzureADSourceType)Convert.ToInt32(propValue);
                    break;
                case "AccountEnabled":
                    // Convert.ToBoolean accepts only true or false text, in any letter case, and
                    // gives false for null; other text such as 1 throws a FormatException.
                    userData.accountEnabled = Convert.ToBoolean(propValue);
                    break;
                case "CompanyName":
                    userData.companyName = propValue;
                    break;
                case "Department":
                    userData.department = propValue;
                    break;
                case "GivenName":
                    userData.givenName = propValue;
                    break;
                case "JobTitle":
                    userData.jobTitle = propValue;
                    break;
                case "MobilePhone":
                    userData.mobilePhone = propValue;
                    break;
                case "OfficeLocation":
                    userData.officeLocation = propValue;
                    break;
                case "Surname":
                    userData.surName = propValue;
                    break;
                case "UserPrincipalName":
                    userData.userPrincipalName = propValue;
                    break;
                case "UserType":
                    userData.userType = propValue;
                    break;
                case "ProxyAddresses":
                    // Multi-valued properties are read from the XML node through
                    // ReadMultiValueNode rather than from propValue, so childNode must be the node
                    // that holds the values.
                    userData.proxyAddresses = ReadMultiValueNode(childNode);
                    break;
                case "BusinessPhones":
                    userData.businessPhones = ReadMultiValueNode(childNode);
                    break;
                case "City":
                    userData.city = propValue;
                    break;
                case "Country":
                    userData.country = propValue;
                    break;
                case "PostalCode":
                    userData.postalCode = propValue;
                    break;
                case "State":
                    userData.state = propValue;
                    break;
                case "StreetAddress":
                    userData.streetAddress = propValue;
                    break;
                case "OwnedObjects":
                    userData.ownedObjects = ReadMultiValueNode(childNode);
                    break;

                default:
                    // An unknown name leaves userData attached but unchanged and reports false.
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Maps group properties onto groupData, which is attached before matching like in the
        /// other populators. SourceType, ProxyAddresses, Description, CreatedDateTime and Members
        /// also appear in other populators, so on the METADATA path they land in more than one
        /// sub-object.
        /// </summary>
        protected virtual bool PopulateAzureADGroupData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var groupData = resultItem.appSpecific.azureADItem.groupData ?? new AzureADGroupData();
            azureADItem.groupData = groupData;
            switch (propName)
            {
                case "SourceType":
                    groupData.sourceType = (AzureADSourceType)Convert.ToInt32(propValue);
                    break;
                case "CreatedDateTime":
                    //convert to unix epoch time seconds
                    DateTime dt = DateTime.Parse(propValue);
                    // Same parse, convert-to-UTC, then epoch conversion as SourceDeletedTime, with
                    // the same exceptions on null or malformed text.
                    dt = dt.ToUniversalTime();
                    groupData.createdDateTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dt);
                    break;
                case "Description":
                    groupData.description = propValue;
                    break;
                case "GroupTypes":
                    groupData.groupTypes = ReadMultiValueNode(childNode);
                    break;
                case "MailEnabled":
                    groupData.mailEnabled = Convert.ToBoolean(propValue);
                    break;
                case "Visibility":
                    groupData.visibility = propValue;
                    break;
                case "Members":
                    // The Members property is stored in the field named users.
                    groupData.users = ReadMultiValueNode(childNode);
                    break;
                case "ProxyAddresses":
                    groupData.proxyAddresses = ReadMultiValueNode(childNode);
                    break;

                default:
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Maps tenant properties onto tenantData. Every value except DirSyncEnabled and the
        /// multi-valued lists is kept as the raw string. This includes CompanyLastDirSyncTime,
        /// which, unlike the created and deleted times elsewhere, is not converted to epoch
        /// seconds.
        /// </summary>
        protected virtual bool PopulateAzureADTenantData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var tenantData = resultItem.appSpecific.azureADItem.tenantData ?? new AzureADTenantData();
            azureADItem.tenantData = tenantData;
            switch (propName)
            {
                case "CompanyLastDirSyncTime":
                    tenantData.lastDirSyncTime = propValue;
                    break;
                case "CountryLetterCode":
                    tenantData.countryLetterCode = propValue;
                    break;
                case "DirSyncEnabled":
                    tenantData.dirSyncEnabled = Convert.ToBoolean(propValue);
                    break;
                case "MarketingNotifyMails":
                    tenantData.mktNotificationMails = ReadMultiValueNode(childNode);
                    break;
                case "TenantObjectType":
                    // TenantObjectType goes into tenantData.objectType and has no effect on
                    // routing, which reads azureADItem.objType set from ObjectType.
                    tenantData.objectType = propValue;
                    break;
                case "PreferredLanguage":
                    tenantData.preferredLanguage = propValue;
                    break;
                case "SecurityNotifyMails":
                    tenantData.secNotificationMails = ReadMultiValueNode(childNode);
                    break;
                case "SecurityNotifyPhones":
                    tenantData.secNotificationPhones = ReadMultiValueNode(childNode);
                    break;
                case "TechNotifyMails":
                    tenantData.techNotificationMails = ReadMultiValueNode(childNode);
                    break;
                case "TelephoneNr":
                    tenantData.telephoneNr = propValue;
                    break;
                case "BusinessPhones":
                    tenantData.businessPhones = ReadMultiValueNode(childNode);
                    break;
                case "City":
                    tenantData.city = propValue;
                    break;
                case "Country":
                    tenantData.country = propValue;
                    break;
                case "PostalCode":
                    tenantData.postalCode = propValue;
                    break;
                case "State":
                    tenantData.state = propValue;
                    break;
                case "StreetAddress":
                    // StreetAddress is stored in the field named street here, while userData keeps
                    // the same name in streetAddress.
                    tenantData.street = propValue;
                    break;

                default:
                    dataHandled = false;
                    break;
            }

            return dataHandled;
        }

        /// <summary>
        /// Maps domain properties onto domainData. The five Is flags go through Convert.ToBoolean,
        /// so any of them holding text other than true or false throws. The authentication type and
        /// availability status stay strings.
        /// </summary>
        protected virtual bool PopulateAzureADDomainData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var domainData = resultItem.appSpecific.azureADItem.domainData ?? new AzureADDomainData();
            azureADItem.domainData = domainData;
            switch (propName)
            {
                case "AuthenticationType":
                    domainData.authenticationType = propValue;
                    break;
                case "AvailabilityStatus":
                    domainData.availabilityStatus = propValue;
                    break;
                case "IsAdminManaged":
                    domainData.isAdminManaged = Convert.ToBoolean(propValue);
                    break;
                case "IsDefault":
                    domainData.isDefault = Convert.ToBoolean(propValue);
                    break;
                case "IsInitial":
                    domainData.isInitial = Convert.ToBoolean(propValue);
                    break;
                case "IsRoot":
                    domainData.isRoot = Convert.ToBoolean(propValue);
                    break;
                case "IsVerified":
                    domainData.isVerified = Convert.ToBoolean(propValue);
                    break;
                case "SupportedServices":
                    domainData.supportedServices = ReadMultiValueNode(childNode);
                    break;

                default:
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Maps application properties onto applicationData. AzureAppId, HomePageUrl and Tags are
        /// also read by the service principal populator, so on the METADATA path both sub-objects
        /// receive them.
        /// </summary>
        protected virtual bool PopulateAzureADApplicationData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var applicationData = resultItem.appSpecific.azureADItem.applicationData ?? new AzureADApplicationData();
            azureADItem.applicationData = applicationData;
            // A string switch compares ordinally and with case, so each label must match the
            // incoming property name exactly, character for character, or the name falls to the
            // default and returns false.
            switch (propName)
            {
                case "AzureAppId":
                    applicationData.applicationId = propValue;
                    break;
                case "CreatedDateTime":
                    //convert to unix epoch time seconds
                    DateTime dt = DateTime.Parse(propValue);
                    dt = dt.ToUniversalTime();
                    applicationData.createdDateTime = Pelvevel.Utils.Helpers.DateTimeToUnixTime(dt);
                    break;
                case "IdentifierUris":
                    applicationData.identifiierUris = ReadMultiValueNode(childNode);
                    break;
                case "RedirectUris":
                    applicationData.redirectUris = ReadMultiValueNode(childNode);
                    break;
                case "HomePageUrl":
                    applicationData.homePageUrl = propValue;
                    break;
                case "LogoutUrl":
                    applicationData.logoutUrl = propValue;
                    break;
                case "SuppportedAccountType":
                    applicationData.supportedTypes = propValue;
                    break;
                case "Tags":
                    applicationData.tags = ReadMultiValueNode(childNode);
                    break;

                default:
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Maps service principal properties onto servicePrincipalData. AccountEnabled is parsed as
        /// a boolean, the URL, name and tag lists come from the XML node, and the rest are stored
        /// as strings.
        /// </summary>
        protected virtual bool PopulateAzureADServicePrincipalData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var servicePrincipalData = resultItem.appSpecific.azureADItem.servicePrincipalData ?? new AzureADServicePrincipalData();
            azureADItem.servicePrincipalData = servicePrincipalData;
            switch (propName)
            {
                case "AzureAppId":
                    servicePrincipalData.applicationId = propValue;
                    break;
                case "AzureAppDisplayName":
                    servicePrincipalData.appDisplayName = propValue;
                    break;
                case "AccountEnabled":
                    servicePrincipalData.accountEnabled = Convert.ToBoolean(propValue);
                    break;
                case "AppOwnerOrgId":
                    servicePrincipalData.appOwnerOrgId = propValue;
                    break;
                case "HomePageUrl":
                    servicePrincipalData.homePageUrl = propValue;
                    break;
                case "ReplyUrls":
                    servicePrincipalData.replyUrls = ReadMultiValueNode(childNode);
                    break;
                case "PublisherName":
                    servicePrincipalData.publisherName = propValue;
                    break;
                case "ServicePrincipalNames":
                    servicePrincipalData.servicePrincipalNames = ReadMultiValueNode(childNode);
                    break;
                case "Tags":
                    servicePrincipalData.tags = ReadMultiValueNode(childNode);
                    break;

                default:
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Maps directory role properties onto dirRolesData and knows three names. Members is read
        /// as a list from the node, as in the group populator.
        /// </summary>
        protected virtual bool PopulateAzureADDirectoryRolesData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var dirRolesData = resultItem.appSpecific.azureADItem.dirRolesData ?? new AzureADDirectoryRolesData();
            azureADItem.dirRolesData = dirRolesData;
            switch (propName)
            {
                case "RoleTemplateId":
                    dirRolesData.roleTemplateId = propValue;
                    break;
                case "Description":
                    dirRolesData.description = propValue;
                    break;
                case "Members":
                    dirRolesData.members = ReadMultiValueNode(childNode);
                    break;

                default:
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Handles a single name, Description. Every other name returns false after an empty
        /// dirRoleTemplateData has been attached.
        /// </summary>
        protected virtual bool PopulateAzureADDirRoleTemplateData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var dirRoleTemplateData = resultItem.appSpecific.azureADItem.dirRoleTemplateData ?? new AzureADDirRoleTemplateData();
            azureADItem.dirRoleTemplateData = dirRoleTemplateData;
            switch (propName)
            {
                case "Description":
                    dirRoleTemplateData.description = propValue;
                    break;

                default:
                    dataHandled = false;
                    break;
            }

            return dataHandled;
        }

        /// <summary>
        /// Maps subscribed SKU properties onto subscribedSKUData. CapabilityStatus is parsed as a
        /// boolean and ConsumedUnits as a 32-bit integer. Text outside those formats makes the call
        /// throw a FormatException, and a number beyond the Int32 range throws an
        /// OverflowException. PrepaidUnits and AppliesTo are kept as raw strings.
        /// </summary>
        protected virtual bool PopulateAzureADSubscribedSKUData(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            var dataHandled = true;

            resultItem.appSpecific = resultItem.appSpecific ?? new GAppSpecificResult();
            resultItem.appSpecific.azureADItem = resultItem.appSpecific.azureADItem ?? new AzureADDataV2();
            resultItem.appSpecific.azureADItem.commonData = resultItem.appSpecific.azureADItem.commonData ?? new AzureADCommonData();
            var azureADItem = resultItem.appSpecific.azureADItem;
            var subscribedSKUData = resultItem.appSpecific.azureADItem.subscribedSKUData ?? new AzureADSubscribedSKUData();
            azureADItem.subscribedSKUData = subscribedSKUData;
            switch (propName)
            {
                case "CapabilityStatus":
                    subscribedSKUData.capabilityStatus = Convert.ToBoolean(propValue);
                    break;
                case "ConsumedUnits":
                    // Convert.ToInt32 gives 0 for a null string, so a missing value reads as zero
                    // consumed units rather than failing.
                    subscribedSKUData.consumedUnits = Convert.ToInt32(propValue);
                    break;
                case "SkuId":
                    subscribedSKUData.id = propValue;
                    break;
                case "SkuPartNr":
                    subscribedSKUData.skuPartNr = propValue;
                    break;
                case "AppliesTo":
                    subscribedSKUData.appliesTo = propValue;
                    break;
                case "PrepaidUnits":
                    subscribedSKUData.prepaidUnits = propValue;
                    break;
                default:
                    dataHandled = false;
                    break;
            }
            return dataHandled;
        }

        /// <summary>
        /// Builds this layer's field mapping by combining five mapping sets, from the base
        /// content-store fields through the common AD fields to the Azure AD ones. The result is
        /// stored in the inherited PrivateIndexProfileMap.
        /// </summary>
        public SolrQueryLayerAzureAD()
        {
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonADFieldMapping(),
                SolrFieldMapping.GetContentStoreAzureADFieldMapping()
                );
        }

        /// <summary>
        /// Maps an operation to its Azure AD index type. Insert, Delete and Update each have their
        /// own type, and any other operation value gets Invalid, returned as an int.
        /// </summary>
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type)
        {
            int ret = (int)CVInfoStore.SolrIndexTypes.Invalid;
            switch (type)
            {
                case (SolrOperationType.Insert):
                    ret = (int)CVInfoStore.SolrIndexTypes.AzureADIndex;
                    break;
                case (SolrOperationType.Delete):
                    ret = (int)CVInfoStore.SolrIndexTypes.AzureADDelete;
                    break;
                case (SolrOperationType.Update):
                    ret = (int)CVInfoStore.SolrIndexTypes.AzureADUpdate;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Turns caller-supplied extra parameters into Solr search parameters. Commit entries are
        /// handled here, and every other entry is forwarded to the base implementation. A null
        /// sequence adds nothing.
        /// </summary>
        protected internal override void HandleExtraParameters(DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            bool bCommit = false;

            if (extraParams != null)
            {
                // Each entry is handled on its own, so several Commit entries each add their own
                // commit or softCommit parameter.
                foreach (KeyValuePair<string, string> param in extraParams)
                {
                    Pelvevel.InfoRetrieval.Constants.EdgeExtendedParams parameter = Pelvevel.InfoRetrieval.Constants.EdgeExtendedParams.Unknown;
                    // Keys are matched to enum member names, case-sensitively with this overload.
                    Enum.TryParse(param.Key, out parameter);

                    switch (parameter)
                    {
                        case Pelvevel.InfoRetrieval.Constants.EdgeExtendedParams.Commit:
                            // Boolean.TryParse sets bCommit on every Commit entry, to false when
                            // the text is not true or false, so the flag never carries over from
                            // an earlier entry. For example, the value True adds commit=true,
                            // while false, yes or an empty value add softCommit=true.
                            Boolean.TryParse(param.Value, out bCommit);
                            if (bCommit)
                            {
                                // true.ToString() gives True, and ToLower turns it into the text
                                // true sent as the parameter value.
                                queryBuilder.AddSearchParameter(QueryParameters.commit, true.ToString().ToLower());
                            }
                            else
                            {
                                queryBuilder.AddSearchParameter(QueryParameters.softCommit, true.ToString().ToLower());
                            }
                            break;
                        default:
                            // Parameters other than Commit are passed on to the base handler,
                            // one at a time.
                            base.HandleExtraParameters(queryBuilder, new[] { param });
                            break;
                    }
                }
            }
        }
    }
}
