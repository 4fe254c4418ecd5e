/*
 * Builds search containers, query refinements and result collections in memory and checks what
 * survives a DataContractSerializer round trip. The container test sets shared ordering, facets
 * and refinement info once at container level and expects every context to carry them after the
 * round trip. It also expects each context's refinement to take the context Identifier as its
 * EngineID. The facet test needs no serialization and checks which duplicate facets a refinement
 * or result transform drops. The RoundTrip helper at the bottom is shared by the two wire tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using Xunit;

namespace SolrIRPlugin.Tests.PelvevelHelpers
{
    /// <summary>
    /// The caller-side search request and result model: what a caller builds, and what arrives after it is sent
    /// as a data contract.
    /// </summary>
    public class SearchRequestModelTests
    {
        [Fact]
        public void ContainerGivesEachContextTheCommonSettingsAndCrossesTheWire()
        {
            IRSearchContainer container = new IRSearchContainer { Name = "audit" };
            container.ProcessingInfo = new QueryProcessingInfo();
            // Each accepted context reports true; the loop at the end expects the container's
            // settings copied into every one of them.
            Assert.True(container.AddSearchContext(new IRContextInfo { Identifier = "mail" }));
            Assert.True(container.AddSearchContext(new IRContextInfo { Identifier = "files" }));
            // A null context is refused with false rather than an exception.
            Assert.False(container.AddSearchContext(null));
            // Ordering, two facets and one refinement info entry are set once on the
            // container-level refinement only.
            IRQueryRefinement refinement = new IRQueryRefinement("r1") { ResultOrdering = OrderingStyle.Descending };
            refinement.AddFacet(new IRQueryFacet { ID = "size", Name = "SIZEINKB" });
            refinement.AddFacet(new IRQueryFacet { ID = "from", Name = "EMAIL_FROM" });
            ((DataGroup)refinement.InfoForQueryRefinement).AddInfoForQueryRefinement("prev", "previous query", "EMAIL_SUBJECT:report", null);
            container.QueryModifications = refinement;

            IRSearchContainer received = RoundTrip(container);

            // After the round trip the container-level refinement has an empty EngineID, while
            // each context's copy carries its own Identifier.
            Assert.Equal(string.Empty, received.QueryModifications.EngineID);
            Assert.Equal(new[] { "mail", "files" }, received.ContextSet.Select(c => c.QueryModifications.EngineID));
            // The container that was sent reports the per-context EngineIDs too, checked after it
            // was written.
            Assert.Equal(new[] { "mail", "files" }, container.ContextSet.Select(c => c.QueryModifications.EngineID));
            foreach (IRContextInfo context in received.ContextSet)
            {
                Assert.NotNull(context.ProcessingInfo);
                Assert.Equal(OrderingStyle.Descending, context.QueryModifications.ResultOrdering);
                Assert.Equal(new[] { "size", "from" }, context.QueryModifications.Facets.Select(f => f.ID));
                Assert.Equal("EMAIL_SUBJECT:report", ((DataGroup)context.QueryModifications.InfoForQueryRefinement).InfoForQueryRefinement.Single().Data);
            }
        }

        [Fact]
        public void FacetSetsDropOnlyFacetsSharingAnIdNameOrFriendlyName()
        {
            // Trace of the list below: "SIZE" is dropped against "size" by ID ignoring case.
            // "sender" is dropped because its Name "email_from" matches "EMAIL_FROM". "mtime" is
            // dropped because its FriendlyName "modified" matches "Modified". The empty-ID entry
            // is kept even though its Name equals the "ext" entry's.
            IRQueryRefinement refinement = new IRQueryRefinement("r");
            refinement.Facets = new List<IRQueryFacet>
            {
                new IRQueryFacet { ID = "size", Name = "SIZEINKB" },
                new IRQueryFacet { ID = "SIZE", Name = "other" },
                new IRQueryFacet { ID = "from", Name = "EMAIL_FROM" },
                new IRQueryFacet { ID = "sender", Name = "email_from" },
                new IRQueryFacet { ID = "date", Name = "MODIFIED", FriendlyName = "Modified" },
                new IRQueryFacet { ID = "mtime", Name = "MTIME", FriendlyName = "modified" },
                new IRQueryFacet { ID = "ext", Name = "EXT_NAME" },
                new IRQueryFacet { ID = "", Name = "EXT_NAME" }
            };
            Assert.Equal(new[] { "size", "from", "date", "ext", "" }, refinement.Facets.Select(f => f.ID));
            // Removal by Name reports true, and the facet is then gone when looked up by its ID.
            Assert.True(refinement.RemoveFacetByName("EMAIL_FROM"));
            Assert.Null(refinement.GetFacetByID("from"));

            IRResultTransform transform = new IRResultTransform("t");
            // AddFacets applies the same ID check ignoring case, so "B" is dropped after "b".
            transform.AddFacets(new List<IRResultFacet>
            {
                new IRResultFacet { ID = "a", Name = "A" },
                new IRResultFacet { ID = "b", Name = "B" },
                new IRResultFacet { ID = "B", Name = "C" }
            });
            Assert.Equal(new[] { "a", "b" }, transform.Facets.Select(f => f.ID));
        }

        [Fact]
        public void ResultCollectionKeepsItsItemsAndFacetsAcrossTheWire()
        {
            // EngineID is set directly here rather than derived from a context.
            IRResultCollection results = new IRResultCollection { EngineID = "mail" };
            // The nested resultItem list is usable straight after construction, with no setup.
            results.IndividualResponse.resultItems.resultItem.Add(new GResultItem { documentId = "a" });
            results.IndividualResponse.resultItems.resultItem.Add(new GResultItem { documentId = "b" });
            results.resultXformation = new IRResultTransform("t1") { AppliedOrdering = OrderingStyle.Ascending };
            results.resultXformation.AddFacet(new IRResultFacet { ID = "size", Name = "SIZEINKB" });
            results.resultXformation.AddFacet(new IRResultFacet { ID = "from", Name = "EMAIL_FROM" });

            IRResultCollection received = RoundTrip(results);

            Assert.Equal(new[] { "a", "b" }, received.IndividualResponse.resultItems.resultItem.Select(i => i.documentId));
            Assert.Equal("mail", received.EngineID);
            Assert.Equal(OrderingStyle.Ascending, received.resultXformation.AppliedOrdering);
            Assert.Equal("EMAIL_FROM", received.resultXformation.GetFacetByID("from").Name);
            // Exactly two facets arrive, so the round trip adds no duplicates.
            Assert.Equal(2, received.resultXformation.Facets.Count);
        }

        /// <summary>
        /// Serializes value for the static type T into a memory stream and reads a new object graph
        /// back from it. Rewinding to position 0 is required, since otherwise ReadObject starts at
        /// the end of the written data.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
