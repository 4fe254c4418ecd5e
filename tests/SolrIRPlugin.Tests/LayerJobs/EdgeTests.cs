using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using SolrStandIn;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// The edge family (Edge, EdgeCloud, FS, CloudPaaS, OneDrive, SharePoint, NFS, NFSCloud, VirtualMachine,
    /// VirtualMachineCloud): v2 field names, their handlers and extra parameters, nfsCacheInfo and shareDetails.
    /// </summary>
    [Collection("solr")]
    public class EdgeTests
    {
        /// <summary>
        /// Empty write-option list for the calls that send no extra parameters.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> NoParams = new List<KeyValuePair<string, string>>();

        private readonly SolrStandInFixture solr;

        public EdgeTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void FsLayerWritesAndReadsItemsUnderV2Names()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayerFS>(solr.NewCoreUrl());
            // f1 repeats VIEW_USER_PERMISSIONS, giving a multi-valued field that is read back, in
            // order, as the allow list.
            string docs = Doc(layer, ("CONTENTID", "f1"), ("FILE_NAME", "plan.txt"), ("CI_URL", "C:\\docs\\plan.txt"), ("CVOWNER", "S-1-5-21"),
                    ("IS_PERMISSION_SET", "true"), ("VIEW_USER_PERMISSIONS", "alice"), ("VIEW_USER_PERMISSIONS", "bob"), ("DENY_VIEW_USER_PERMISSIONS", "eve"))
                + Doc(layer, ("CONTENTID", "f2"), ("FILE_NAME", "notes.txt"), ("CI_URL", "C:\\docs\\notes.txt"), ("CVOWNER", "S-1-5-22"))
                + Doc(layer, ("CONTENTID", "f3"), ("FILE_NAME", "plan.doc"), ("CI_URL", "C:\\old\\plan.doc"), ("CVOWNER", "S-1-5-23"));
            // COMMIT_ACTION "true" asks for a commit with the insert, before the search below
            // runs.
            layer.InsertDocuments(layer.BuildFinalUpdateQuery(docs), new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("COMMIT_ACTION", "true") });

            CVSearchResp response = layer.Execute(layer.BuildQuery("FILE_NAME", "plan"), 10, 0);

            // The FILE_NAME query for "plan" matches plan.txt and plan.doc in insert order, and
            // leaves out notes.txt.
            Assert.Equal(new[] { "f1", "f3" }, response.searchResult.resultItem.Select(i => i.documentId));
            GResultItem plan = response.searchResult.resultItem[0];
            Assert.Equal("plan.txt", plan.fileName);
            Assert.Equal("C:\\docs\\plan.txt", plan.filePath);
            // CVOWNER comes back as nfsCacheInfo.ownerInfo, not in shareDetails.
            Assert.Equal("S-1-5-21", plan.nfsCacheInfo.ownerInfo);
            Assert.True(plan.shareDetails.isPermissionSet);
            Assert.Equal(new[] { "alice", "bob" }, plan.shareDetails.permissions.allow.view.users);
            Assert.Equal(new[] { "eve" }, plan.shareDetails.permissions.deny.view.users);
            // f2 sets no permission fields, so it gets no shareDetails.
            Assert.Null(response.searchResult.resultItem[1].shareDetails);
        }

        [Fact]
        public void EachLayerSendsItsWritesToItsOwnHandlerWithItsExtraParameters()
        {
            using (SolrStandInServer server = new SolrStandInServer(SolrStandInFixture.FreePort()))
            {
                server.Start();
                // Insert, delete, update, prune versions, transaction; an invalid handler goes to select.
                Assert.Equal(new[] { "cvupdate", "cvupdate", "contentindex", "pruneversions", "transaction" }, Writes<SolrQueryLayerEdge>(server, "edge"));
                Assert.Equal(new[] { "cvupdate/v2", "cvdelete", "contentindex/v2", "pruneversions", "transaction" }, Writes<SolrQueryLayerEdgeCloud>(server, "edgecloud"));
                // FS prunes versions through pruneversions/v3, while NFSCloud below uses
                // pruneversions/v2.
                Assert.Equal(new[] { "cvupdate/v2", "cvdelete", "contentindex/v2", "pruneversions/v3", "select" }, Writes<SolrQueryLayerFS>(server, "fs"));
                Assert.Equal(new[] { "cvupdate/v2", "cvupdate/v2", "contentindex/v2", "pruneversions/v2", "transaction/v2" }, Writes<SolrQueryLayerNFSCloud>(server, "nfscloud"));
                // VirtualMachine sends both version pruning and transactions to select.
                Assert.Equal(new[] { "cvupdate/v2", "cvupdate/v2", "contentindex/v2", "select", "select" }, Writes<SolrQueryLayerVirtualMachine>(server, "vm"));

                IQueryLayer edge = SolrStandInFixture.Connect<SolrQueryLayerEdge>(server.BaseUrl + "/edge");
                // COMMIT_ACTION, MAX_VERSIONS and TRANSACTION_ID come out as the lowercase request
                // parameters checked next; datasourceName and enableExactSearch are left to the
                // base.
                edge.InsertDocuments(edge.BuildFinalUpdateQuery(Doc(edge, ("CONTENTID", "e1"))), Params("COMMIT_ACTION", "true", "MAX_VERSIONS", "3", "TRANSACTION_ID", "t9", "datasourceName", "box", "enableExactSearch", "true"));
                // Sent holds only the parameters of the newest request, so this checks the insert
                // just made.
                Assert.Subset(Sent(server), new HashSet<string> { "commit=true", "maxversions=3", "transactionid=t9", "disableAtomicCheck=true" });
                // Parameters the edge layer leaves to the base are sent once each.
                Assert.Single(server.RequestLog.Last().Split('?', '&'), p => p == "fm.dsname=box");
                // No extra parameters at all is allowed: the atomic check is still switched off.
                edge.InsertDocuments(edge.BuildFinalUpdateQuery(Doc(edge, ("CONTENTID", "e2"))), null);
                Assert.Contains("disableAtomicCheck=true", Sent(server));

                IQueryLayer nfs = SolrStandInFixture.Connect<SolrQueryLayerNFS>(server.BaseUrl + "/nfs");
                // UPDATE_ALL_EXTENTS becomes updateallextents, and COMMIT_ACTION "false" gives
                // softCommit=true instead of commit.
                nfs.UpdateDocuments(nfs.BuildFinalUpdateQuery(Doc(nfs, ("CONTENTID", "n1"))), Params("UPDATE_ALL_EXTENTS", "true", "COMMIT_ACTION", "false"));
                Assert.Subset(Sent(server), new HashSet<string> { "updateallextents=true", "softCommit=true", "disableAtomicCheck=true" });
            }
        }

        [Fact]
        public void NfsCloudItemsCarryTheirCacheInfo()
        {
            IQueryLayer layer = ConnectCloud<SolrQueryLayerNFSCloud>();
            // n1 sets every cache field, while n2 only has another extent number, so the query for
            // extent 3 finds n1 alone.
            string docs = Doc(layer, ("CONTENTID", "n1"), ("EXTENT_NUMBER", "3"), ("ENTITY_MODE", "420"), ("CACHE_STATUS", "2"),
                    ("DATE_DELETED", "1700000000123"), ("EXTENDED_ATTR", "user.tag=red"))
                + Doc(layer, ("CONTENTID", "n2"), ("EXTENT_NUMBER", "4"));
            layer.InsertDocuments(layer.BuildFinalUpdateQuery(docs), NoParams);

            NFSCacheInfo cache = layer.Execute(layer.BuildQuery("EXTENT_NUMBER", "3"), 10, 0).searchResult.resultItem.Single().nfsCacheInfo;

            Assert.Equal(3, cache.extentNumber);
            Assert.Equal(420, cache.mode);
            Assert.Equal(2, cache.cacheStatus);
            // DATE_DELETED exceeds the int range, so dateDeleted has to hold it as a 64-bit
            // number.
            Assert.Equal(1700000000123, cache.dateDeleted);
            Assert.Equal("user.tag=red", cache.extendedAttr);
        }

        [Fact]
        public void EachLayerMapsOnlyTheFieldsOfItsOwnTables()
        {
            IQueryLayer vmCloud = ConnectCloud<SolrQueryLayerVirtualMachineCloud>();
            // Two VM documents are written through the cloud connection, and the name query must
            // return v1 alone.
            vmCloud.InsertDocuments(vmCloud.BuildFinalUpdateQuery(Doc(vmCloud, ("CONTENTID", "v1"), ("VM_NAME", "web01")) + Doc(vmCloud, ("CONTENTID", "v2"), ("VM_NAME", "db01"))), NoParams);
            Assert.Equal("v1", vmCloud.Execute(vmCloud.BuildQuery("VM_NAME", "web01"), 10, 0).searchResult.resultItem.Single().documentId);

            IQueryLayer fs = SolrStandInFixture.Connect<SolrQueryLayerFS>(solr.NewCoreUrl());
            // No search runs here; BuildQuery only shows which Solr name FS resolves METADATA,
            // VM_NAME and DELETION_SEED to from its own tables.
            Assert.Equal("(IdxMetaData:x)", fs.BuildQuery("METADATA", "x"));
            Assert.Equal("(VMName:x)", fs.BuildQuery("VM_NAME", "x"));
            Assert.Equal("(DeletionSeed:1)", fs.BuildQuery("DELETION_SEED", "1"));
            // Names left out of a layer's own tables fall back to the base map.
            Assert.Equal("(deletionseed:1)", SolrStandInFixture.Connect<SolrQueryLayerCloudPaaS>(solr.NewCoreUrl()).BuildQuery("DELETION_SEED", "1"));
            // SharePoint lacks the VM table, so VM_NAME does not map to VMName for it.
            Assert.DoesNotContain("VMName", SolrStandInFixture.Connect<SolrQueryLayerSharePoint>(solr.NewCoreUrl()).BuildQuery("VM_NAME", "x"));
            // NFS maps FILE_NAME_STRING to conv_original.
            Assert.Equal("(conv_original:x)", SolrStandInFixture.Connect<SolrQueryLayerNFS>(solr.NewCoreUrl()).BuildQuery("FILE_NAME_STRING", "x"));
        }

        [Fact]
        public void OneDriveStartsAtTheGivenOffsetWhereFsStartsAtItsPage()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer oneDrive = SolrStandInFixture.Connect<SolrQueryLayerOneDrive>(core);
            oneDrive.InsertDocuments(oneDrive.BuildFinalUpdateQuery(string.Concat(Enumerable.Range(0, 10).Select(i => Doc(oneDrive, ("CONTENTID", "d" + i))))), NoParams);

            // OneDrive takes the offset as the first row, so 3 rows from offset 4 are d4, d5 and
            // d6.
            Assert.Equal(new[] { "d4", "d5", "d6" }, oneDrive.Execute("*:*", 3, 4).searchResult.resultItem.Select(i => i.documentId));
            IQueryLayer fs = SolrStandInFixture.Connect<SolrQueryLayerFS>(core);
            // FS on the same core, with the same arguments, starts one row earlier: d3 to d5.
            Assert.Equal(new[] { "d3", "d4", "d5" }, fs.Execute("*:*", 3, 4).searchResult.resultItem.Select(i => i.documentId));
        }

        /// <summary>
        /// Runs one of each write operation on a new layer and returns the handler path of every
        /// request they caused. Each path is cut after the core prefix and before the query string,
        /// so "/solr/edge/cvupdate?..." gives "cvupdate".
        /// </summary>
        private static string[] Writes<T>(SolrStandInServer server, string core) where T : IQueryLayer, new()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<T>(server.BaseUrl + "/" + core);
            // Log entries made before this call are skipped, so only this layer's five requests
            // are returned.
            int before = server.RequestLog.Count;
            string doc = layer.BuildFinalUpdateQuery(Doc(layer, ("CONTENTID", "w1")));
            layer.InsertDocuments(doc, NoParams);
            layer.DeleteDocuments("contentid:w1", NoParams);
            layer.UpdateDocuments(doc, NoParams);
            layer.DeleteVersions("contentid:w1", NoParams);
            layer.SubmitTransaction(doc, NoParams);
            return server.RequestLog.Skip(before).Select(r => r.Split('?')[0].Substring(("/solr/" + core + "/").Length)).ToArray();
        }

        private static HashSet<string> Sent(SolrStandInServer server)
        {
            // Takes the query string of the newest logged request and splits it into name=value
            // strings.
            return new HashSet<string>(server.RequestLog.Last().Split('?')[1].Split('&'));
        }

        private static List<KeyValuePair<string, string>> Params(params string[] keysAndValues)
        {
            // Pairs consecutive strings as key and value; with 5 strings the integer division
            // gives 2 pairs, and the last string is dropped.
            return Enumerable.Range(0, keysAndValues.Length / 2).Select(i => new KeyValuePair<string, string>(keysAndValues[2 * i], keysAndValues[2 * i + 1])).ToList();
        }

        private IQueryLayer ConnectCloud<T>() where T : IQueryLayer, new()
        {
            HostInfo host = SolrStandInFixture.Host(solr.NewCoreUrl());
            // Cloud mode is set on the HostInfo before Initialize, which must succeed with this
            // single host.
            host.IsCloud = true;
            IQueryLayer layer = new T();
            Assert.True(layer.Initialize(new List<HostInfo> { host }));
            return layer;
        }

        private static string Doc(IQueryLayer layer, params (string Field, string Value)[] fields)
        {
            // Each pair becomes one field fragment, and the list is folded into one document
            // string; repeated field names stay separate entries.
            return layer.BuildUpdateQuery(fields.Select(f => layer.BuildUpdateQuery(f.Field, f.Value)).ToList());
        }
    }
}
