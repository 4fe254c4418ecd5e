/*
 * Groups the queries for one search: a criteria object, a list of per-context entries, and shared
 * processing and query refinement settings. Common processing is on by default from the
 * constructor. While it is on, assigning ProcessingInfo or QueryModifications pushes them down to
 * the contexts already in ContextSet, and AddSearchContext passes ProcessingInfo to each new
 * context. ID and Name are mirrored into Criteria only when they are set after Criteria exists, so
 * Criteria should be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// DataContractSerializer does not run the constructor and reads members without an Order
    /// alphabetically. So ContextSet, Criteria and EnableCommonProcessingInfo are set before ID,
    /// Name, ProcessingInfo and QueryModifications, which lets those setters reach them.
    /// </summary>
    [DataContract]
    public class IRSearchContainer
    {
        protected string id;

        protected string name;
        protected QueryProcessingInfo processingInfo;
        protected IRQueryRefinement queryModifications;
        protected bool bIsCommonProcessingInfo;


        public IRSearchContainer()
        {
            ID = Guid.NewGuid().ToString();
            ContextSet = new List<IRContextInfo>();
            //By Default IR API's will apply the given ProcessingInfo on all individual context queries
            //To set different ProcessingInfo for different contexts, Make this variable false
            bIsCommonProcessingInfo = true;
        }




        [DataMember]
        public string ID
        {
            get { return id; }
            set
            {
                id = value;
                // The constructor sets ID while Criteria is still null, so its GUID never reaches
                // a Criteria assigned later unless ID is set again.
                if (string.IsNullOrEmpty(id) == false && Criteria != null)
                {
                    Criteria.Identifier = id;
                }
            }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                if (string.IsNullOrEmpty(name) == false && Criteria != null)
                {
                    Criteria.Name = name;
                }
            }
        }

        [DataMember]
        public IRSearchCriteria Criteria { get; set; }
        [DataMember]
        public List<IRContextInfo> ContextSet { get; set; }

        [DataMember]
        public QueryProcessingInfo ProcessingInfo
        {
            get { return processingInfo; }
            set
            {
                processingInfo = value;
                // Every context receives the same ProcessingInfo instance, so a later change to
                // that object shows in all of them.
                SetProcessingInfo();
            }
        }

        [DataMember]
        public IRQueryRefinement QueryModifications
        {
            get { return queryModifications; }
            set
            {
                queryModifications = value;
                if (bIsCommonProcessingInfo == true)
                {
                    SetQueryRefinementInfo();
                }

            }
        }

        [DataMember]
        public string AggregationModel { get; set; }

        protected void SetProcessingInfo()
        {
            if (bIsCommonProcessingInfo == true && processingInfo != null && ContextSet != null && ContextSet.Count > 0)
            {
                foreach (var contextInfo in ContextSet)
                {
                    if (contextInfo != null)
                    {
                        contextInfo.ProcessingInfo = processingInfo;
                    }
                }
            }
        }

        protected void SetQueryRefinementInfo()
        {
            // Clearing EngineID below changes the caller's own object, because the field holds
            // that reference.
            if (bIsCommonProcessingInfo == true && queryModifications != null && ContextSet != null && ContextSet.Count > 0)
            {
                //Setting the list of entities at the Container level is invalid.
                //Set an empty string to not break any REST based consumers
                queryModifications.EngineID = string.Empty;
                // Each context gets its own copy (sharing the facet set), so each keeps its own EngineID.
                foreach (var contextInfo in ContextSet)
                {
                    if (contextInfo != null)
                    {
                        contextInfo.QueryModifications = queryModifications.CopyForContext();
                        contextInfo.QueryModifications.EngineID = contextInfo.Identifier;
                    }
                }
            }
        }


        /// <summary>
        /// Switching to false leaves the values already pushed to contexts in place. Switching to
        /// true reapplies both settings to the current ContextSet.
        /// </summary>
        [DataMember]
        public bool EnableCommonProcessingInfo
        {
            get { return bIsCommonProcessingInfo; }
            set
            {
                bIsCommonProcessingInfo = value;
                SetProcessingInfo();
                SetQueryRefinementInfo();
            }
        }

        /// <summary>
        /// Returns false for a null context, a null ContextSet, or any exception while adding.
        /// Unlike the setters, it applies ProcessingInfo but not QueryModifications to the new
        /// context. Contexts added straight to ContextSet get neither.
        /// </summary>
        public bool AddSearchContext(IRContextInfo context)
        {
            bool bRet = false;
            if (context == null || ContextSet == null)
            {
                return bRet;
            }

            try
            {
                if (bIsCommonProcessingInfo && processingInfo != null)
                {
                    context.ProcessingInfo = processingInfo;
                }
                ContextSet.Add(context);
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }
    };
}
