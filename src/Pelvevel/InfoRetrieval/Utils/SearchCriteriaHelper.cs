/*
 * Manages a dictionary that binds each CriteriaGroupBinder to a set of filter criteria groups. One
 * method stores a binding, one reads the set for a binder, and one finds a binding by the binder's
 * GroupName. The sets use CriteriaGroupComparer, so groups judged equal there are kept once.
 */
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using Pelvevel.InfoRetrieval.Search.Utils;

namespace Pelvevel.InfoRetrieval.Utils
{
    internal static class SearchCriteriaHelper
    {
        internal static bool AddCriteriaBinding(CriteriaGroupBinder binder,
                                       ICollection<IRFilterCriteriaGroup> critGroups,
                                       Dictionary<CriteriaGroupBinder, HashSet<IRFilterCriteriaGroup>> criteriaBinding)
        { 
            // CriteriaGroupComparer makes the set drop a later group equal to one already added,
            // such as a second group with the same GroupingName and ID.
            HashSet<IRFilterCriteriaGroup> tempCriteriaGroupList = new HashSet<IRFilterCriteriaGroup>(new CriteriaGroupComparer());

            if (binder != null && critGroups != null && critGroups.Count > 0 && criteriaBinding != null)
            {
                foreach (IRFilterCriteriaGroup criteriaGrp in critGroups)
                {                    
                    if (criteriaGrp != null)
                        tempCriteriaGroupList.Add(criteriaGrp);
                }
            }
            // Replaces any existing entry for the binder instead of merging into it; with no
            // groups, or only null ones, the binder is bound to an empty set. Which binders count
            // as the same key depends on the comparer the dictionary was built with.
            criteriaBinding[binder] = tempCriteriaGroupList;
            return true;
        }
         
        internal static ICollection<IRFilterCriteriaGroup> GetCriteriaGroupList(CriteriaGroupBinder binder, 
                                                                      Dictionary<CriteriaGroupBinder, HashSet<IRFilterCriteriaGroup>> criteriaBinding)
        {
            HashSet<IRFilterCriteriaGroup> criteriaGroupList = null;
            // Returns null when the binder or dictionary is null, or when no entry exists for the
            // binder under the dictionary's key comparer.
            if (binder != null && criteriaBinding != null)
            {
                try
                {
                    criteriaBinding.TryGetValue(binder, out criteriaGroupList);
                }
                catch (Exception e)
                {
                    CVInfoRetrievalModule.Recorder.debugLvl(DebugLvls.lvlError, "Exception:[{0}] occurred at:[{1}]", e.Message, e.Source);
                    CVInfoRetrievalModule.Recorder.debugLvl(DebugLvls.lvlDebug, "Exception StackTrace:[{0}]\nInnerException:[{1}]", e.StackTrace, e.InnerException.ToString());
                }
            }
            return criteriaGroupList;
        }

        internal static bool GetBinderCriteriaGroupPair(string binderName, Dictionary<CriteriaGroupBinder, HashSet<IRFilterCriteriaGroup>> criteriabinding, out KeyValuePair<CriteriaGroupBinder, HashSet<IRFilterCriteriaGroup>> result)
        {
            bool ret = false;
            result = new KeyValuePair<CriteriaGroupBinder, HashSet<IRFilterCriteriaGroup>>();
            // Matches on GroupName ignoring case and disregards ID. The first match in dictionary
            // enumeration order wins, and on a false return the result holds a pair with a null
            // key and value.
            if (!string.IsNullOrEmpty(binderName) && criteriabinding != null && criteriabinding.Count > 0)
            {
                foreach(KeyValuePair<CriteriaGroupBinder,HashSet<IRFilterCriteriaGroup>> pair in criteriabinding)
                {
                    if (string.Compare(pair.Key.GroupName, binderName, true) == 0)
                    {                    
                        result = pair;
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }


    }//SearchCriteriaHelper

}//namespace
