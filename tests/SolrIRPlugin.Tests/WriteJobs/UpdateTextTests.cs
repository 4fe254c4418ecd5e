/*
 * Pins the exact field text that BuildUpdateQuery and BuildAtomicUpdateQuery write. It then checks
 * on a live core that an empty atomic value clears a field and that a match value replaces only
 * the values it matches. Client names map to index names, such as EMAIL_SUBJECT to conv and TAGS
 * to tags, and values are wrapped in CDATA.
 */
using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.WriteJobs
{
    /// <summary>
    /// The rules of the update text the builders write (control characters, CDATA, null="true", replace).
    /// </summary>
    [Collection("solr")]
    public class UpdateTextTests
    {
        private readonly SolrStandInFixture solr;

        public UpdateTextTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void ControlCharactersAreStrippedExceptFromBodyAndContent()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());

            Assert.Equal("<field name=\"conv\"><![CDATA[ab\tc]]></field>", layer.BuildUpdateQuery("EMAIL_SUBJECT", "a\u0001b\tc\u001F"));
            // body and content keep their control characters, in plain fields and in atomic adds
            // alike; a set on the subject still strips them.
            Assert.Equal("<field name=\"body\"><![CDATA[a\u0001b]]></field>", layer.BuildUpdateQuery("BODY", "a\u0001b"));
            Assert.Equal("<field name=\"content\"><![CDATA[a\u0001b]]></field>", layer.BuildUpdateQuery("content", "a\u0001b"));
            Assert.Equal("<field name=\"body\" update=\"add\" ><![CDATA[x\u0002]]></field>", layer.BuildAtomicUpdateQuery("BODY", "x\u0002", null, OperationType.ADD));
            Assert.Equal("<field name=\"conv\" update=\"set\" ><![CDATA[x]]></field>", layer.BuildAtomicUpdateQuery("EMAIL_SUBJECT", "x\u0002", null, OperationType.SET));
        }

        [Fact]
        public void AnEmptyAtomicValueIsSentAsNullAndAMatchQueryAsReplace()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());

            // An empty or null value writes no CDATA but null="true"; the true flag writes
            // update="set".
            Assert.Equal("<field name=\"tags\" update=\"set\"  null=\"true\"></field>", layer.BuildAtomicUpdateQuery("TAGS", "", null, true));
            Assert.Equal("<field name=\"tags\" update=\"add\"  null=\"true\"></field>", layer.BuildAtomicUpdateQuery("TAGS", null, null, OperationType.ADD));
            // Any match value turns the operation into replace, here despite REMOVE, and the match
            // text is XML-escaped.
            Assert.Equal("<field name=\"tags\" update=\"replace\"  match=\"a&amp;&lt;b\"><![CDATA[new]]></field>", layer.BuildAtomicUpdateQuery("TAGS", "new", "a&<b", OperationType.REMOVE));

            Docs.Add(layer, Item.Of("CONTENTID", "a", "TAGS", "old1"), Item.Of("CONTENTID", "b", "TAGS", "old2"));
            List<string> docs = new List<string>
            {
                layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "a"), layer.BuildAtomicUpdateQuery("TAGS", "", null, false) }),
                layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "b"), layer.BuildAtomicUpdateQuery("TAGS", "new2", "old*", OperationType.SET) })
            };
            layer.UpdateDocuments(layer.BuildFinalAtomicUpdateQuery(docs), null);

            // a's empty value cleared its tags, and b's old2 matched old* and was replaced by
            // new2, so no old tag remains.
            Assert.Equal("b", Item.Ids(layer.Execute("tags:*", 10, 0)));
            Assert.Equal("b", Item.Ids(layer.Execute("tags:new2", 10, 0)));
            Assert.Equal("", Item.Ids(layer.Execute("tags:old*", 10, 0)));
        }
    }
}
