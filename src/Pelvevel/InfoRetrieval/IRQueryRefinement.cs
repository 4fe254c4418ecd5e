/*
 * Holds a query refinement: a set of facets kept unique by IRQueryFacetComparer, ordering and
 * boolean operator settings, an engine ID and a DataGroup of refinement data. Facets come in
 * through AddFacet, AddFacets or the Facets setter, which all merge into the set. They are found
 * or removed by ID, Name or FriendlyName with case-sensitive lookups. The constructor requires a
 * non-empty id and fills in defaults, and the object-typed InfoForQueryRefinement holds only a
 * DataGroup.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Pelvevel.InfoRetrieval.Search.Utils;
using System.Linq;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    [KnownType(typeof(DataGroup))]
    public class IRQueryRefinement
    {
        #region ctor
        /// <summary>
        /// DataContractSerializer does not run this constructor, so a deserialized instance has
        /// only what its data members set; AddFacet and AddFacets create the set again when it is
        /// null.
        /// </summary>
        public IRQueryRefinement(string id)
        {       
            if (string.IsNullOrEmpty(id))
                throw new System.Exception("Null/Empty Identifier for QueryRefinement Object");

            this.refinementInfo = new DataGroup();

            this.ID                     = id;
            this.FacetOperator          = IRBooleanOperator.FTAnd;

            this.ResultOrdering         = OrderingStyle.None;

            // With this comparer, Add ignores a facet whose ID, Name or set FriendlyName matches
            // one already held, ignoring case; the facet added first stays.
            this.facets                 = new HashSet<IRQueryFacet>(new IRQueryFacetComparer());
        }
        #endregion
      

        #region public interface
       #region refinement
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public ICollection<IRQueryFacet> Facets
        {
            get { return this.facets; }
            // Assigning merges into the existing set rather than replacing it, and assigning null
            // leaves the set unchanged.
            set { AddFacets(value); }
        }
        public void AddFacets(ICollection<IRQueryFacet> paramFacets)
        {
            if (paramFacets == null)
                return;
            if (facets == null)
                facets = new HashSet<IRQueryFacet>(new IRQueryFacetComparer());

            foreach (var facet in paramFacets)
                facets.Add(facet);
        }
        public void AddFacet(IRQueryFacet paramFacet)
        {
            if (paramFacet == null)
                return;
            if (facets == null)
                facets = new HashSet<IRQueryFacet>(new IRQueryFacetComparer());

            facets.Add(paramFacet);
        }
        /// <summary>
        /// Lookups use case-sensitive string.Compare while the set's comparer ignores case: with
        /// "Price" held, GetFacetByName("price") returns null, yet adding a facet named "price" is
        /// rejected as a duplicate. A null or empty name returns null.
        /// </summary>
        public IRQueryFacet GetFacetByName(string paramName)
        {
            if (!string.IsNullOrEmpty(paramName))
                return facets.FirstOrDefault(facet => string.Compare(facet.Name, paramName) == 0);
            else
                return null;
        }
        public IRQueryFacet GetFacetByID(string paramId)
        {
            if (!string.IsNullOrEmpty(paramId))
                return facets.FirstOrDefault<IRQueryFacet>(facet => string.Compare(facet.ID, paramId) == 0);
            else
                return null;
        }
        public IRQueryFacet GetFacetByFriendlyName(string paramFriendlyName)
        {
            if (!string.IsNullOrEmpty(paramFriendlyName))
                return facets.FirstOrDefault<IRQueryFacet>(facet => string.Compare(facet.FriendlyName, paramFriendlyName) == 0);
            else
                return null;
        }

        /// <summary>
        /// Remove goes through the set's comparer, so the facet found by the lookup is removed; the
        /// result is false when no facet matched.
        /// </summary>
        public bool RemoveFacetByID(string id)
        {
            bool ret = false;
            IRQueryFacet temp = this.GetFacetByID(id);
            if (temp != null)
                ret = facets.Remove(temp);
            return ret;
        }

        public bool RemoveFacetByName(string paramName)
        {
            bool ret = false;
            IRQueryFacet temp = this.GetFacetByName(paramName);
            if (temp != null)
                ret = facets.Remove(temp);
            return ret;
        }
        public bool RemoveFacetByFriendlyName(string paramName)
        {
            bool ret = false;
            IRQueryFacet temp = this.GetFacetByFriendlyName(paramName);
            if (temp != null)
                ret = facets.Remove(temp);
            return ret;
        }
       #endregion refinement
        
        #region /* common to both fetch and query refinement */ 
        [DataMember]
        public OrderingStyle ResultOrdering { get; set; }   //order detail
        [DataMember]
        public IRBooleanOperator FacetOperator { get; set; }
        [DataMember]
        public string EngineID { get; set; }
        #endregion

        #region private-data
        /// <summary>
        /// Private, yet still serialized, because DataContractSerializer honours DataMember on
        /// non-public members.
        /// </summary>
        [DataMember]
        private string OrigQueryString { get; set; }
        /// <summary>
        /// Typed as object in the contract; KnownType(DataGroup) lets the serializer carry a
        /// DataGroup here. Any other value turns into null through the as cast, so the stored
        /// DataGroup becomes null.
        /// </summary>
        [DataMember]
        public object InfoForQueryRefinement
        {
            get { return this.refinementInfo; }
            set { DataGroup data = value as DataGroup; this.refinementInfo = data;}
        }
        #endregion

        /// <summary>
        /// CopyForContext copies these references, so a copy and its source share one facet set and
        /// one DataGroup, and changes made through either show in both.
        /// </summary>
        protected HashSet<IRQueryFacet> facets;
        protected DataGroup refinementInfo;

        /// <summary>
        /// Shallow copy that IRSearchContainer hands to each context, so each has its own EngineID.
        /// </summary>
        internal IRQueryRefinement CopyForContext() { return (IRQueryRefinement)MemberwiseClone(); }

        #endregion

    }//IRQueryRefinement
}//namespace
