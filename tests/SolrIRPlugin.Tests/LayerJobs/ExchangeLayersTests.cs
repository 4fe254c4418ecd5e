/*
 * Tests the Exchange mailbox layers on three mails written by AddMails. It covers searches with
 * values escaped by ProcessStringParameterPhrase, the eMail block of result items and the names
 * facets come back under. It also covers how cloud mode or the layer type switches the field
 * names, filtering by a selected folder, and what atomic updates and inserts report back.
 */
using System.Collections.Generic;
using System.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// ExchangeIdx, ExchangeIdxCloud, ExchangeIdxV2Schema, DatacubeExchange: escaped values, e-mail items and the
    /// facet field names of the cloud mailbox index.
    /// </summary>
    [Collection("solr")]
    public class ExchangeLayersTests
    {
        private readonly SolrStandInFixture solr;

        public ExchangeLayersTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        /// <summary>
        /// Mails a and c share a subject containing '+', and b's subject has no '+'; a and b are in
        /// Inbox and c is in Sent.
        /// </summary>
        private static void AddMails(IQueryLayer layer)
        {
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "a", "EMAIL_SUBJECT", "Budget a+b", "FOLDER_PATH", "Inbox", "EMAIL_FROM_STRING", "Ann"),
                Layers.Doc("CONTENTID", "b", "EMAIL_SUBJECT", "Budget ab", "FOLDER_PATH", "Inbox", "EMAIL_FROM_STRING", "Bob"),
                Layers.Doc("CONTENTID", "c", "EMAIL_SUBJECT", "Budget a+b", "FOLDER_PATH", "Sent", "EMAIL_FROM_STRING", "Cy"));
        }

        [Fact]
        public void MailboxSearchEscapesTheValueAndReturnsEmailItemsUnderClientFacetNames()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerExchangeIdxV2Schema>(solr.NewCoreUrl());
            layer.EnableFacetQuery = true;
            AddMails(layer);
            // The facet is requested as EMAIL_FOLDER_SORT but returned under FOLDER_PATH, as
            // asserted below.
            layer.AddFacet("EMAIL_FOLDER_SORT", null, 0, 0);

            // Because the phrase is escaped, b's subject "Budget ab" must not match a+b.
            CVSearchResp response = layer.Execute(layer.BuildQuery("EMAIL_SUBJECT", layer.ProcessStringParameterPhrase("a+b")), 10, 0);

            Assert.Equal(new[] { "a", "c" }, response.searchResult.resultItem.Select(i => i.documentId).OrderBy(d => d));
            Assert.All(response.searchResult.resultItem, i => Assert.Equal("Budget a+b", i.appSpecific.eMail.subject));
            FacetInfo folders = response.facetResults.facetResult.Single();
            Assert.Equal("FOLDER_PATH", folders.name);
            Assert.Equal(new[] { "Inbox", "Sent" }, folders.stringParameter.Select(p => p.name).OrderBy(n => n));
        }

        [Fact]
        public void EscapingQuotesOnceAndTakesWildcardsLiterally()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerExchangeIdx>(solr.NewCoreUrl());

            // Plain values are wrapped in quotes with '+' escaped, and already quoted input is not
            // quoted again. Values with a ':' and a space are quoted too, and a trailing '*' is
            // escaped without quotes, so it is matched literally.
            Assert.Equal("\"a\\+b\"", layer.ProcessStringParameterPhrase("a+b"));
            Assert.Equal("\"a\\+b\"", layer.ProcessStringParameterPhrase("\"a+b\""));
            Assert.Equal("\"a\\:b c\"", layer.ProcessStringParameterPhrase("a:b c"));
            Assert.Equal("ab\\*", layer.ProcessStringParameterPhrase("ab*"));
            // The base SolrQueryLayer quotes the value but leaves the '+' unescaped.
            Assert.Equal("\"a+b\"", Layers.Open<SolrQueryLayer>(solr.NewCoreUrl()).ProcessStringParameterPhrase("a+b"));
        }

        [Fact]
        public void CloudMailboxLayersUseEmailFieldNamesOnlyInCloudModeOrByType()
        {
            // ExchangeIdx in cloud mode and ExchangeIdxCloud outside it both map EMAIL_SUBJECT to
            // conv; only ExchangeIdxCloud in cloud mode gives Subject.
            Assert.Equal("conv", Layers.Open<SolrQueryLayerExchangeIdx>(solr.NewCoreUrl(), cloud: true).GetDefaultSolrFieldName("EMAIL_SUBJECT"));
            Assert.Equal("conv", Layers.Open<SolrQueryLayerExchangeIdxCloud>(solr.NewCoreUrl()).GetDefaultSolrFieldName("EMAIL_SUBJECT"));
            Assert.Equal("Subject", Layers.Open<SolrQueryLayerExchangeIdxCloud>(solr.NewCoreUrl(), cloud: true).GetDefaultSolrFieldName("EMAIL_SUBJECT"));
            // MODIFIEDTIME maps to ReceivedTime both for DatacubeExchange in cloud mode and for
            // the V2 schema layer without it.
            Assert.Equal("ReceivedTime", Layers.Open<SolrQueryLayerDatacubeExchange>(solr.NewCoreUrl(), cloud: true).GetDefaultSolrFieldName("MODIFIEDTIME"));
            Assert.Equal("ReceivedTime", Layers.Open<SolrQueryLayerExchangeIdxV2Schema>(solr.NewCoreUrl()).GetDefaultSolrFieldName("MODIFIEDTIME"));
        }

        [Fact]
        public void SelectedFolderFiltersOnTheSortFieldAndStaysSelected()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerDatacubeExchange>(solr.NewCoreUrl(), cloud: true);
            layer.EnableFacetQuery = true;
            AddMails(layer);
            // Selecting Inbox filters on Folder_sort, which the raw query shows once URL-decoded.
            layer.AddFacet("FOLDER_PATH", new StringParameter { name = "Inbox", selected = true });

            CVSearchResp response = layer.Execute(layer.BuildQuery("EMAIL_SUBJECT", "Budget"), 10, 0);

            Assert.Contains("Folder_sort", System.Web.HttpUtility.UrlDecode(response.rawQuery));
            Assert.Equal(new[] { "a", "b" }, response.searchResult.resultItem.Select(i => i.documentId).OrderBy(d => d));
            StringParameter inbox = response.facetResults.facetResult.Single(f => f.name == "FOLDER_PATH").stringParameter.Single(p => p.selected);
            // The selected Inbox value still counts its two mails after the filter.
            Assert.Equal(2, inbox.count);
        }

        [Fact]
        public void ContentIndexUpdatesAreParsedInFullAndInsertsOnlyCountRows()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerExchangeIdxCloud>(solr.NewCoreUrl(), cloud: true);
            AddMails(layer);
            // One SET of EMAIL_FROM_STRING on the document that the CONTENTID query for b matches,
            // wrapped as a complete atomic update.
            string update = layer.BuildFinalAtomicUpdateQuery(new List<string> { layer.BuildAtomicUpdateQuery(
                new List<string> { layer.BuildAtomicUpdateQuery("EMAIL_FROM_STRING", "Dee", null, OperationType.SET) }, layer.BuildQuery("CONTENTID", "b"), false, true) });

            // UPDATE_ROWS "ten" is not a number, and the request carries updateRows=0.
            CVSearchResp updated = layer.UpdateDocuments(update, Layers.Params("UPDATE_ROWS", "ten", "COMMIT_ACTION", "true"));
            CVSearchResp inserted = layer.InsertDocuments(layer.BuildFinalUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "d") }), null);

            Assert.Contains("updateRows=0&commit=true&disableAtomicCheck=true", updated.rawQuery);
            // The insert leaves rawQuery null and reports its single row in totalHits.
            Assert.Null(inserted.rawQuery);
            Assert.Equal(1, inserted.proccessingInfo.totalHits);
            // The search for the new sender finds b, showing the atomic update reached that
            // document.
            CVSearchResp dee = layer.Execute(layer.BuildQuery("EMAIL_FROM_STRING", "Dee"), 10, 0);
            Assert.Equal("b", dee.searchResult.resultItem.Single().documentId);
        }
    }
}
