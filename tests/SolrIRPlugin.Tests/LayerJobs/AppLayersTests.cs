using System.Linq;
using DM2ContentIndexingMsg;
using IdxMetadataMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// Teams, D365, AzureAD: teamsItem, d365Item and azureADItem filled from the documents' fields.
    /// </summary>
    [Collection("solr")]
    public class AppLayersTests
    {
        private readonly SolrStandInFixture solr;

        public AppLayersTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void TeamsItemsCarryTheirTeamChannelAndConversationParts()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerTeams>(solr.NewCoreUrl());
            // Two of the three documents share the team name. t1 is a channel document with a
            // creation time, and t2 is a conversation document with subject, replies and
            // attachment count.
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "t1", "TEAMS_NAME", "Sales", "TEAMS_CHANNEL_TYPE", "standard", "CV_OBJECT_GUID", "g1", "FILE_CREATEDTIME", "2024-01-02T00:00:00Z"),
                Layers.Doc("CONTENTID", "t2", "TEAMS_NAME", "Sales", "TEAMS_CONV_SUBJECT", "Kick-off", "TEAMS_CONV_HAS_REPLIES", "true", "TEAMS_CONV_ATTACHMENT_COUNT", "2"),
                Layers.Doc("CONTENTID", "t3", "TEAMS_NAME", "Ops"));

            CVSearchResp response = layer.Execute(layer.BuildQuery("TEAMS_NAME", "Sales"), 10, 0);

            // Only t1 and t2 match; the Ops document t3 must be left out of the count.
            Assert.Equal(2, response.proccessingInfo.totalHits);
            TeamsData channel = response.searchResult.resultItem.Single(i => i.documentId == "t1").appSpecific.teamsItem;
            TeamsData conversation = response.searchResult.resultItem.Single(i => i.documentId == "t2").appSpecific.teamsItem;
            Assert.Equal("Sales", channel.srcTeamInfo.srcTeamName);
            Assert.Equal("standard", channel.channelData.channelType);
            // The creation-time string comes back as 1704153600, the whole seconds since the Unix
            // epoch for that UTC instant.
            Assert.Equal(1704153600, channel.createdTime);
            // A document with no TEAMS_CONV_* fields gets no convData, so a null convData marks a
            // channel item.
            Assert.Null(channel.convData);
            Assert.Equal("g1", response.searchResult.resultItem.Single(i => i.documentId == "t1").cvObjectGuid);
            Assert.Equal("Kick-off", conversation.convData.teamsConvSubject);
            // The stored texts "true" and "2" come back typed, as a bool and an unsigned count
            // (2u).
            Assert.True(conversation.convData.teamsConvHasReplies);
            Assert.Equal(2u, conversation.convData.teamsConvAttachmentCount);
        }

        [Fact]
        public void D365ItemsCarryTheirRecordFields()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerD365>(solr.NewCoreUrl());
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "d1", "D365_NAME", "Acme", "D365_OBJECT_TYPE", "2", "D365_OWNER_NAME", "Ann", "D365_ENTITY_NAME", "account"),
                Layers.Doc("CONTENTID", "d2", "D365_NAME", "Beta", "D365_ENTITY_NAME", "account"));

            CVSearchResp response = layer.Execute(layer.BuildQuery("D365_ENTITY_NAME", "account"), 10, 0);

            D365Data acme = response.searchResult.resultItem.Single(i => i.documentId == "d1").appSpecific.d365Item;
            Assert.Equal("Acme", acme.name);
            // D365_OBJECT_TYPE is stored as the text "2" and read back as the enum member with
            // that number.
            Assert.Equal((D365ObjectType)2, acme.type);
            Assert.Equal("Ann", acme.ownerName);
            // d2 has no owner or object type, but its name is still filled.
            Assert.Equal("Beta", response.searchResult.resultItem.Single(i => i.documentId == "d2").appSpecific.d365Item.name);
        }

        [Fact]
        public void DirectoryItemsFillOnlyTheBlockOfTheirObjectType()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerAzureAD>(solr.NewCoreUrl());
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "u1", "AD_OBJECT_TYPE", "1", "AD_USER_PRINCIPAL_NAME", "ann@example.com", "AD_DISPLAYNAME", "Ann"),
                Layers.Doc("CONTENTID", "g1", "AD_OBJECT_TYPE", "2", "AD_DISPLAYNAME", "Admins", "AD_VISIBILITY", "Private"),
                Layers.Doc("CONTENTID", "x1", "AD_OBJECT_TYPE", "42", "AD_USER_PRINCIPAL_NAME", "lost@example.com", "AD_DISPLAYNAME", "Odd"));

            // CONTENTID:* matches every document, including the one whose object type is 42.
            CVSearchResp response = layer.Execute(layer.BuildQuery("CONTENTID", "*"), 10, 0);

            AzureADDataV2 user = response.searchResult.resultItem.Single(i => i.documentId == "u1").appSpecific.azureADItem;
            AzureADDataV2 group = response.searchResult.resultItem.Single(i => i.documentId == "g1").appSpecific.azureADItem;
            AzureADDataV2 odd = response.searchResult.resultItem.Single(i => i.documentId == "x1").appSpecific.azureADItem;
            // Object type 1 becomes USER and fills userData and commonData; type 2 fills groupData
            // instead.
            Assert.Equal(AzureADObjectType.USER, user.objType);
            Assert.Equal("ann@example.com", user.userData.userPrincipalName);
            Assert.Equal("Ann", user.commonData.displayName);
            Assert.Null(user.groupData);
            Assert.Equal("Private", group.groupData.visibility);
            Assert.Null(group.userData);
            // For object type 42 only commonData is filled. Its principal name goes nowhere,
            // because no user block is made.
            Assert.Equal("Odd", odd.commonData.displayName);
            Assert.Null(odd.userData);
        }

        [Fact]
        public void WriteOptionsBecomeTheLayersRequestParameters()
        {
            IQueryLayer teams = Layers.Open<SolrQueryLayerTeams>(solr.NewCoreUrl());
            IQueryLayer d365 = Layers.Open<SolrQueryLayerD365>(solr.NewCoreUrl());
            IQueryLayer directory = Layers.Open<SolrQueryLayerAzureAD>(solr.NewCoreUrl());
            // Only the Teams core gets documents. The D365 and AzureAD layers each send a single
            // write below and are never searched.
            Docs.Add(teams, Layers.Doc("CONTENTID", "t1", "TEAMS_NAME", "Sales"), Layers.Doc("CONTENTID", "t2", "TEAMS_NAME", "Ops"));

            // CommitChanges "true" must reach the request as commit=true, and the deletion of the
            // Ops document must show in the next query.
            CVSearchResp deleted = teams.DeleteDocuments(teams.BuildQuery("TEAMS_NAME", "Ops"), Layers.Params("CommitChanges", "true"));
            // CommitBatchSize 50 becomes updateRows=50, and CommitChanges "no" turns into
            // softCommit=true instead of a hard commit.
            CVSearchResp inserted = d365.InsertDocuments(d365.BuildFinalUpdateQuery(new System.Collections.Generic.List<string> { d365.BuildUpdateQuery("CONTENTID", "d1") }),
                Layers.Params("CommitBatchSize", "50", "CommitChanges", "no"));
            // The option key Commit with "true" also becomes commit=true.
            CVSearchResp updated = directory.UpdateDocuments(directory.BuildFinalUpdateQuery(new System.Collections.Generic.List<string> { directory.BuildUpdateQuery("CONTENTID", "u1") }),
                Layers.Params("Commit", "true"));

            Assert.Contains("commit=true", deleted.rawQuery);
            Assert.Equal("t1", teams.Execute(teams.BuildQuery("CONTENTID", "*"), 10, 0).searchResult.resultItem.Single().documentId);
            Assert.Contains("updateRows=50&softCommit=true", inserted.rawQuery);
            Assert.Contains("commit=true", updated.rawQuery);
        }
    }
}
