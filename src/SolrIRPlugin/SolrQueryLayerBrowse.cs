/*
 * Builds the Solr facet requests used for browsing by owner and folder, and turns the returned
 * facet counts into one drill-down level of folder entries. PopulateDefaultFacetFields sets up
 * four facet fields. AddDefaultFacetRequests calls CreateFacetRequest for each facetData key, and
 * CreateFacetRequest narrows the folder facets with a prefix taken from the folder selected in
 * facets. After the search, PopulateFacetResults reads that same selected folder from facets. It
 * cuts each returned path down to the browsed folder plus one child level, merging or skipping
 * paths that collapse to the same child. GetFacetQueryFieldName and GetFacetResponseFieldName map
 * the folder field to its sort form for the query and back again for the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvevel.Utils;
using Pelvevel.InfoRetrieval;

namespace SolrIRPlugin
{
    /// <summary>
    /// This class is specific to DatabrowseIRModule.
    /// </summary>
    public class SolrQueryLayerBrowse : SolrQueryLayer
    {
        public SolrQueryLayerBrowse()
        {
            // Every facet request below that has no offset and count in facetsAdditionalInfo uses
            // this value as its Limit.
            defaultFacetCount = 1000;
            logger.DebugLvl("SolrQueryLayerBrowse::SolrQueryLayerBrowse", dbgLvlVerbose, string.Format("Creating SolrQueryLayerBrowse object"));
        }

        /// <summary>
        /// Builds one FacetInfo per response field name and adds it to the response only if it ends
        /// up with at least one StringParameter. Owner values are copied directly. Each file-folder
        /// value is cut to one level below the browsed folder. Folder-string values are gathered
        /// first and summed per child after the inner loop.
        /// </summary>
        protected override void PopulateFacetResults(DM2ContentIndexingMsg.CVSearchResp response, SolrResults.DM2SolrSearchResults solrResults)
        {
            Dictionary<string, databrowseMsg.FacetInfo> resultFacets = new Dictionary<string, databrowseMsg.FacetInfo>();
            // Holds the folders already emitted for the file-folder facets, shared across all
            // facet results in this call. Names are recorded with '/' turned into '\\'.
            List<string> processedFolders = new List<string>();

            foreach (SolrResults.DM2SolrFacetResults facetResult in solrResults.SolrFacetResults)
            {
                if (facetResult.Facets != null && facetResult.Facets.Count > 0)
                {
                    databrowseMsg.FacetInfo resultFacetInfo;
                    List<KeyValuePair<string, int>> facetCountList;
                    string resultName;

                    // The dictionary key uses the mapped response name, so Solr names that map to
                    // the same name share one FacetInfo. The FacetInfo's display name and the
                    // switch below still use the raw Solr field name.
                    resultName = GetFacetResponseFieldName(facetResult.Name);

                    if (!resultFacets.ContainsKey(resultName))
                    {
                        databrowseMsg.FacetInfo f = new databrowseMsg.FacetInfo();
                        f.name = GetClientFieldName(facetResult.Name);
                        resultFacets.Add(resultName, f);
                    }

                    resultFacetInfo = resultFacets[resultName];

                    facetCountList = new List<KeyValuePair<string, int>>();

                    foreach (KeyValuePair<string, int> facetCount in facetResult.Facets)
                    {
                        // The requests below ask Solr with MinCount 0, so zero-count terms can
                        // come back; they are dropped here.
                        if (facetCount.Value <= 0)
                            continue;

                        switch (facetResult.Name)
                        {
                            case "cvowner":
                                {
                                    if (resultFacetInfo.stringParameter == null)
                                        resultFacetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                                    databrowseMsg.StringParameter f = new databrowseMsg.StringParameter();
                                    f.selected = false;
                                    f.name = facetCount.Key; ;
                                    f.count = facetCount.Value;
                                    resultFacetInfo.stringParameter.Add(f);
                                    break;
                                }
                            case "folder_string":
                                {
                                    // Folder-string values are only collected here and grouped
                                    // after this loop, once all values of the facet are known.
                                    facetCountList.Add(facetCount);
                                    break;
                                }
                            case "filefolder_string":
                            case "cvfilefolder_string_4":
                                {
                                    string propName = GetClientFieldName(facetResult.Name);
                                    if (resultFacetInfo.stringParameter == null)
                                        resultFacetInfo.stringParameter = new List<databrowseMsg.StringParameter>();

                                    // Folder currently being browsed
                                    string folder = string.Empty;
                                    // The browsed folder is the name of the first selected value
                                    // under this field's client name. With none selected, every
                                    // path is listed in full.
                                    if (facets.ContainsKey(propName) && facets[propName].Count > 0)
                                    {
                                        folder = ((databrowseMsg.StringParameter)facets[propName][0]).name;
                                    }

                                    // Drop the depth prefix from the indexed path
                                    string path = facetCount.Key.TrimEnd('/');
                                    // Example: '2/C:/a/b/' loses its trailing slash and everything
                                    // through the first '/', leaving 'C:/a/b'. A value with no '/'
                                    // stays whole, because IndexOf returns -1 and Substring(0)
                                    // keeps everything.
                                    path = path.Substring(path.IndexOf("/") + 1);

                                    if (!string.IsNullOrEmpty(folder))
                                    {
                                        // On Windows, or when the browsed folder is written with
                                        // backslashes, the path is put in backslash form so it can
                                        // be compared with the folder text.
                                        if (!IsNonWindowsSystem || folder.Contains("\\"))
                                        {
                                            path = path.Replace("/", "\\");
                                        }

                                        // Show only the immediate child level below the browsed folder
                                        if (path != folder)
                                        {
                                            // The search starts one character past the folder
                                            // length, which skips the separator right after the
                                            // folder. Example: folder 'C:\a' and path 'C:\a\b\c'
                                            // give index 6 and the child 'C:\a\b'.
                                            int separatorIndex = path.IndexOf("\\", folder.Length + 1);
                                            if (separatorIndex < 0)
                                            {
                                                // When there is no backslash past the browsed
                                                // folder, a forward-slash separator is tried instead.
                                                separatorIndex = path.IndexOf("/", folder.Length + 1);
                                            }
                                            if (separatorIndex >= 0)
                                            {
                                                folder = path.Substring(0, separatorIndex);
                                            }
                                            else
                                            {
                                                // A path with no further separator is itself the
                                                // immediate child.
                                                folder = path;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        folder = path;
                                    }

                                    // Only the first facet value that collapses to a given child
                                    // is added. That child therefore shows this value's count, not
                                    // a sum over everything beneath it.
                                    if (!processedFolders.Contains(folder))
                                    {
                                        databrowseMsg.StringParameter ksp = new databrowseMsg.StringParameter();
                                        ksp.name = folder;
                                        ksp.count = facetCount.Value;
                                        resultFacetInfo.stringParameter.Add(ksp);
                                        folder = folder.Replace("/", "\\");
                                        processedFolders.Add(folder);
                                    }
                                    break;
                                }
                        }

                    }

                    // Create aggregate folder
                    if (facetCountList.Count > 0)
                    {
                        // Unlike the file-folder case above, every value that falls under the same
                        // child adds to one total. groupedFacets holds each child's running total
                        // as a boxed ulong.
                        Hashtable groupedFacets = new Hashtable();
                        var propName = GetClientFieldName("folder_string");
                        string paramValue = string.Empty;
                        // rootLevel stays 0 when no folder is selected. GetNextSubFolder then
                        // stops at the first separator, and the StartsWith check below is
                        // bypassed.
                        int rootLevel = 0;
                        char slashTermintor;

                        // We check the length to find out the next folder
                        if (facets.ContainsKey(propName) && facets[propName] != null && facets[propName].Count > 0)
                        {
                            object firstFacetValue = facets[propName][0];
                            // This is an exact type check. A selected value of any other type
                            // leaves paramValue empty and rootLevel 0, as if nothing were
                            // selected.
                            if (firstFacetValue.GetType() == typeof(databrowseMsg.StringParameter))
                            {
                                paramValue = ((databrowseMsg.StringParameter)firstFacetValue).name;
                                // rootLevel is the number of separators plus one. For example,
                                // "C:\a" gives 2, so GetNextSubFolder keeps two separators and
                                // returns the next level down; non-Windows paths count '/'.
                                rootLevel = paramValue.Count(f => f == (IsNonWindowsSystem ? '/' : '\\')) + 1;
                            }
                        }

                        // The separator matches the form the values are converted to below: '\\'
                        // on Windows, where values are rewritten from '/', and '/' otherwise.
                        slashTermintor = '/';
                        if (!IsNonWindowsSystem)
                        {
                            slashTermintor = '\\';
                        }

                        for (int i = 0; i < facetCountList.Count; i++)
                        {
                            string facet = facetCountList.ElementAt(i).Key;
                            if (!this.IsNonWindowsSystem)
                            {
                                facet = facet.Replace("/", "\\");
                            }
                            // The selected folder's own entry is skipped, so only entries below it
                            // are listed.
                            if (!string.Equals(facet, paramValue))
                            {
                                string nextSubFolder =  GetNextSubFolder(facet, slashTermintor, rootLevel);

                                // With a folder selected, children whose text does not begin with
                                // the selected folder are left out.
                                if(rootLevel <= 0 || nextSubFolder.StartsWith(paramValue))
                                {
                                    if (!groupedFacets.ContainsKey(nextSubFolder))
                                    {
                                        databrowseMsg.StringParameter ksp = new databrowseMsg.StringParameter();
                                        ksp.selected = false;
                                        ksp.name = nextSubFolder;
                                        ksp.count = facetCountList.ElementAt(i).Value;

                                        if (resultFacetInfo.stringParameter == null)
                                        {
                                            resultFacetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                                        }
                                        resultFacetInfo.stringParameter.Add(ksp);
                                        // The Hashtable accumulates totals per sub-folder; each
                                        // new total is written back to the StringParameter.
                                        groupedFacets.Add(nextSubFolder, (ulong)facetCountList.ElementAt(i).Value);
                                    }
                                    else
                                    {
                                        // Example: under selected 'C:\a', the values 'C:\a\b\x'
                                        // (3) and 'C:\a\b\y' (4) both map to 'C:\a\b'. The first
                                        // adds an entry with 3, and the second raises both the
                                        // total and the entry to 7.
                                        ulong count = (ulong)groupedFacets[nextSubFolder];
                                        count = count + (ulong)facetCountList.ElementAt(i).Value;
                                        groupedFacets[nextSubFolder] = count;
                                        resultFacetInfo.stringParameter.First(p => p.name == nextSubFolder).count = (long)count;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (resultFacets.Keys.Count > 0)
            {
                // A FacetResults object is created only when the response has none; an existing
                // one is appended to. FacetInfos that gathered no parameters are left out.
                if (response.facetResults == null)
                {
                    response.facetResults = new databrowseMsg.FacetResults();
                    response.facetResults.facetResult = new List<databrowseMsg.FacetInfo>();
                }
                foreach (KeyValuePair<string, databrowseMsg.FacetInfo> keyValuePair in resultFacets)
                {
                    if (keyValuePair.Value.stringParameter != null && keyValuePair.Value.stringParameter.Count > 0)
                    {
                        response.facetResults.facetResult.Add(keyValuePair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the folder represented with one additional level i.e rootpath + immediate sub-folder.
        /// This is used to populate and highlight a single drill-down level across the folders.
        /// </summary>
        /// <param name="folder">original folder path </param>
        /// <param name="separator">separator used to break the path</param>
        /// <param name="level">Level is the number of separators in the current visible folder</param>
        /// <returns>immediate sub-folder path appended with roor folders</returns>
        private string GetNextSubFolder(string folder, char separator, int level)
        {
            // Returns the folder up to, but not including, the separator numbered level + 1.
            // Example: 'C:\a\b\c' with '\\' and level 2 stops at the third backslash and gives
            // 'C:\a\b'. Level 0 gives the text before the first separator. A path with no more
            // than level separators comes back whole.
            string nextSubFolder = string.Empty;
            int visibleLevels = 0;
            int levelToShow = 0;

            // Find out next level using visible levels
            foreach(char ch in folder)
            {
                if (ch == separator)
                {
                    visibleLevels++;
                    // Separators up to the level count stay in the result; only the one past them
                    // ends the scan, and it is not counted into levelToShow.
                    if (visibleLevels > level)
                    {
                        break;
                    }
                }
                levelToShow++;
            }

            // Create next level folder by using information from original folder
            nextSubFolder = folder.Substring(0, levelToShow);

            return nextSubFolder;
        }
        /// <summary>
        /// Calls SetFacetData with null data for each of the four fields that the switches in
        /// CreateFacetRequest and PopulateFacetResults handle.
        /// </summary>
        protected override void PopulateDefaultFacetFields()
        {
            SetFacetData("cvowner", null);
            SetFacetData("filefolder_string", null);
            SetFacetData("cvfilefolder_string_4", null);
            SetFacetData("folder_string", null);
        }


        /// <summary>
        /// Maps the get facet query field name.
        /// </summary>
        /// <param name="s">
        /// The s.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected internal override string GetFacetQueryFieldName(string s)
        {
 	        string facetField = s;
            // The client folder-path name is replaced by its sort field when querying.
            // GetFacetResponseFieldName maps 'filefolder_sort' back to 'filefolder_string' in the
            // response. Any other name passes through unchanged.
            if (s == "FILE_FOLDER_PATH")
            {
                facetField = "FILE_FOLDER_SORT";
            }
            return facetField;
        }


        /// <summary>
        /// Maps the get facet response field name.
        /// </summary>
        /// <param name="s">
        /// The s.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected override string GetFacetResponseFieldName(string s)
        {
            string facetField = s;

            if(s == "filefolder_sort")
            {
                facetField = "filefolder_string";
            }

            return facetField;
        }


        protected override void AddDefaultFacetRequests(SolrQuery.DM2SolrQueryBuilder queryBuilder)
        {
            // One request is made per facetData key. Keys that CreateFacetRequest's switch does
            // not handle add nothing, since that switch has no default case.
            foreach (string key in (facetData.Keys))
            {
                CreateFacetRequest(key, queryBuilder);
            }
        }


        protected override void CreateFacetRequest(string s, SolrQuery.DM2SolrQueryBuilder queryBuilder)
        {
            string key = string.Empty;
            string propName = GetClientFieldName(s);

            // When the field is selected, or its client name is in DisableFilterQueryForFacetList,
            // the facet gets a Solr {!ex=tag} local parameter. Filters carrying that tag are then
            // ignored while counting. The tag is the first two characters of the field name, so
            // 'cvowner' and 'cvfilefolder_string_4' both use 'cv'.
            if (selectedFacets.ContainsKey(s) || (DisableFilterQueryForFacetList != null && DisableFilterQueryForFacetList.Contains(propName)))
            {
                key = string.Format("{{!ex={0}}}", s.Substring(0, 2));
            }

            switch (s)
            {
                case "cvowner":
                    {
                        SolrQuery.DM2SolrFacet cvOwner = new SolrQuery.DM2SolrFacet(s, key);
                        cvOwner.MinCount = 0;
                        // Below is neccessary to sort in descending order of count
                        cvOwner.AddQuery("_val_:score");
                        // Paging comes from facetsAdditionalInfo under the client field name.
                        // Without an entry, only Limit is set, to defaultFacetCount.
                        if (this.facetsAdditionalInfo.ContainsKey(propName))
                        {
                            cvOwner.Offset = this.facetsAdditionalInfo[propName].offset;
                            cvOwner.Limit = this.facetsAdditionalInfo[propName].count;
                        }
                        else
                        {
                            cvOwner.Limit = defaultFacetCount;
                        }
                        queryBuilder.AddFacet(cvOwner);
                        break;
                    }
                case "folder_string":
                    {
                        SolrQuery.DM2SolrFacet cvDefaultAggregateFolders = new SolrQuery.DM2SolrFacet(s, key);
                        cvDefaultAggregateFolders.MinCount = 0;
                        cvDefaultAggregateFolders.AddQuery("_val_:score");
                        if (this.facetsAdditionalInfo.ContainsKey(propName))
                        {
                            cvDefaultAggregateFolders.Offset = this.facetsAdditionalInfo[propName].offset;
                            cvDefaultAggregateFolders.Limit = this.facetsAdditionalInfo[propName].count;
                        }
                        else
                        {
                            cvDefaultAggregateFolders.Limit = defaultFacetCount;
                        }
                        databrowseMsg.StringParameter facetParam;

                        // The selected folder text becomes the Solr facet prefix unchanged, so
                        // only values that begin with it are counted.
                        if (this.facets.ContainsKey(propName) && this.facets[propName] != null && this.facets[propName].Count > 0)
                        {
                            facetParam = (databrowseMsg.StringParameter)this.facets[propName][0];
                            cvDefaultAggregateFolders.Prefix = facetParam.name;
                        }
                        queryBuilder.AddFacet(cvDefaultAggregateFolders);
                        break;
                    }
                case "filefolder_string":
                case "cvfilefolder_string_4":
                    {
                        SolrQuery.DM2SolrFacet cvFileFolders = new SolrQuery.DM2SolrFacet(s, key);
                        cvFileFolders.MinCount = 0;
                        cvFileFolders.AddQuery("_val_:score");
                        string rootPath = string.Empty;
                        int rootFolderDepth = 0;
                        int level = 0;
                        // With nothing selected, depth stays 0 and rootPath stays empty, so the
                        // prefix is '0/'.
                        if (this.facets.ContainsKey(propName) && this.facets[propName] != null && this.facets[propName].Count > 0)
                        {
                            databrowseMsg.StringParameter facetParam = (databrowseMsg.StringParameter)this.facets[propName][0];
                            if (!string.IsNullOrEmpty(facetParam.name))
                            {
                                if (IsNonWindowsSystem)
                                {
                                    // The trimmed name is written back onto the selected parameter
                                    // object held in facets. PopulateFacetResults later reads that
                                    // same object, so it compares against the trimmed form.
                                    facetParam.name = facetParam.name.Trim('/');
                                    // Depth is the number of separators plus one, measured after
                                    // trimming slashes. This matches the "depth/path" form of the
                                    // indexed values, so for "a/b" the prefix is "2/a/b/". With no
                                    // folder selected the prefix is "0/".
                                    rootFolderDepth = facetParam.name.Count(f => f == '/') + 1;
                                }
                                else
                                {
                                    // Windows example: 'C:\a' has one backslash, so its depth is
                                    // 2. Its rootPath becomes 'C:/a/', which gives the prefix
                                    // '2/C:/a/'.
                                    rootFolderDepth = facetParam.name.Count(f => f == '\\') + 1;
                                }
                                level = (int)facetParam.count;
                                rootPath = facetParam.name;
                                if (rootPath.Contains("\\"))
                                {
                                    rootPath = rootPath.Replace("\\", "/");
                                }

                                // The separator after the path keeps sibling folders that share
                                // its start (a/bc beside a/b) out of the prefix.
                                rootPath += "/";
                            }
                        }
                        if (level == 0)
                        {
                            level = defaultFacetCount;
                        }
                        cvFileFolders.Prefix = string.Format("{0}/{1}", rootFolderDepth, rootPath);

                        // The offset and limit are looked up by the client field name, as for
                        // the other facets.
                        if (facetsAdditionalInfo.ContainsKey(propName))
                        {
                            cvFileFolders.Offset = facetsAdditionalInfo[propName].offset;
                            cvFileFolders.Limit = facetsAdditionalInfo[propName].count;
                        }
                        else
                        {
                            cvFileFolders.Limit = defaultFacetCount;
                        }

                        queryBuilder.AddFacet(cvFileFolders);
                        break;
                    }
            }
        }


        public override void InitializeDataStructures(bool initHosts = true)
        {
            // Only forwards to the base class, with initHosts defaulting to true.
            base.InitializeDataStructures(initHosts);
        }
    }
}
