/*
 * Adapts a Solr query layer to a download-center package catalog. On the query side, the overrides
 * shape a DM2SolrQueryBuilder: weighted qf boost fields, highlight snippet settings, a
 * relevance-first sort order, and facet requests, including a package-status facet built from
 * status codes and VALID_TO date ranges. On the result side, CreateDCSearchResponse reads a
 * DM2SolrSearchResults and makes one package per ungrouped record or per non-empty group;
 * PopulateResultItem fills package fields and PopulateResultGroupItem adds platform entries.
 * Highlight fragments are then matched to packages through their platform-mapping ids, so packages
 * and platforms must exist first, and facet counts are merged per client field name.
 * ExtendedSearchParameters supplies the deleted-only switch, vendor product facets and the
 * category and platform display orders, while selectedFacets is consumed and cleared while facets
 * are built.
 */
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using Pelvevel.InfoRetrieval.Utils;
using Pelvevel.Utils;
using DM2WebLib;
using Newtonsoft.Json;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Query.Highlights;
using org.apache.solr.SolrSharp.Results;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;

namespace SolrIRPlugin
{
    public class SolrQueryLayerDownloadCenter : SolrQueryLayer
    {
        /// <summary>
        /// Rebuilt from scratch by SetBoostingFields on every SetSearchBoostParameters call; its
        /// order matters because earlier entries receive higher qf weights.
        /// </summary>
        private List<string> boostingParameterList = new List<string>();
        /// <summary>
        /// Static, so the array is created once on first read and the same instance is shared by
        /// every instance of this class.
        /// </summary>
        private static string[] highlightFields;

        /// <summary>
        /// True only when the extended parameter exists and its value list holds an entry exactly
        /// equal to bool.TrueString ("True"); List.Contains is case-sensitive, so "true" does not
        /// count.
        /// </summary>
        public bool showDeletedPackagesOnly
        {
            get
            {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.SHOWDELETEDPACKAGESONLY.ToString()) && ExtendedSearchParameters[ExtendedParams.SHOWDELETEDPACKAGESONLY.ToString()].Contains(bool.TrueString))
                    return true;
                return false;
            }
        }

        public SolrQueryLayerDownloadCenter()
        {
            // Besides logging, the constructor sets a 9999 default facet count, turns off filter
            // exclusion for faceting and turns on escaping of special characters, all before any
            // query is built.
            logger.DebugLvl("SolrQueryLayerDownloadCenter::SolrQueryLayerDownloadCenter", 4, "Creating SolrQueryLayerDownloadCenter object");
            defaultFacetCount = 9999;
            excludeFiltersForFaceting = false;
            EscapeSpecialCharacters = true;
        }

        /// <summary>
        /// Fills boostingParameterList from the registry value, or with four fixed field names when
        /// that value is null or empty.
        /// </summary>
        private void SetBoostingFields()
        {
            string boostFieldList = dmConf.GetDownloadCenterBoostParamsFromRegistry();
            boostingParameterList.Clear();
            if (string.IsNullOrEmpty(boostFieldList))
            {
                logger.DebugLvl("SolrQueryLayerDownloadCenter::SetBoostingFields", 5, "Setting default boost parameters:[{0}, {1}, {2}]", "packagename", "platform", "productversion");
                boostingParameterList.Add("packagename");
                boostingParameterList.Add("packagedescription");
                boostingParameterList.Add("productversionname");
                boostingParameterList.Add("content");
            }
            else
            {
                logger.DebugLvl("SolrQueryLayerDownloadCenter::SetBoostingFields", 5, "Setting boost parameters from registry value:[{0}]", boostFieldList);
                try
                {
                    // Split keeps empty pieces and surrounding spaces, so "a,,b" yields three
                    // entries, and each piece is passed unchanged to GetDefaultSolrFieldName.
                    string[] boostingFields = boostFieldList.Split(',');
                    foreach (string field in boostingFields)
                    {
                        boostingParameterList.Add(GetDefaultSolrFieldName(field));
                    }
                }
                catch (Exception ex)
                {
                    // Entries added before an exception stay in the list, because it was cleared
                    // only once, before the loop.
                    logger.DebugLvl("SolrQueryLayerDownloadCenter::SetBoostingFields", 5, "Unable to read boost params from registry. No boosting will be applied. Exception msg:[{0}]", ex.Message);
                }
            }
        }

        protected override string[] HighlightingFields
        {
            get
            {
                // Lazily initialised; callers receive the shared array itself, not a copy, so
                // changes to its elements would be seen everywhere.
                if (highlightFields == null)
                {
                    highlightFields = new string[] { "PKG_NAME", "PKG_DESC_PLAIN_TEXT", "CATEGORY", "PLATFORM", "SUBCATEGORY", "PRODUCT_VERSION", "README_CONTENT" };
                }
                return highlightFields;
            }
        }

        /// <summary>
        /// Registers three fixed facets, then one more facet per value under the
        /// vendor-product-mapping extended parameter, each with null data.
        /// </summary>
        protected override void PopulateDefaultFacetFields()
        {
            SetFacetData("productversionname", null);
            SetFacetData("categoryname", null);
            SetFacetData("platformname", null);

            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.VENDORPRODUCTMAPPING.ToString()))
            {
                // Each mapped value is used directly as a facet field name; duplicates in the list
                // produce repeated SetFacetData calls for the same name.
                foreach (string productName in ExtendedSearchParameters[ExtendedParams.VENDORPRODUCTMAPPING.ToString()])
                {
                    SetFacetData(productName, null);
                }
            }
        }

        /// <summary>
        /// Builds the qf parameter with descending integer weights so the first field ranks
        /// highest.
        /// </summary>
        protected override void SetSearchBoostParameters(DM2SolrQueryBuilder queryBuilder)
        {
            SetBoostingFields();
            string bqSettings = string.Empty;
            //e.g. packageName^3 productVNumberName^2 platform
            for (int i = 0; i < boostingParameterList.Count; i++)
            {
                // Weight is Count - i. With the four defaults this gives "packagename^4
                // packagedescription^3 productversionname^2 content^1 ", and TrimEnd then drops
                // the trailing space. An empty list yields an empty qf value.
                bqSettings += string.Format("{0}^{1} ", boostingParameterList[i], boostingParameterList.Count - i);
            }
            bqSettings = bqSettings.TrimEnd();
            queryBuilder.AddSearchParameter("qf", bqSettings);
        }

        /// <summary>
        /// Builds the response from paging values in the builder and from Solr records; any
        /// exception is logged and the partly filled response is still returned.
        /// </summary>
        public override DM2ContentIndexingMsg.CVDownloadCenterResp CreateDCSearchResponse(DM2SolrQueryBuilder queryBuilder, DM2SolrSearchResults solrResults)
        {
            string methodName = "SolrQueryLayerDownloadCenter::CreateDCSearchResponse";

            //Populates response with DC specific results
            DM2ContentIndexingMsg.CVDownloadCenterResp response = new DM2ContentIndexingMsg.CVDownloadCenterResp();
            try
            {
                response.engineid = engineID;
                response.proccessingInfo = new DM2ContentIndexingMsg.GProcessingInfo();
                response.proccessingInfo.pageSize = queryBuilder.Rows;
                response.proccessingInfo.fromResultOffset = queryBuilder.Offset;
                response.proccessingInfo.queryString = queryBuilder.QueryUrl;
                response.proccessingInfo.totalHits = solrResults.TotalResults;
                // QueryTime is divided by 1000 as a float, so 250 becomes "0.25".
                response.proccessingInfo.timeTakenSeconds = (solrResults.QueryTime / 1000F).ToString();

                logger.Error(methodName, "Total number of download center search results:[{0}]", solrResults.TotalResults);
                // With zero hits searchResult stays null, but facets below are still filled.
                if (solrResults.TotalResults != 0)
                {
                    response.searchResult = new DM2ContentIndexingMsg.GDownloadCenterResultItems();
                    response.searchResult.packages = new List<AppMsg.DCPackage>();

                    // In grouped mode each non-empty group becomes one package, and every document
                    // in the group is merged into it. Scalar fields end with the last document's
                    // values, while each document can add a platform entry.
                    if (solrResults.IsGroupingEnabled)
                    {
                        //Group results
                        if (solrResults.GroupedRecords != null && solrResults.GroupedRecords.Count > 0)
                        {
                            int groupIndex = 0;
                            //Iterate in BFS order
                            foreach (XmlNodeList groupFieldLocalSearchResult in solrResults.GroupedRecords)
                            {
                                if (groupFieldLocalSearchResult != null && groupFieldLocalSearchResult.Count > 0)
                                {
                                    // The package is added to the list before it is filled, so a
                                    // later exception leaves it in the response partly populated.
                                    AppMsg.DCPackage package = new AppMsg.DCPackage();
                                    response.searchResult.packages.Add(package);
                                    //Iterate groupByValue sorted by primary Sort Predicate
                                    for (int docIndex = 0; docIndex < groupFieldLocalSearchResult.Count; docIndex++)
                                    {
                                        XmlNode groupFieldValueResult = groupFieldLocalSearchResult.Item(docIndex);
                                        if (groupFieldValueResult == null)
                                        {
                                            logger.DebugLvl(methodName, 5, "Result at groupIndex:[{0}], docIndex [{1}] found to be NULL.", groupIndex, docIndex);
                                            continue;
                                        }
                                        PopulateResultItem(groupFieldValueResult, package);
                                        PopulateResultGroupItem(groupFieldValueResult, package);
                                    }
                                }
                                else
                                {
                                    logger.DebugLvl(methodName, 5, "Result at groupIndex [{0}] found to be NULL.", groupIndex);
                                }
                                groupIndex++;
                            }
                        }
                        else
                        {
                            logger.DebugLvl(methodName, 5, "Result group found to be NULL.");
                        }
                    }
                    else
                    {
                        //Ungrouped results
                        for (int resultIndex = 0; resultIndex < solrResults.SearchRecords.Length; resultIndex++)
                        {
                            XmlNode resultNode = (XmlNode)solrResults.SearchRecords[resultIndex];
                            if (resultNode != null)
                            {
                                AppMsg.DCPackage package = new AppMsg.DCPackage();
                                response.searchResult.packages.Add(package);
                                PopulateResultItem(resultNode, package);
                                PopulateResultGroupItem(resultNode, package);
                            }
                        }
                    }

                    // Runs only after all packages and their platforms exist, because highlight
                    // records are matched to packages through platform-mapping ids.
                    if (solrResults.IsHighlightingEnabled)
                    {
                        PopulateHighlightingContext(solrResults.HighlightingRecords, response.searchResult.packages);
                    }
                }

                // Facet handling depends only on EnableFacetQuery and the presence of facet
                // results, not on the hit count.
                if (EnableFacetQuery && solrResults.SolrFacetResults != null)
                {
                    PopulateFacetResults(response, solrResults);
                }
            }
            catch (Exception ex)
            {
                logger.logException("SolrQueryLayerDownloadCenter::CreateDCSearchResponse", ex);
            }

            return response;
        }

        /// <summary>
        /// Reads each child element that has a non-empty name attribute and maps it by name onto
        /// the package. App and report fields go into locals first and are written together at the
        /// end, only if at least one of them appeared.
        /// </summary>
        void PopulateResultItem(XmlNode resultNode, AppMsg.DCPackage package)
        {
            string methodName = "SolrQueryLayerDownloadCenter::PopulateResultItem";
            XmlNodeList resultItemChildNodes = resultNode.ChildNodes;
            string resultAttributeName = String.Empty;
            string resultAttributeValue = string.Empty;

            //Variables to hold report data since we want to hold single reference to each
            int convertedInt = 0;
            bool hasReportData = false, hasMetadataData = false, includeTable = false, includeChart = false;
            string reportName = string.Empty, reportDescription = string.Empty, reportGuid = string.Empty, reportRevision = string.Empty, reportFormat = string.Empty;
            string whatsNew = string.Empty, commcGuid = string.Empty, developerId = string.Empty;
            AppMsg.AppCategory appCategory = default(AppMsg.AppCategory);
            // Starting values for the app and report block: a maximum release of 99, a maximum
            // service pack of 100 and certified true hold only when those fields are absent from
            // the record.
            int engineVersion = 0, minServicePack = 0, minRelease = 0, maxServicePack = 100, maxRelease = 99, intVal = 0;
            bool isCertified = true, pushToStoreClients = false;

            if (resultItemChildNodes != null)
            {
                foreach (XmlNode field in resultItemChildNodes)
                {
                    convertedInt = 0;

                    //Return package info
                    if (field.Attributes.Count > 0 && field.Attributes["name"] != null)
                    {
                        resultAttributeName = field.Attributes["name"].Value;
                        if (string.IsNullOrEmpty(resultAttributeName) == false)
                        {
                            resultAttributeValue = field.InnerText;
                            switch (resultAttributeName)
                            {
                                case "packageid":
                                    // On a failed parse the packageId keeps its previous value and
                                    // an error is logged.
                                    if (int.TryParse(resultAttributeValue, out convertedInt))
                                    {
                                        package.packageId = convertedInt;
                                    }
                                    else
                                    {
                                        logger.Error(methodName, "Package Id string value [{0}] did not evaluate to integer", resultAttributeValue);
                                    }
                                    break;
                                case "packagename":
                                    package.name = resultAttributeValue;
                                    break;
                                case "packagedescription":
                                    package.description = resultAttributeValue;
                                    break;
                                case "bollink":
                                    package.bolLink = resultAttributeValue;
                                    break;
                                case "validfrom":
                                case "validto":
                                    // DateTime.Parse throws on text it cannot read, which ends the
                                    // whole response build in CreateDCSearchResponse's catch. The
                                    // value goes to UTC before Helpers.DateTimeToUnixTime.
                                    DateTime tempDt = DateTime.Parse(resultAttributeValue);
                                    //what we store is the UTC time. we are supposed to show it to the user in local time
                                    convertedInt = Helpers.DateTimeToUnixTime(tempDt.ToUniversalTime());
                                    if (resultAttributeName.Equals("validfrom"))
                                    {
                                        package.validFrom = convertedInt;
                                    }
                                    else
                                    {
                                        package.validTo = convertedInt;
                                        // An expired validto only sets status 2 when no status has
                                        // been set yet, so the result depends on field order. If
                                        // packagestatus came first with a nonzero code, it stays.
                                        // If validto came first and set 2, a later packagestatus
                                        // replaces it only with EARLY_PREVIEW.
                                        if (package.status == 0 && convertedInt < Helpers.DateTimeToUnixTime(DateTime.Today))
                                        {
                                            package.status = 2;
                                        }
                                    }
                                    break;
                                case "category":
                                    // category and categoryid share one entity, created by
                                    // whichever appears first, so both orders fill the same
                                    // object.
                                    if (package.category == null)
                                    {
                                        package.category = new AppMsg.DCLookupEntity();
                                    }

                                    package.category.name = resultAttributeValue;
                                    break;
                                case "categoryid":
                                    if (package.category == null)
                                    {
                                        package.category = new AppMsg.DCLookupEntity();
                                    }

                                    // A non-numeric category id leaves the id unchanged, without
                                    // logging.
                                    if (int.TryParse(resultAttributeValue, out convertedInt))
                                    {
                                        package.category.id = convertedInt;
                                    }
                                    break;
                                case "subcategory":
                                    if (package.subCategory == null)
                                    {
                                        package.subCategory = new AppMsg.DCSubCategory();
                                    }

                                    package.subCategory.name = resultAttributeValue;
                                    break;
                                case "subcategoryid":
                                    if (package.subCategory == null)
                                    {
                                        package.subCategory = new AppMsg.DCSubCategory();
                                    }

                                    if (int.TryParse(resultAttributeValue, out convertedInt))
                                    {
                                        package.subCategory.id = convertedInt;
                                    }
                                    break;
                                case "product":
                                    package.product = new AppMsg.DCLookupEntity();
                                    package.product.name = resultAttributeValue;
                                    break;
                                case "productversion":
                                    package.productVersion = new AppMsg.DCLookupEntity();
                                    package.productVersion.name = resultAttributeValue;
                                    break;
                                case "recutnumber":
                                    package.recutNumber = new AppMsg.DCLookupEntity();
                                    package.recutNumber.name = resultAttributeValue;
                                    break;
                                case "vendor":
                                    package.vendor = new AppMsg.DCLookupEntity();
                                    package.vendor.name = resultAttributeValue;
                                    break;
                                case "softwareicon":
                                    package.packageIcon = resultAttributeValue;
                                    break;
                                case "itemrank":
                                    if (int.TryParse(resultAttributeValue, out convertedInt))
                                    {
                                        package.rank = convertedInt;
                                    }
                                    break;
                                case "priceweightage":
                                    if (int.TryParse(resultAttributeValue, out convertedInt))
                                    {
                                        package.priceWeightage = convertedInt;
                                    }
                                    break;
                                //Report data
                                case "reportname":
                                    // Every report or app field sets hasReportData, which decides
                                    // whether the customScriptDescription block is written after
                                    // the loop.
                                    hasReportData = true;
                                    reportName = resultAttributeValue;
                                    break;
                                case "reportdescription":
                                    hasReportData = true;
                                    reportDescription = resultAttributeValue;
                                    break;
                                case "reportguid":
                                    hasReportData = true;
                                    reportGuid = resultAttributeValue;
                                    break;
                                case "reportrevision":
                                    hasReportData = true;
                                    reportRevision = resultAttributeValue;
                                    break;
                                case "reportformat":
                                    hasReportData = true;
                                    reportFormat = resultAttributeValue;
                                    break;
                                case "includeTable":
                                    hasReportData = true;
                                    includeTable = Helper.ConvertValToBoolean(resultAttributeValue);
                                    break;
                                case "includeChart":
                                    hasReportData = true;
                                    includeChart = Helper.ConvertValToBoolean(resultAttributeValue);
                                    break;
                                case "minrelease":
                                    hasReportData = true;
                                    // int.TryParse writes 0 on failure, so an unreadable value
                                    // replaces the default. For example, maxrelease "abc" gives 0,
                                    // not 99.
                                    int.TryParse(resultAttributeValue, out minRelease);
                                    break;
                                case "minservicepack":
                                    hasReportData = true;
                                    int.TryParse(resultAttributeValue, out minServicePack);
                                    break;
                                case "maxrelease":
                                    hasReportData = true;
                                    int.TryParse(resultAttributeValue, out maxRelease);
                                    break;
                                case "maxservicepack":
                                    hasReportData = true;
                                    int.TryParse(resultAttributeValue, out maxServicePack);
                                    break;
                                case "whatsnew":
                                    hasReportData = true;
                                    whatsNew = resultAttributeValue;
                                    break;
                                case "appstorecategory":
                                    hasReportData = true;
                                    // A name that is not a member of AppCategory leaves
                                    // appCategory at its default value.
                                    Enum.TryParse<AppMsg.AppCategory>(resultAttributeValue, out appCategory);
                                    break;
                                case "commcellguid":
                                    hasReportData = true;
                                    commcGuid = resultAttributeValue;
                                    break;
                                case "developerid":
                                    hasReportData = true;
                                    developerId = resultAttributeValue;
                                    break;
                                case "engineversion":
                                    hasReportData = true;
                                    int.TryParse(resultAttributeValue, out engineVersion);
                                    break;
                                case "certified":
                                    hasReportData = true;
                                    // Any positive integer means true; "0" or text that is not a
                                    // number gives false. Only an absent field keeps the default
                                    // true.
                                    int.TryParse(resultAttributeValue, out intVal);
                                    isCertified = intVal > 0;
                                    break;
                                case "pushtostoreclients":
                                    hasReportData = true;
                                    int.TryParse(resultAttributeValue, out intVal);
                                    pushToStoreClients = intVal > 0;
                                    break;
                                case "visibleto":
                                    package.visibleTo = new List<AppMsg.DCUserEntity>();
                                    // The list is reset to empty before splitting on ';' with
                                    // empty entries removed, so "g1;;g2" yields two users and an
                                    // empty value leaves an empty list.
                                    string[] visibleTo = resultAttributeValue?.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (visibleTo == null || visibleTo.Length == 0)
                                    {
                                        break;
                                    }
                                    foreach (string userGuid in visibleTo)
                                    {
                                        package.visibleTo.Add(new AppMsg.DCUserEntity() { guid = userGuid });
                                    }
                                    break;
                                case "earlypreviewusers":
                                    package.earlyPreviewUsers = new List<AppMsg.DCUserEntity>();
                                    // Same rule as visibleto: the list is always replaced, and
                                    // empty segments are dropped.
                                    string[] users = resultAttributeValue?.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (users == null || users.Length == 0)
                                    {
                                        break;
                                    }
                                    foreach (string userGuid in users)
                                    {
                                        package.earlyPreviewUsers.Add(new AppMsg.DCUserEntity() { guid = userGuid });
                                    }
                                    break;
                                case "packagestatus":
                                    // An unparseable value becomes 0. The code is stored only if
                                    // no status is set yet or if it is EARLY_PREVIEW, which may
                                    // replace the 2 set for an expired validto.
                                    int.TryParse(resultAttributeValue, out convertedInt);
                                    if (package.status == 0 || convertedInt == (int)AppMsg.DCPackageStatus.EARLY_PREVIEW)
                                    {
                                        package.status = convertedInt;
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Existing containers are reused, but every property of customScriptDescription is
                // overwritten, including defaults for fields the record lacked.
                if (hasReportData)
                {
                    if (package.extraPropContainer == null)
                    {
                        package.extraPropContainer = new AppMsg.DCProperties();
                    }
                    if (package.extraPropContainer.customScriptDescription == null)
                    {
                        package.extraPropContainer.customScriptDescription = new AppMsg.CustomScriptDescription();
                    }

                    package.extraPropContainer.customScriptDescription.reportName = reportName;
                    package.extraPropContainer.customScriptDescription.description = reportDescription;
                    package.extraPropContainer.customScriptDescription.guid = reportGuid;
                    package.extraPropContainer.customScriptDescription.revision = reportRevision;
                    package.extraPropContainer.customScriptDescription.format = reportFormat;
                    package.extraPropContainer.customScriptDescription.includeChart = includeChart;
                    package.extraPropContainer.customScriptDescription.includeTable = includeTable;
                    package.extraPropContainer.customScriptDescription.whatsNew = whatsNew;
                    package.extraPropContainer.customScriptDescription.appCategory = appCategory;
                    package.extraPropContainer.customScriptDescription.commCellGUID = commcGuid;
                    package.extraPropContainer.customScriptDescription.developerID = developerId;
                    package.extraPropContainer.customScriptDescription.engineVersion = engineVersion;

                    package.extraPropContainer.customScriptDescription.minCommCellVersion = new AppMsg.CommCellVersionInfo();
                    package.extraPropContainer.customScriptDescription.minCommCellVersion.releaseID = minRelease;
                    package.extraPropContainer.customScriptDescription.minCommCellVersion.servicePack = minServicePack;

                    package.extraPropContainer.customScriptDescription.maxCommCellVersion = new AppMsg.CommCellVersionInfo();
                    package.extraPropContainer.customScriptDescription.maxCommCellVersion.releaseID = maxRelease;
                    package.extraPropContainer.customScriptDescription.maxCommCellVersion.servicePack = maxServicePack;

                    package.extraPropContainer.customScriptDescription.certified = isCertified;
                    package.extraPropContainer.customScriptDescription.pushToStoreClients = pushToStoreClients;
                }
            }
        }

        /// <summary>
        /// Builds one platform entry from the same record fields, and only when the record has an
        /// arr element named platform. The entry joins package.platforms when the platform field is
        /// read; later fields still fill it because the list holds the same object.
        /// </summary>
        void PopulateResultGroupItem(XmlNode resultNode, AppMsg.DCPackage package)
        {
            string resultAttributeValue = string.Empty, resultAttributeName = string.Empty;
            int integerVal = 0;
            long longVal = 0;

            XmlNodeList resultItemChildNodes = resultNode.ChildNodes;

            if (resultItemChildNodes != null && resultItemChildNodes.Count > 0)
            {
                // XPath on direct children; a record without that arr gets no platform, leaving
                // package.platforms null if nothing created it earlier.
                if (org.apache.solr.SolrSharp.Configuration.SolrSearcher.GetXmlNode(resultNode, string.Format("arr[@name='{0}']", "platform")) != null)
                {
                    if (package.platforms == null)
                    {
                        package.platforms = new List<AppMsg.DCPlatform>();
                    }
                    AppMsg.DCPlatform platform = new AppMsg.DCPlatform();
                    foreach (XmlNode field in resultItemChildNodes)
                    {
                        if (field.Attributes.Count > 0 && field.Attributes["name"] != null)
                        {
                            resultAttributeName = field.Attributes["name"].Value;
                            if (string.IsNullOrEmpty(resultAttributeName) == false)
                            {
                                resultAttributeValue = field.InnerText;
                                switch (resultAttributeName)
                                {
                                    case "platform":
                                        // For an arr element, InnerText joins the text of all its
                                        // values without a separator, so several platform values
                                        // would merge into one name.
                                        platform.name = resultAttributeValue;
                                        package.platforms.Add(platform);
                                        break;
                                    case "platformid":
                                        if (Int32.TryParse(resultAttributeValue, out integerVal))
                                        {
                                            platform.id = integerVal;
                                        }
                                        else
                                        {
                                            // A bad platform id leaves platform.id unset, but the
                                            // platform is still kept.
                                            logger.DebugLvl("SolrQueryLayerDownloadCenter::PopulateResultGroupItem", 1, "Unable to parse platformID:[{0}]", resultAttributeValue);
                                        }
                                        break;
                                    case "packageplatformmappingid":
                                        if (Int32.TryParse(resultAttributeValue, out integerVal))
                                        {
                                            platform.pkgPlatformMapId = integerVal;
                                        }
                                        else
                                        {
                                            logger.DebugLvl("SolrQueryLayerDownloadCenter::PopulateResultGroupItem", 1, "Unable to parse packagePlatformMapID:[{0}]", resultAttributeValue);
                                        }
                                        break;
                                    case "packagelocation":
                                        platform.location = resultAttributeValue;
                                        break;
                                    case "readmelocation":
                                        platform.readMeLocation = resultAttributeValue;
                                        break;
                                    case "downloadtype":
                                        platform.downloadType = new AppMsg.DCLookupEntity();
                                        platform.downloadType.name = resultAttributeValue;
                                        break;
                                    case "installpreference":
                                        if (Int32.TryParse(resultAttributeValue, out integerVal))
                                        {
                                            platform.downloadAction = integerVal;
                                        }
                                        break;
                                    case "serverid":
                                        if (Int32.TryParse(resultAttributeValue, out integerVal))
                                        {
                                            // A parsed server id always gets a new repository
                                            // object.
                                            platform.pkgRepository = new AppMsg.DCPackageRepository();
                                            platform.pkgRepository.repositoryId = integerVal;
                                        }
                                        break;
                                    case "packagesize":
                                        if (Int64.TryParse(resultAttributeValue, out longVal))
                                        {
                                            platform.size = longVal;
                                        }
                                        break;
                                    case "packagechecksum":
                                        platform.checksum = resultAttributeValue;
                                        break;
                                }
                            }
                        }
                    }

                    // Reordering runs after every record. In grouped mode the growing platform
                    // list is re-sorted once per document, so the final order reflects the full
                    // list.
                    ReorderPlatformInSearchResult(package);
                }
                else
                {
                    logger.DebugLvl("SolrQueryLayerDownloadCenter::PopulateResultGroupItem", 1, string.Format("Platform not found in solr response"));
                }
            }
        }

        protected override void SetHighlightingParameters(DM2SolrQueryBuilder queryBuilder)
        {
            // The base settings apply first; afterwards only the description and readme fields are
            // changed, to five snippets with contiguous fragments merged.
            base.SetHighlightingParameters(queryBuilder);
            //Customize snippet count for content highlight
            HighlightParameter[] highlightParameters = queryBuilder.GetHighlightParameterCollection().HighlightParameters;
            for (int index = 0; index < highlightParameters.Length; index++)
            {
                string fieldName = highlightParameters[index].SolrField.Name;
                if (fieldName == "packagedescriptiontxt" || fieldName == "readmecontent")
                {
                    highlightParameters[index].Snippets = 5;
                    highlightParameters[index].MergeContiguous = true;
                }
            }
        }

        /// <summary>
        /// Highlight record ids are package-platform mapping ids. Fragments from the name,
        /// category, subcategory, product version and platform fields set HTML or internal names
        /// directly. Description and readme fragments are collected per package, de-duplicated, and
        /// joined after all records are read.
        /// </summary>
        void PopulateHighlightingContext(HighlightRecord[] highlightingRecords, List<AppMsg.DCPackage> packages)
        {
            if (highlightingRecords != null && highlightingRecords.Length > 0 && packages != null)
            {

                int ppmId; //Key
                string fieldName, highlightFragment;
                AppMsg.DCPackage package;
                AppMsg.DCPlatform platform;
                Dictionary<int, AppMsg.DCPackage> ppmIdToPackageDict = new Dictionary<int, AppMsg.DCPackage>();
                Dictionary<int, AppMsg.DCPackage> packageIdToPackageDict = new Dictionary<int, AppMsg.DCPackage>();
                Dictionary<int, HashSet<string>> readMeContentHlSet = new Dictionary<int, HashSet<string>>();
                Dictionary<int, HashSet<string>> descContentHlSet = new Dictionary<int, HashSet<string>>();

                HashSet<string> generalHlFragmentSet = null, readmeHlFragmentSet = null;

                //Populate packagePlatformMapId to package map
                for (int pkgItr = 0; pkgItr < packages.Count; pkgItr++)
                {
                    // Each package's platforms list is read here, so this step expects
                    // PopulateResultGroupItem to have created it. A mapping id shared by two
                    // packages ends up pointing to the later one.
                    for (int ppmItr = 0; ppmItr < packages[pkgItr].platforms.Count; ppmItr++)
                        ppmIdToPackageDict[packages[pkgItr].platforms[ppmItr].pkgPlatformMapId] = packages[pkgItr];

                    // Used after the loop to write joined fragments back, keyed by packageId; a
                    // repeated packageId maps to the last package seen.
                    packageIdToPackageDict[packages[pkgItr].packageId] = packages[pkgItr];
                }

                foreach (HighlightRecord highlightRecord in highlightingRecords)
                {
                    // A non-integer record id skips that whole record with a log entry.
                    if (int.TryParse(highlightRecord.RecordId, out ppmId))
                    {
                        foreach (XmlNode node in highlightRecord.XNodeRecord.ChildNodes)
                        {
                            if (ppmIdToPackageDict.ContainsKey(ppmId))
                            {
                                // Expects each highlight node to carry a name attribute naming the
                                // Solr field.
                                fieldName = node.Attributes["name"].Value;
                                package = ppmIdToPackageDict[ppmId];
                                if (String.Equals("readmecontent", fieldName) || String.Equals("packagedescriptiontxt", fieldName))
                                {
                                    foreach (XmlNode childNode in node.ChildNodes)
                                    {
                                        highlightFragment = childNode.InnerText;

                                        //Handling of Package description match
                                        if (String.Equals(fieldName, "packagedescriptiontxt"))
                                        {
                                            // Fragments are grouped by package id, not by mapping
                                            // id, so matches from several platforms of one package
                                            // merge into one set and identical fragments are kept
                                            // once.
                                            if (!descContentHlSet.TryGetValue(package.packageId, out generalHlFragmentSet))
                                            {
                                                descContentHlSet.Add(package.packageId, generalHlFragmentSet = new HashSet<string>());
                                            }
                                            generalHlFragmentSet.Add(highlightFragment);
                                        }
                                        else //ReadMe content match
                                        {
                                            if (!readMeContentHlSet.TryGetValue(package.packageId, out readmeHlFragmentSet))
                                            {
                                                readMeContentHlSet.Add(package.packageId, readmeHlFragmentSet = new HashSet<string>());
                                            }
                                            readmeHlFragmentSet.Add(highlightFragment);
                                        }
                                    }
                                }
                                else
                                {
                                    // For the short fields only the first fragment is used, and it
                                    // is applied only when the record's mapping id matches one of
                                    // the package's platforms.
                                    highlightFragment = node.FirstChild.InnerText;
                                    platform = package.platforms.Where(p => (p.pkgPlatformMapId == ppmId)).FirstOrDefault();
                                    if (platform == null)
                                    { continue; }
                                    if (String.Equals("packagename", fieldName))
                                    {
                                        package.nameHTML = highlightFragment;
                                    }
                                    else if (String.Equals("category", fieldName))
                                    {
                                        package.category.internalName = highlightFragment;
                                    }
                                    else if (String.Equals("subcategory", fieldName))
                                    {
                                        package.subCategory.internalName = highlightFragment;
                                    }
                                    else if (String.Equals("productversion", fieldName))
                                    {
                                        package.productVersion.internalName = highlightFragment;
                                    }
                                    else if (String.Equals("platform", fieldName))
                                    {
                                        platform.internalName = highlightFragment;
                                    }
                                }
                            }
                            else
                            {
                                logger.DebugLvl("SolrQueryLayerDownloadCenter::PopulateHighlightingContext", 1, "PackagePlatformMapID:[{0}] not found in any packages, aborting highlighting", ppmId);
                            }
                        }
                    }
                    else
                    {
                        logger.DebugLvl("SolrQueryLayerDownloadCenter::PopulateHighlightingContext", 1, "Invalid packagePlatformMapID:[{0}] found in solr highlighting response, aborting highlighting", highlightRecord.RecordId);
                    }
                }

                if (readMeContentHlSet.Count > 0)
                {
                    //Though ReadMe content is only per platform; placing HL for that in package result
                    foreach (KeyValuePair<int, HashSet<string>> readMeMatch in readMeContentHlSet)
                    {
                        StringBuilder readMeFragment = new StringBuilder();
                        foreach (string content in readMeMatch.Value)
                        {
                            // Each fragment is followed by "... ", so {"a","b"} becomes "a... b...
                            // ". HashSet enumeration order is not defined to be insertion order.
                            readMeFragment.Append(String.Format("{0}... ", content));
                        }
                        // Readme matches are stored on the package's first platform, whatever
                        // platform they came from.
                        packageIdToPackageDict[readMeMatch.Key].platforms.First().readMeFileContent = readMeFragment.ToString();
                    }
                }
                if (descContentHlSet.Count > 0)
                {
                    foreach (KeyValuePair<int, HashSet<string>> descriptionMatch in descContentHlSet)
                    {
                        StringBuilder descriptionFragment = new StringBuilder();
                        foreach (string content in descriptionMatch.Value)
                        {
                            descriptionFragment.Append(String.Format("{0}... ", content));
                        }
                        packageIdToPackageDict[descriptionMatch.Key].descriptionHTML = descriptionFragment.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Merges facet results that map to the same client field name into one FacetInfo. Selected
        /// values are marked and removed from selectedFacets, and the list is cleared at the end,
        /// so this method consumes the selection once per response.
        /// </summary>
        protected void PopulateFacetResults(DM2ContentIndexingMsg.CVDownloadCenterResp response, DM2SolrSearchResults solrResults)
        {
            Dictionary<string, databrowseMsg.FacetInfo> clientFacetInfoResultContainer = new Dictionary<string, databrowseMsg.FacetInfo>();
            string clientFieldName, facetCount;
            databrowseMsg.FacetInfo clientFacetInfo;
            bool isSelected, isCustom;

            foreach (DM2SolrFacetResults facetQryResult in solrResults.SolrFacetResults)
            {
                if (facetQryResult.Facets != null && facetQryResult.Facets.Count > 0)
                {
                    clientFieldName = GetFacetResponseFieldName(facetQryResult.Name);

                    if (!clientFacetInfoResultContainer.ContainsKey(clientFieldName))
                    {
                        databrowseMsg.FacetInfo facetClientInfo = new databrowseMsg.FacetInfo();
                        facetClientInfo.name = GetClientFieldName(clientFieldName);
                        clientFacetInfoResultContainer.Add(clientFieldName, facetClientInfo);
                    }

                    clientFacetInfo = clientFacetInfoResultContainer[clientFieldName];

                    foreach (KeyValuePair<string, int> facet in facetQryResult.Facets)
                    {
                        isSelected = false;
                        isCustom = false;

                        // facetCount holds the facet value lowercased and trimmed, for example "
                        // Windows " becomes "windows", which is the form looked up in customFacets
                        // and selectedFacets.
                        facetCount = facet.Key.ToLower().Trim();
                        // A custom value survives only when selected. Custom and unselected in a
                        // field with other selections is dropped here. Custom in a field with no
                        // selections falls through and is dropped by the else branch below.
                        if (customFacets.ContainsKey(clientFieldName) && customFacets[clientFieldName].Contains(facetCount))
                        {
                            isCustom = true;
                            if (selectedFacets.ContainsKey(clientFieldName) && selectedFacets[clientFieldName].Contains(facetCount) == false)
                            {
                                //if custom and not the one selected, leave
                                continue;
                            }
                        }

                        if (selectedFacets.ContainsKey(clientFieldName) && selectedFacets[clientFieldName].Contains(facetCount))
                        {
                            // Removing the matched value means a second occurrence of the same
                            // value, from another result mapped to this field, is not marked
                            // selected again.
                            selectedFacets[clientFieldName].Remove(facetCount);
                            isSelected = true;
                        }
                        else
                        {
                            if (customFacets.ContainsKey(clientFieldName) && customFacets[clientFieldName].Contains(facetCount))
                            {
                                //if custom and not selected, leave
                                continue;
                            }
                        }

                        // Zero-count values are dropped unless selected, so a selected filter with
                        // no hits still appears.
                        if (facet.Value > 0 || isSelected)
                        {
                            PopulateFacetParam(facetQryResult.Name, clientFacetInfo, facet, isSelected, isCustom, false, false);
                        }
                    }
                }
            }

            selectedFacets.Clear();

            // Category reordering runs on the merged facet before it is copied into the response.
            if (clientFacetInfoResultContainer.ContainsKey("categoryname"))
            {
                //Reorder category results to the requested display order
                ReorderCategoryFacetResults(clientFacetInfoResultContainer["categoryname"]);
            }

            if (clientFacetInfoResultContainer.Keys.Count > 0)
            {
                if (response.facetResults == null)
                {
                    response.facetResults = new databrowseMsg.FacetResults();
                    response.facetResults.facetResult = new List<databrowseMsg.FacetInfo>();
                }

                foreach (KeyValuePair<string, databrowseMsg.FacetInfo> facetInfoPair in clientFacetInfoResultContainer)
                {
                    // A facet is returned only if it holds at least one string, range or date
                    // parameter.
                    if ((facetInfoPair.Value.stringParameter != null && facetInfoPair.Value.stringParameter.Count > 0) || (facetInfoPair.Value.rangeParameter != null && facetInfoPair.Value.rangeParameter.Count > 0) || (facetInfoPair.Value.dateParameter != null && facetInfoPair.Value.dateParameter.Count > 0))
                    {
                        response.facetResults.facetResult.Add(facetInfoPair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Puts category facet values in the requested order, matched ignoring case, then appends
        /// unlisted ones in their original order. For example, order [Tools, Agents] with values
        /// [Agents, Misc, Tools] gives [Tools, Agents, Misc]. Any exception, such as a null
        /// stringParameter, is logged and the order is left unchanged.
        /// </summary>
        private void ReorderCategoryFacetResults(databrowseMsg.FacetInfo facet)
        {
            /* Since we dont have configuration for category display order in Solr, doing this sorry job in code path */
            try
            {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.RESULTCATEGORYDISPLAYORDER.ToString()))
                {
                    List<string> categoryDisplayOrderList = ExtendedSearchParameters[ExtendedParams.RESULTCATEGORYDISPLAYORDER.ToString()];
                    List<databrowseMsg.StringParameter> existingCategoriesList = facet.stringParameter;
                    List<databrowseMsg.StringParameter> sortedCategoriesList = new List<databrowseMsg.StringParameter>();
                    foreach (string category in categoryDisplayOrderList)
                    {
                        // No break here, so every existing value whose name matches is moved, not
                        // just the first.
                        foreach (databrowseMsg.StringParameter existingCategory in existingCategoriesList)
                        {
                            if (String.Equals(existingCategory.name, category, StringComparison.InvariantCultureIgnoreCase))
                            {
                                sortedCategoriesList.Add(existingCategory);
                            }
                        }
                    }

                    foreach (databrowseMsg.StringParameter sortedCategory in sortedCategoriesList)
                    {
                        existingCategoriesList.Remove(sortedCategory);
                    }

                    //append remaining categories at the end
                    sortedCategoriesList.AddRange(existingCategoriesList);
                    facet.stringParameter = sortedCategoriesList;
                }
            }
            catch (Exception ex)
            {
                logger.DebugLvl("SolrQueryLayerDownloadCenter::ReorderCategoryFacetResults", 1, "Skipping custom category display order because of exception");
                logger.logException("SolrQueryLayerDownloadCenter::ReorderCategoryFacetResults", ex);
            }
        }

        /// <summary>
        /// Applies the requested platform display order the same way as categories: matched names
        /// ignoring case go first in list order, and the rest follow in their original order. The
        /// break takes only the first platform per listed name.
        /// </summary>
        private void ReorderPlatformInSearchResult(AppMsg.DCPackage package)
        {
            try
            {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.RESULTPLATFORMDISPLAYORDER.ToString()))
                {
                    List<AppMsg.DCPlatform> searchResultsList = package.platforms;
                    List<string> platformDisplayOrderList = ExtendedSearchParameters[ExtendedParams.RESULTPLATFORMDISPLAYORDER.ToString()];
                    List<AppMsg.DCPlatform> sortedPlatformList = new List<AppMsg.DCPlatform>(searchResultsList.Count);
                    foreach (string platformName in platformDisplayOrderList)
                    {
                        foreach (AppMsg.DCPlatform platform in searchResultsList)
                        {
                            if (string.Equals(platform.name, platformName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                sortedPlatformList.Add(platform);
                                break;
                            }
                        }
                    }
                    foreach (AppMsg.DCPlatform sortedPlatform in sortedPlatformList)
                    {
                        // Removing the moved platforms from the original list leaves exactly the
                        // unlisted ones to append.
                        searchResultsList.Remove(sortedPlatform);
                    }

                    //append remaining platforms at the end
                    sortedPlatformList.AddRange(searchResultsList);
                    package.platforms = sortedPlatformList;
                }
            }
            catch (Exception ex)
            {
                logger.DebugLvl("SolrQueryLayerDownloadCenter::ReorderPlatformInSearchResult", 1, "Skipping custom platform display order because of exception");
                logger.logException("SolrQueryLayerDownloadCenter::ReorderPlatformInSearchResult", ex);
            }
        }

        /// <summary>
        /// A descending score sort is added before the base parameters. SetSortParameters then sees
        /// whatever sorts exist after the base call.
        /// </summary>
        protected override void SetSearchParameters(DM2SolrQueryBuilder queryBuilder)
        {
            queryBuilder.AddSort(new Sort("score", SortOrder.Descending));
            base.SetSearchParameters(queryBuilder);
            SetSortParameters(queryBuilder);
        }

        /// <summary>
        /// Falls back to descending score when no sort is set. When a sort whose text contains
        /// "itemrank" is present, it adds a descending validfrom sort after it.
        /// </summary>
        protected virtual void SetSortParameters(DM2SolrQueryBuilder queryBuilder)
        {
            //Setting sort parameters according to caller
            if (queryBuilder.Sorts == null || queryBuilder.Sorts.Length == 0)
            {
                //sort as per relevance, default
                queryBuilder.AddSort(new Sort("score", SortOrder.Descending));
                return;
            }

            //if order is by recent releases (not queride by default feed and sorted by itemrank)
            if (queryBuilder.Sorts.FirstOrDefault(s => s.ToString().Contains("itemrank")) != null)
            {
                queryBuilder.AddSort(new Sort("validfrom", SortOrder.Descending));
            }
        }

        /// <summary>
        /// The package-status facet uses Solr local params. The prefix is "!ex=pa", the first two
        /// letters of "packagestatus", which excludes filters tagged "pa" so both status counts
        /// ignore the current status filter.
        /// </summary>
        protected override void CreateFacetRequest(string s, DM2SolrQueryBuilder queryBuilder)
        {
            string clientFieldName = GetClientFieldName(s);
            string prefix = string.Format("!ex={0}", "packagestatus".Substring(0, 2));
            switch (s)
            {
                case "packagestatus":
                    DM2SolrFacet packageStatusFacetValues = new DM2SolrFacet(false);
                    // Doubled braces yield literal ones, so each key reads "{!ex=pa
                    // key=packagestatus:N}" with N the numeric status, followed directly by the
                    // status query.
                    string query = "{{{0} key={1}:{2}}}";
                    string activePackageKey = string.Format(query, prefix, "packagestatus", ((int)AppMsg.DCPackageStatus.ACTIVE).ToString());
                    string deletedPackageKey = string.Format(query, prefix, "packagestatus", ((int)AppMsg.DCPackageStatus.DELETED).ToString());
                    packageStatusFacetValues.AddQuery(activePackageKey + BuildPackageStatusQuery(AppMsg.DCPackageStatus.ACTIVE));
                    packageStatusFacetValues.AddQuery(deletedPackageKey + BuildPackageStatusQuery(AppMsg.DCPackageStatus.DELETED));
                    queryBuilder.AddFacet(packageStatusFacetValues);
                    break;
                case "productversionname":
                case "categoryname":
                case "subcategoryname":
                case "platformname":
                    // In deleted-only mode these four facets use the bare "{!ex=pa}" tag through
                    // CreateDefaultFacetRequest instead of the base facet request.
                    if (showDeletedPackagesOnly)
                    {
                        //Since we are hiding these facets as well when there is deleted pkg facet request, use default Tag for main query facet
                        query = "{{{0}}}"; //1. No exceptions for tags; 2. Use default tag
                        string defaultFacetTag = string.Format(query, prefix);
                        CreateDefaultFacetRequest(s, defaultFacetTag, queryBuilder);
                        break;
                    }
                    base.CreateFacetRequest(s, queryBuilder);
                    break;
                default:
                    base.CreateFacetRequest(s, queryBuilder);
                    break;
            }
        }

        /// <summary>
        /// ACTIVE: PKG_STATUS active AND a VALID_TO range bounded below by NOW. DELETED:
        /// (PKG_STATUS active AND a VALID_TO range bounded above by NOW) OR PKG_STATUS deleted.
        /// Other statuses return an empty string.
        /// </summary>
        private string BuildPackageStatusQuery(AppMsg.DCPackageStatus status)
        {
            List<string> queryItems;
            string tagValidToStartDateQry;
            string tagValidToEndDateQry;
            string packageStatusFQ = string.Empty;
            switch (status)
            {
                case AppMsg.DCPackageStatus.ACTIVE:
                    queryItems = new List<string>();
                    queryItems.Add(this.BuildRangeQuery("VALID_TO", "NOW", null));
                    tagValidToEndDateQry = this.BuildQuery(queryItems, QueryOperator.AND);

                    queryItems = new List<string>();
                    queryItems.Add(this.BuildQuery("PKG_STATUS", ((int)AppMsg.DCPackageStatus.ACTIVE).ToString(), QueryOperator.OR));
                    queryItems.Add(tagValidToEndDateQry);
                    packageStatusFQ = this.BuildQuery(queryItems, QueryOperator.AND);
                    break;
                case AppMsg.DCPackageStatus.DELETED:
                    queryItems = new List<string>();
                    tagValidToStartDateQry = this.BuildRangeQuery("VALID_TO", null, "NOW");
                    queryItems.Add(this.BuildQuery("PKG_STATUS", ((int)AppMsg.DCPackageStatus.ACTIVE).ToString(), QueryOperator.OR));
                    queryItems.Add(tagValidToStartDateQry);
                    tagValidToStartDateQry = this.BuildQuery(queryItems, QueryOperator.AND);

                    // The inner AND clause is already a string, so clearing and reusing queryItems
                    // only starts the outer OR.
                    queryItems.Clear();
                    queryItems.Add(tagValidToStartDateQry);
                    queryItems.Add(this.BuildQuery("PKG_STATUS", ((int)AppMsg.DCPackageStatus.DELETED).ToString(), QueryOperator.OR));
                    packageStatusFQ = this.BuildQuery(queryItems, QueryOperator.OR);
                    break;
            }
            return packageStatusFQ;
        }

        protected override void SetFacetQuery(DM2SolrQueryBuilder queryBuilder)
        {
            string clientFieldName;
            List<string> customFacetFacetList = new List<string>();
            // Handles PKG_STATUS before the base method: each entry's name is parsed as a status
            // code, registered as selected, and routed to either a filter query or a custom facet
            // query.
            if (facets != null && facets.ContainsKey("PKG_STATUS"))
            {
                //Separate out custom facets from all the facets in this helper method
                List<string> filterQueryList = new List<string>();
                if (facets["PKG_STATUS"].Count > 0)
                {
                    foreach (object facet in facets["PKG_STATUS"])
                    {
                        bool isCustomFacet = false;
                        bool isSelected = false;
                        string packageStatusQuery = string.Empty;
                        // Only StringParameter entries are read. An exact type match is required,
                        // so subclasses and a null entry (a plain status facet) are skipped.
                        if (facet?.GetType() == typeof(databrowseMsg.StringParameter))
                        {
                            clientFieldName = ((databrowseMsg.StringParameter)facet).name;
                            if (!string.IsNullOrEmpty(clientFieldName))
                            {
                                isCustomFacet = ((databrowseMsg.StringParameter)facet).custom;
                                isSelected = ((databrowseMsg.StringParameter)facet).selected;
                                // int.Parse throws on a name that is not a number, and that
                                // exception is not caught here.
                                packageStatusQuery = BuildPackageStatusQuery((AppMsg.DCPackageStatus)int.Parse(clientFieldName));
                                AddToSelectedFacetList("PKG_STATUS", ((databrowseMsg.StringParameter)facet).name.Trim('\"'), isCustomFacet, isSelected);
                            }
                        }

                        // Called for every entry, including skipped ones, which pass an empty
                        // query and isCustomFacet false.
                        PopulateFilterQueryAndCustomFacetQuery(packageStatusQuery, ref filterQueryList, ref customFacetFacetList, isCustomFacet);
                    }
                    //Create a custom facet request for custom facets to custom range query facet key
                    CreateCustomFacetRequest("PKG_STATUS", queryBuilder, "SolrQueryLayerDownloadCenter::SetFacetQuery");
                    CreateFacetFilter("PKG_STATUS", queryBuilder, filterQueryList);
                    //Remove packagestatus from the clientside facets
                    facets.Remove("PKG_STATUS");
                }
            }
            base.SetFacetQuery(queryBuilder);
        }
    }
}
