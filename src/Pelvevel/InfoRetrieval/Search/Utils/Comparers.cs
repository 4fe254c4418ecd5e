/*
 * Equality comparers that decide when two facet bins, query or result facets, search criteria,
 * filter criteria groups or group binders count as one item in the HashSets and dictionaries built
 * over them. The facet and bin comparers call items equal when any one key field matches. The
 * criteria comparers go by identifiers, and the binder comparer falls back from ID to GroupName.
 * Each Equals returns false when either argument is null. Most GetHashCode methods hash a null
 * item with the comparer instance's own hash.
 */
using System;
using System.Collections.Generic;


namespace Pelvevel.InfoRetrieval.Search.Utils
{
    /// <summary>
    /// Bins are equal when any of ID, Name or a set friendlyName match, case-sensitively. Unless both
    /// bins have a non-empty ID and Name, they never compare equal.
    /// </summary>
    internal class IRFacetBinComparer : IEqualityComparer<IRFacetBin>
    {
        public bool Equals(IRFacetBin lhs, IRFacetBin rhs)
        {
            bool ret = false;
            // Example: bins (ID "1", Name "a") and (ID "2", Name "a") are equal through Name,
            // while a bin with ID "1" and an empty Name equals no bin at all.
            if (lhs != null &&
                rhs != null && 
                !string.IsNullOrEmpty(lhs.ID) && 
                !string.IsNullOrEmpty(rhs.ID) && 
                !string.IsNullOrEmpty(lhs.Name) && 
                !string.IsNullOrEmpty(rhs.Name))
                return (string.Compare(lhs.ID, rhs.ID) == 0) || 
                    (string.Compare(lhs.Name, rhs.Name) == 0) || 
                    (!string.IsNullOrEmpty(lhs.friendlyName) && string.Compare(lhs.friendlyName, rhs.friendlyName) == 0);

            return ret;
        }
        public int GetHashCode(IRFacetBin obj)
        {
            if (obj == null)
                return this.GetHashCode();
            // HashSet and Dictionary call Equals only for items whose hashes match, so two bins
            // that are equal by one field are treated as equal only when their ToString() texts
            // hash the same.
            return obj.ToString().GetHashCode();
        }
    }  //IRFacetBinComparer

    
    /// <summary>
    /// Same rule as for bins, but ignoring case; a FriendlyName matches only when it is set, so two
    /// facets with different IDs and Names but no FriendlyName stay apart.
    /// </summary>
    internal class IRQueryFacetComparer : IEqualityComparer<IRQueryFacet>
    {
        public bool Equals(IRQueryFacet lhs, IRQueryFacet rhs)
        {
            bool ret = false;
            // Example: ("1", "Price") and ("2", "price") are equal through Name, ignoring case;
            // ("1", "Price") and ("2", "Size"), both without a FriendlyName, differ because an
            // empty FriendlyName never matches.
            if (lhs != null &&
                rhs != null &&
                !string.IsNullOrEmpty(lhs.ID) &&
                !string.IsNullOrEmpty(rhs.ID) &&
                !string.IsNullOrEmpty(lhs.Name) &&
                !string.IsNullOrEmpty(rhs.Name))
                return (string.Compare(lhs.ID, rhs.ID, true) == 0) || 
                    (string.Compare(lhs.Name, rhs.Name, true) == 0) ||
                    (!string.IsNullOrEmpty(lhs.FriendlyName) && string.Compare(lhs.FriendlyName, rhs.FriendlyName, true)==0);

            return ret;
        }
        public int GetHashCode(IRQueryFacet obj)
        {
            if (obj == null)
                return this.GetHashCode();
            // Hashes ToString() text, as the bin comparer does.
            return obj.ToString().GetHashCode();
        }
    }//QueryFacetComparer

    /// <summary>
    /// Same rule as for query facets: a FriendlyName matches only when it is set.
    /// </summary>
    internal class IRResultFacetComparer : IEqualityComparer<IRResultFacet>
    {
        public bool Equals(IRResultFacet lhs, IRResultFacet rhs)
        {
            bool ret = false;
            // The same rule as IRQueryFacetComparer, so result facet sets and query facet sets
            // drop duplicates alike.
            if (lhs != null &&
                rhs != null &&
                !string.IsNullOrEmpty(lhs.ID) &&
                !string.IsNullOrEmpty(rhs.ID) &&
                !string.IsNullOrEmpty(lhs.Name) &&
                !string.IsNullOrEmpty(rhs.Name))
                return (string.Compare(lhs.ID, rhs.ID, true) == 0) || 
                    (string.Compare(lhs.Name, rhs.Name, true) == 0) ||
                    (!string.IsNullOrEmpty(lhs.FriendlyName) && string.Compare(lhs.FriendlyName, rhs.FriendlyName,true)==0);

            return ret;
        }
        public int GetHashCode(IRResultFacet obj)
        {
            if (obj == null)
                return this.GetHashCode();
            // Hashes ToString() text, as the bin comparer does.
            return obj.ToString().GetHashCode();
        }
    }//ResultFacetComparer

    /// <summary>
    /// Criteria are equal only when both Identifiers are non-empty and match case-sensitively; a
    /// criteria without an Identifier is unequal even to itself.
    /// </summary>
    internal class IRSearchCriteriaComparer : IEqualityComparer<IRSearchCriteria>
    {
        public bool Equals(IRSearchCriteria lhs, IRSearchCriteria rhs)
        {
            bool ret = false;
            if (lhs != null &&
                rhs != null &&
                !string.IsNullOrEmpty(lhs.Identifier) &&
                !string.IsNullOrEmpty(rhs.Identifier)
               )
                return (string.Compare(lhs.Identifier, rhs.Identifier) == 0);

            return ret;
        }
        public int GetHashCode(IRSearchCriteria obj)
        {
            if (obj == null)
                return this.GetHashCode();
            // Hashes the criteria object itself, not its Identifier.
            return obj.GetHashCode();
        }
    }//CriteriaComparer

    
    /// <summary>
    /// When both groups have a GroupingName, they must match on it and also share a non-empty ID,
    /// case-sensitively; otherwise only the ID counts. Example: ("g", "1") equals ("g", "1") but
    /// not ("h", "1"), and ("", "1") equals ("g", "1") because one name is empty.
    /// </summary>
    public class CriteriaGroupComparer : IEqualityComparer<IRFilterCriteriaGroup>
    {
        public bool Equals(IRFilterCriteriaGroup lhs, IRFilterCriteriaGroup rhs)
        {
            if (lhs == null ||
                rhs == null)
                return false;

            if (!string.IsNullOrEmpty(lhs.GroupingName) &&
                !string.IsNullOrEmpty(rhs.GroupingName)
               )
                return (string.Compare(lhs.GroupingName, rhs.GroupingName) == 0) && 
                    ((!string.IsNullOrEmpty(lhs.ID) && !string.IsNullOrEmpty(rhs.ID) && string.Compare(lhs.ID, rhs.ID) == 0)) ;
            else
                return ((!string.IsNullOrEmpty(lhs.ID) && !string.IsNullOrEmpty(rhs.ID) && string.Compare(lhs.ID, rhs.ID) == 0)) ;
        }

        public int GetHashCode(IRFilterCriteriaGroup op)
        {
            if (op != null)
                return op.GetHashCode();
            return DateTime.UtcNow.ToString().GetHashCode();
        }
    }//CriteriaComparer

    /// <summary>
    /// Two binders that both have an ID are compared by ID alone, ignoring case. Otherwise
    /// GroupNames are compared ignoring case, and a missing GroupName on either side counts as a
    /// match. A binder with neither ID nor GroupName therefore equals any non-null binder, e.g.
    /// ("", "") equals ("7", "x").
    /// </summary>
    public class CriteriaGroupBinderComparer : IEqualityComparer<CriteriaGroupBinder>
    {
        public bool Equals(CriteriaGroupBinder lhs, CriteriaGroupBinder rhs)
        {
            if (lhs == null || rhs ==null)
                return false;

            //check for identifier first
            if (!string.IsNullOrEmpty(lhs.ID) && !string.IsNullOrEmpty(rhs.ID))
                return ( string.Compare(lhs.ID, rhs.ID, true) == 0);
        
            //in case id is empty, Use Name to check equality
            return (string.IsNullOrEmpty(lhs.GroupName) || string.IsNullOrEmpty(rhs.GroupName) || 
                                                string.Compare(lhs.GroupName, rhs.GroupName, true) == 0);
        }

        public int GetHashCode(CriteriaGroupBinder op)
        {
            // Uses the binder's own hash, not its ID or GroupName.
            if (op != null)
                return op.GetHashCode();
            return this.GetHashCode();
        }
    }

}//namespace
