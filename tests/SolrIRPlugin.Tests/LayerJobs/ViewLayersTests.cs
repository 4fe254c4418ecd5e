using System.Collections.Generic;
using System.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.SolrResults;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// Healthcare, Reporting, Notification, RSOLR, Analytics, AllView, Common: their facets, custom properties and
    /// query rules.
    /// </summary>
    [Collection("solr")]
    public class ViewLayersTests
    {
        private readonly SolrStandInFixture solr;

        public ViewLayersTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void HealthcareItemsCarryOnlyDicomPropertiesAndSortOnTheDicomSortFields()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerHealthcare>(solr.NewCoreUrl(), facets: true);
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "h1", "PATIENT_NAME", "Roe", "_sort_dicom_val_patientname", "roe", "PATIENT_NAME_STRING", "Roe", "STUDY_ID", "S1", "CONTENT_DATE", "2024-01-02T00:00:00Z", "notes_s", "x"),
                Layers.Doc("CONTENTID", "h2", "PATIENT_NAME", "Doe", "_sort_dicom_val_patientname", "doe", "PATIENT_NAME_STRING", "Doe", "STUDY_ID", "S2"));
            // Direction 0 returns the lowercase sort values doe before roe, so h2 comes first.
            layer.SortFields = new Dictionary<string, int> { { "PATIENT_NAME", 0 } };

            CVSearchResp response = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            Assert.Equal(new[] { "h2", "h1" }, response.searchResult.resultItem.Select(i => i.documentId));
            // Given that order, index 1 is h1, the document with the extra fields.
            List<NameValueMap> roe = response.searchResult.resultItem[1].customProperties.nameValues;
            // Of h1's stored fields, only these three reach the custom properties. CONTENTID, the
            // sort field, the string copy and notes_s are all left out.
            Assert.Equal(new[] { "CONTENT_DATE", "PATIENT_NAME", "STUDY_ID" }, roe.Select(nv => nv.name).OrderBy(n => n));
            // The stored ISO timestamp comes back as seconds since the Unix epoch: 1704153600 is
            // midnight UTC on the stored day.
            Assert.Equal("1704153600", roe.Single(nv => nv.name == "CONTENT_DATE").value);
            // The single facet is on the string copy field, not on PATIENT_NAME itself.
            FacetInfo patients = response.facetResults.facetResult.Single();
            Assert.Equal("PATIENT_NAME_STRING", patients.name);
            Assert.Equal(new[] { "Doe", "Roe" }, patients.stringParameter.Select(p => p.name).OrderBy(n => n));
        }

        [Fact]
        public void ReportingCountsContentIndexingStatesAsNamedQueries()
        {
            IQueryLayer layer = new SolrQueryLayerReporting();
            // These state terms are set on the instance before Layers.Open, so they are already in
            // place when Initialize runs.
            layer.ExtendedSearchParameters["TERM_SUCCESSFUL_CI"] = new List<string> { "1" };
            layer.ExtendedSearchParameters["TERM_FAILED_CI"] = new List<string> { "2" };
            layer.ExtendedSearchParameters["TERM_SKIPPED_CI"] = new List<string> { "3", "4" };
            Layers.Open(layer, solr.NewCoreUrl(), facets: true);
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "r1", "CISTATE", "1", "JOBID", "7"),
                Layers.Doc("CONTENTID", "r2", "CISTATE", "2", "JOBID", "7"),
                Layers.Doc("CONTENTID", "r3", "CISTATE", "4", "JOBID", "8"),
                Layers.Doc("CONTENTID", "r4", "CISTATE", "3", "JOBID", "8"));

            CVSearchResp response = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            FacetInfo states = response.facetResults.facetResult.Single(f => f.name == "CISTATE");
            // Trace: state 1 gives Success=1 (r1) and state 2 gives Failure=1 (r2). States 4 and 3
            // both belong to the skipped term, so Skipped=2 (r3 and r4).
            Assert.Equal(new[] { "Failure=1", "Skipped=2", "Success=1" }, states.stringParameter.Select(p => p.name + "=" + p.count).OrderBy(s => s));
            // JOBID is counted on its plain values, two documents each.
            Assert.Equal(new[] { "7=2", "8=2" }, response.facetResults.facetResult.Single(f => f.name == "JOBID").stringParameter.Select(p => p.name + "=" + p.count).OrderBy(s => s));
        }

        [Fact]
        public void ReportingFiltersOnASelectedStateName()
        {
            IQueryLayer layer = new SolrQueryLayerReporting();
            layer.ExtendedSearchParameters["TERM_SUCCESSFUL_CI"] = new List<string> { "1" };
            layer.ExtendedSearchParameters["TERM_FAILED_CI"] = new List<string> { "2" };
            layer.ExtendedSearchParameters["TERM_SKIPPED_CI"] = new List<string> { "3" };
            Layers.Open(layer, solr.NewCoreUrl(), facets: true);
            Docs.Add(layer, Layers.Doc("CONTENTID", "r1", "CISTATE", "1"), Layers.Doc("CONTENTID", "r2", "CISTATE", "2"), Layers.Doc("CONTENTID", "r3", "CISTATE", "1"));
            // The selected value is given in quotes. It narrows the hits to the state 1 documents,
            // r1 and r3, and comes back unquoted as "Success" with selected still set.
            layer.AddFacet("CISTATE", new StringParameter { name = "\"Success\"", selected = true });

            CVSearchResp response = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            Assert.Equal(2, response.proccessingInfo.totalHits);
            StringParameter success = response.facetResults.facetResult.Single(f => f.name == "CISTATE").stringParameter.Single(p => p.name == "Success");
            Assert.True(success.selected);
        }

        [Fact]
        public void NotificationReturnsTheRawResultsGroupedByApplicationClientAndEntity()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerNotification>(solr.NewCoreUrl(), facets: true);
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "n1", "APPID", "1", "CLIENTID", "2", "entity_id", "e1"),
                Layers.Doc("CONTENTID", "n2", "APPID", "1", "CLIENTID", "3", "entity_id", "e1"),
                Layers.Doc("CONTENTID", "n3", "APPID", "4", "CLIENTID", "3"));

            // For SearchType.ResultCount this layer returns the raw DM2SolrSearchResults instead
            // of a CVSearchResp.
            DM2SolrSearchResults results = Assert.IsType<DM2SolrSearchResults>(layer.Execute(SearchType.ResultCount, layer.BuildQuery("CONTENTID", "*"), 10, 0));

            Assert.Equal(3, results.TotalResults);
            Dictionary<string, string> counts = results.SolrFacetResults
                .ToDictionary(f => f.Name, f => string.Join(",", f.Facets.Select(kv => kv.Key + "=" + kv.Value).OrderBy(s => s)));
            Assert.Equal("1=2,4=1", counts["apid"]);
            Assert.Equal("2=1,3=2", counts["clid"]);
            // n3 has no entity_id, so e1 counted twice is the only value in that group.
            Assert.Equal("e1=2", counts["entity_id"]);
            // Exactly the three groups apid, clid and entity_id come back, however many documents
            // there are.
            Assert.Equal(3, counts.Count);
        }

        [Fact]
        public void ReviewSetItemsCarryTheirTagHistoryAndTagFacetsFollowTheUserTags()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerRSOLR>(solr.NewCoreUrl(), facets: true);
            // Documents are built with the layer's own update builders. tagHistory given twice is
            // later read back as one TAGHISTORY property holding both values in insertion order.
            string first = layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "s1"), layer.BuildUpdateQuery("tagHistory", "tagged by Ann"),
                layer.BuildUpdateQuery("tagHistory", "untagged by Bob"), layer.BuildUpdateQuery("tagGuid", "g1") });
            string second = layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "s2"), layer.BuildUpdateQuery("tagGuid", "g2") });
            string third = layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "s3"), layer.BuildUpdateQuery("tagGuid", "g3") });
            layer.InsertDocuments(layer.BuildFinalUpdateQuery(first + second + third), null);
            // Commit comes before the first read so that the inserted documents can be found.
            layer.Commit();

            CVSearchResp untagged = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);
            // Once tags are given, a TAGGUID facet appears, counting g1 and g2 once each. Without
            // them the facet is absent.
            layer.ExtendedSearchParameters["UserTagToSearch"] = new List<string> { "g1", "g2" };
            layer.ExtendedSearchParameters["ExpandQuery"] = new List<string> { "False" };
            CVSearchResp tagged = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            NameValueMap history = untagged.searchResult.resultItem.Single(i => i.documentId == "s1").customProperties.nameValues.Single(nv => nv.name == "TAGHISTORY");
            Assert.Equal(new[] { "tagged by Ann", "untagged by Bob" }, history.values);
            Assert.DoesNotContain(untagged.facetResults.facetResult, f => f.name == "TAGGUID");
            Assert.Equal(new[] { "g1:1", "g2:1" }, tagged.facetResults.facetResult.Single(f => f.name == "TAGGUID").stringParameter.Select(p => p.name + ":" + p.count).OrderBy(n => n));
            // The ExpandQuery value reaches the raw query in lowercase.
            Assert.Contains("expandquery=false", tagged.rawQuery);
        }

        [Fact]
        public void ReviewSetSortsOnlyOnTheCallersFields()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerRSOLR>(solr.NewCoreUrl());
            Docs.Add(layer, Layers.Doc("CONTENTID", "s1", "SIZEINKB", "5"), Layers.Doc("CONTENTID", "s2", "SIZEINKB", "9"));
            CVSearchResp byScore = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 1 } };

            CVSearchResp bySize = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            // With no SortFields set, the query sorts on score.
            Assert.Contains("sort=score+desc", byScore.rawQuery);
            // The trailing "&" shows that the caller's field, as szkb, is the whole sort parameter
            // and score is no longer added. Size 9 therefore ranks s2 before s1.
            Assert.Contains("sort=szkb+desc&", bySize.rawQuery);
            Assert.Equal(new[] { "s2", "s1" }, bySize.searchResult.resultItem.Select(i => i.documentId));
        }

        [Fact]
        public void AnalyticsCountsUnselectedFacetValuesWithoutNarrowingTheHits()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerAnalytics>(solr.NewCoreUrl());
            // Facet queries are switched on after Open here, not through Layers.Open.
            layer.EnableFacetQuery = true;
            Docs.Add(layer, Layers.Doc("CONTENTID", "a1", "CLIENTID", "2"), Layers.Doc("CONTENTID", "a2", "CLIENTID", "3"), Layers.Doc("CONTENTID", "a3", "CLIENTID", "3"));
            layer.AddFacet(new FacetInfo { name = "CLIENTID", stringParameter = new List<StringParameter> { new StringParameter { name = "2" }, new StringParameter { name = "3" } } });

            CVSearchResp response = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            // The unselected values 2 and 3 are counted but do not filter, so all three documents
            // are hits.
            Assert.Equal(3, response.proccessingInfo.totalHits);
            Assert.Equal(new[] { "2=1", "3=2" }, response.facetResults.facetResult.Single().stringParameter.Select(p => p.name + "=" + p.count).OrderBy(s => s));
        }

        [Fact]
        public void AnalyticsFiltersOnlyOnSelectedClassicFacetValues()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer analytics = Layers.Open<SolrQueryLayerAnalytics>(core);
            // Both layers share one core, and the three documents are added once through the plain
            // layer.
            IQueryLayer plain = Layers.Open<SolrQueryLayer>(core);
            Docs.Add(plain, Layers.Doc("CONTENTID", "a1", "CLIENTID", "2", "SIZEINKB", "5"), Layers.Doc("CONTENTID", "a2", "CLIENTID", "3", "SIZEINKB", "5"),
                Layers.Doc("CONTENTID", "a3", "CLIENTID", "3", "SIZEINKB", "500"));
            foreach (IQueryLayer layer in new[] { analytics, plain })
            {
                layer.EnableJSONFacets = false;
                layer.EnableFacetQuery = true;
                layer.AddFacet("CLIENTID", new StringParameter { name = "2" });
            }
            // Only the analytics layer gets this selected range.
            analytics.AddFacet("SIZEINKB", new RangeParameter { start = 0, end = 100, selected = true });

            // Trace: the range keeps a1 and a2 (size 5), and the unselected CLIENTID value does
            // not narrow them further, so the count is 2.
            Assert.Equal(2, analytics.Execute(analytics.BuildQuery("CONTENTID", "*"), 10, 0).proccessingInfo.totalHits);
            // The plain layer filters on the same unselected CLIENTID 2, which leaves only a1.
            Assert.Equal(1, plain.Execute(plain.BuildQuery("CONTENTID", "*"), 10, 0).proccessingInfo.totalHits);
        }

        [Fact]
        public void AllViewQueriesBothStateFieldsAndDropsViewOnlyFacets()
        {
            IQueryLayer layer = Layers.Open(new SolrQueryLayerAllView(true), solr.NewCoreUrl(), facets: true);
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "v1", "CISTATE", "1", "EMAIL_FROM_STRING", "Ann", "CLIENTID", "2"),
                Layers.Doc("CONTENTID", "v2", "cistate", "1", "EXT_NAME", "txt", "CLIENTID", "2"),
                Layers.Doc("CONTENTID", "v3", "CISTATE", "2", "CLIENTID", "3"));
            layer.AddFacet("EMAIL_FROM_STRING", null, 0, 0);

            // The CISTATE:1 query matches both v1 (upper-case field) and v2 (lower-case field). v3
            // is in state 2 and is not matched.
            CVSearchResp response = layer.Execute(layer.BuildQuery("CISTATE", "1"), 10, 0);

            Assert.Equal(new[] { "v1", "v2" }, response.searchResult.resultItem.Select(i => i.documentId).OrderBy(d => d));
            // The EMAIL_FROM_STRING facet added above does not come back; only CLIENTID does.
            Assert.Equal(new[] { "CLIENTID" }, response.facetResults.facetResult.Select(f => f.name));
            // The constructor flag chooses the field naming: true maps MODIFIEDTIME to
            // ModifiedTime, false to mtm.
            Assert.Equal("ModifiedTime", layer.GetDefaultSolrFieldName("MODIFIEDTIME"));
            Assert.Equal("mtm", Layers.Open(new SolrQueryLayerAllView(false), solr.NewCoreUrl()).GetDefaultSolrFieldName("MODIFIEDTIME"));
        }

        [Fact]
        public void CommonLayerRoutesWritesByTheRoutingKey()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerCommon>(solr.NewCoreUrl(), cloud: true);

            // The routing key reaches the decoded raw query lowercased and followed by "!".
            CVSearchResp inserted = layer.InsertDocuments(layer.BuildFinalUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "c1") }), Layers.Params("routingkey", "Tenant1"));

            Assert.Contains("_route_=tenant1!", System.Web.HttpUtility.UrlDecode(inserted.rawQuery));
            layer.Commit();
            // After the commit, the routed document is found by its id.
            Assert.Equal(1, layer.Execute(layer.BuildQuery("CONTENTID", "c1"), 10, 0).proccessingInfo.totalHits);
        }
    }
}
