/*
 * Holds the transform applied to a result: facets kept unique by IRResultFacetComparer, the
 * ordering that was applied, an engine ID and a DataGroup of refinement data. Unlike
 * IRQueryRefinement, the facet set is created only when AddFacet or AddFacets first runs. Lookups
 * by name, ID or friendly name use Enumerable.First and match case-sensitively. Removal by name
 * ignores case and removes every match.
 */
using System.Collections;
using System.Collections.Generic;
using Pelvevel.InfoRetrieval.Search.Utils;
using System.Linq;
using System;
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    [KnownType(typeof(DataGroup))]
    public class IRResultTransform
    {
        #region ctor
        /// <summary>
        /// The ordering and DataGroup are set before the id check; a null or empty id still throws
        /// System.Exception.
        /// </summary>
        public IRResultTransform(string id)
        {
            this.AppliedOrdering = OrderingStyle.None;
            this.refinementInfo = new DataGroup();

            if (string.IsNullOrEmpty(id))
                throw new System.Exception("Null/Empty Identifier for ResultTransform Object");

            this.ID = id;
        }
        #endregion

        #region public interface
        [DataMember]
        public ICollection<IRResultFacet> Facets
        {
            // The constructor does not create the set, so this returns null until AddFacet or
            // AddFacets has run. Setting merges, as for IRQueryRefinement (and lets the facets be read back).
            get { return this.facets; }
            set { AddFacets(value); }
        }
        public void AddFacets(ICollection<IRResultFacet> paramFacets)
        {
            if (paramFacets == null)
                return;
            if (facets == null)
                facets = new HashSet<IRResultFacet>(new IRResultFacetComparer());

            foreach (var facet in paramFacets)
                facets.Add(facet);
        }
        public void AddFacet(IRResultFacet paramFacet)
        {
            if (paramFacet == null)
                return;
            if (facets == null)
                facets = new HashSet<IRResultFacet>(new IRResultFacetComparer());

            facets.Add(paramFacet);
        }
        /// <summary>
        /// First throws InvalidOperationException when no facet matches, and ArgumentNullException
        /// while the set is still null, so callers must know the facet exists; matching is
        /// case-sensitive.
        /// </summary>
        public IRResultFacet GetFacetByName(string paramName)
        {
            if (!string.IsNullOrEmpty(paramName))
                return facets.First(facet => string.Compare(facet.Name, paramName) == 0);
            else
                return null;
        }
        /// <summary>
        /// Unlike the lookups, this ignores case, skips null or unnamed facets and removes all
        /// matches in one RemoveWhere pass; it returns true when at least one was removed, and
        /// false while the set is null.
        /// </summary>
        public bool RemoveFacetByName(string paramName)
        {
            bool ret = false;
            if (facets != null && !string.IsNullOrEmpty(paramName))
                ret = facets.RemoveWhere(facet => facet != null &&
                                                               !string.IsNullOrEmpty(facet.Name) &&
                                                               string.Compare(facet.Name, paramName, true) == 0) > 0;
            return ret;

        }
        /// <summary>
        /// Same First-based behaviour as GetFacetByName, comparing ID case-sensitively.
        /// </summary>
        public IRResultFacet GetFacetByID(string paramId)
        {
            if (!string.IsNullOrEmpty(paramId))
                return facets.First(facet => string.Compare(facet.ID, paramId) == 0);
            else
                return null;
        }
        /// <summary>
        /// Same First-based behaviour, comparing FriendlyName case-sensitively.
        /// </summary>
        public IRResultFacet GetFacetByFriendlyName(string paramFriendlyName)
        {
            if (!string.IsNullOrEmpty(paramFriendlyName))
                return facets.First(facet => string.Compare(facet.FriendlyName, paramFriendlyName) == 0);
            else
                return null;
        }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public OrderingStyle AppliedOrdering { get; set; }

        [DataMember]
        public string EngineID { get; set; }
        
        [DataMember]
        public object InfoForQueryRefinement
        {
            get { return this.refinementInfo; }
            // As in IRQueryRefinement, a value that is not a DataGroup becomes null through the as
            // cast.
            set { DataGroup data = value as DataGroup; this.refinementInfo = data; }
        }
        #endregion

        #region private stuffs
        /// <summary>
        /// Null until the first AddFacet or AddFacets. IRResultFacetComparer makes adding a facet
        /// that shares ID, Name or set FriendlyName with a held one a no-op.
        /// </summary>
        protected HashSet<IRResultFacet> facets;
        protected DataGroup refinementInfo;
        #endregion
    }
}
