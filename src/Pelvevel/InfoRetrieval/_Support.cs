/*
 * Defines serializable data holders that hand search and indexing results to consumer apps; apart
 * from two constructors they carry no behaviour. IRResultCollection wraps one ResponsePerEngine,
 * and IRResultAggregate wraps a CVSearchResp that also holds a list of QueryResultsContext
 * entries. Their constructors pre-build the nested objects and empty result lists, so callers can
 * append items at once. IRResults pairs an IRResultProcessingInfo with a flat list of IRResultItem
 * entries, and each item can carry a UserInfo and a list of ContentTag objects.
 * DataContractSerializer reads and writes the members marked [DataMember] on [DataContract] types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using DM2ContentIndexingMsg;


//Note to developers:
//Following are just a set of data structures to provide simplified structures to consumer apps.
namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    public class ExtendedHostInfo : HostInfo
    {
        /// <summary>
        /// Passes refHostInfo to the HostInfo constructor and sets nothing else, so
        /// originalEntityId starts at 0 and hostTimeZoneName at null until the caller assigns them.
        /// </summary>
        public ExtendedHostInfo(HostInfo refHostInfo) : base(refHostInfo) { }
        [DataMember]
        public int originalEntityId { get; set; }

        [DataMember]
        public string hostTimeZoneName { get; set; }
    }//class ExtendedHostInfo

    [DataContract]
    public class Credentials
    {
        public string user;
        public string password;
        public Credentials()
        {
            
        }
        public bool isEncrypted = false;

        public string mode;

        public string domain;
    }

    [DataContract]
    public class IRResultCollection
    {
        /// <summary>
        /// Builds the chain IndividualResponse.resultItems.resultItem so that a new instance starts
        /// with an empty, non-null list and a non-null proccessingInfo, and callers can Add results
        /// without null checks. The order matters: resultItems must exist before its resultItem
        /// list is assigned. DataContractSerializer does not run this constructor when
        /// deserializing, so a deserialized instance holds only what the data supplied.
        /// </summary>
        public IRResultCollection()
        {
            IndividualResponse = new ResponsePerEngine();
            IndividualResponse.resultItems = new GResultItems();
            IndividualResponse.proccessingInfo = new GProcessingInfo();
            IndividualResponse.resultItems.resultItem = new List<GResultItem>();
        }
        [DataMember]
        public ResponsePerEngine IndividualResponse
        {
            get;
            set;
        }
        [DataMember]
        public string rawQuerySansGalaxySecurity{
            get;
            set;
        }
        public string ID
        { get; set; }

        [DataMember]
        public string EngineID
        { get; set; }

        [DataMember]
        public IRResultTransform resultXformation
        {
            get;
            set;
        }
    }
    public class IRResultAggregate
    {
        /// <summary>
        /// Creates every level down to searchResult.resultItem and
        /// federatedTraversalContext.traversalContextList, so both lists start empty rather than
        /// null. Each parent is assigned before its child; setting resultItem, for example, needs
        /// searchResult to exist first, or the assignment throws NullReferenceException.
        /// </summary>
        public IRResultAggregate()
        {
            AggregateResponse = new CVSearchResp();
            AggregateResponse.searchResult = new GResultItems();
            AggregateResponse.proccessingInfo = new GProcessingInfo();
            AggregateResponse.searchResult.resultItem = new List<GResultItem>();
            AggregateResponse.federatedTraversalContext = new QueryResultsContextList();
            AggregateResponse.federatedTraversalContext.traversalContextList = new List<QueryResultsContext>();
        }

        [DataMember]
        public CVSearchResp AggregateResponse { get; set; }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public IRResultTransform resultXformation
        {
            get;
            set;
        }
    }
    [DataContract]
    public class IRResults
    {
        [DataMember]
        public IRResultProcessingInfo ProcessingInfo { get; set; }
        [DataMember]
        public List<IRResultItem> ResultItemCollection { get; set; }
    }//end of class IRResults


    [DataContract]
    public class IRResultProcessingInfo
    {
        [DataMember]
        public long SearchRequestID { get; set; }
        [DataMember]
        public ResultsAccumulationMode Mode { get; set; }
        [DataMember]
        public long TotalHits { get; set; }
        [DataMember]
        public long Offset { get; set; }
        [DataMember]
        public long SamplingInterval { get; set; }
        [DataMember]
        public long PageSize { get; set; }
        [DataMember]
        public string Keyword { get; set; }
        [DataMember]
        public string QueryString { get; set; }
        [DataMember]
        public string TransformedQuery { get; set; }
        /// <summary>
        /// CurrentHits and QueryExecutionTime are unsigned, while TotalHits and Offset are signed
        /// long, so copying a value between them needs an explicit cast.
        /// </summary>
        [DataMember]
        public ulong CurrentHits { get; set; }
        [DataMember]
        public ulong QueryExecutionTime { get; set; }
        /// <summary>
        /// These three are private yet marked [DataMember]: DataContractSerializer still writes and
        /// reads them, but code outside the class can neither get nor set them.
        /// </summary>
        [DataMember]
        private long CurrentStartOffset { get; set; }
        [DataMember]
        private long CurrentEndOffset { get; set; }
        [DataMember]
        private long SampleSize { get; set; }
    }//end of class IRResultProcessingInfo

    [DataContract]
    public class IRResultItem
    {
        [DataMember]
        public string ContentID { get; set; }
        [DataMember]
        public string ContentURI { get; set; }
        [DataMember]
        public string ContentName { get; set; }
        [DataMember]
        public string ContentPath { get; set; }
        [DataMember]
        public string MIMEType { get; set; }
        /// <summary>
        /// The time fields are bare Int32 values, and the type enforces no unit or epoch, so
        /// whoever fills and reads them must agree on one.
        /// </summary>
        [DataMember]
        public Int32 modifiedTime { get; set; }
        [DataMember]
        public Int32 createdTime { get; set; }
        [DataMember]
        public Int32 accessedTime { get; set; }
        [DataMember]
        public Int32 indexedState { get; set; }
        [DataMember]
        public Int64 sizeKB { get; set; }
        [DataMember]
        public string viewSourceURL { get; set; }
        [DataMember]
        public string htmlSource { get; set; }
        [DataMember]
        public double rank { get; set; }
        [DataMember]
        public string pushError { get; set; }
        [DataMember]
        public UInt64 jobId { get; set; }
        [DataMember]
        public UInt64 ciJobId { get; set; }
        [DataMember]
        public Int64 aFileId { get; set; }
        [DataMember]
        public Int64 aFileOffset { get; set; }
        [DataMember]
        public Int64 aFileLength { get; set; }
        [DataMember]
        public int commcellNo { get; set; }
        [DataMember]
        public Int32 backupTime { get; set; }
        [DataMember]
        public int appType { get; set; }
        [DataMember]
        public int appID { get; set; }
        [DataMember]
        public string processingError { get; set; }
        [DataMember]
        public string indexingServerURL { get; set; }
        [DataMember]
        public string viewSource { get; set; }
        [DataMember]
        public string teaserText { get; set; }
        [DataMember]
        public string contextualTeaser { get; set; }
        /// <summary>
        /// Holds a single UserInfo, meaning one user string and one group string, not a list of
        /// principals.
        /// </summary>
        [DataMember]
        public UserInfo ContentSecurity { get; set; }
        [DataMember]
        public List<ContentTag> Tags { get; set; }
    }//end of class IRResultItem

    [DataContract]
    public class UserInfo
    {
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string group { get; set; }
    }//end of class UserInfo

    [DataContract]
    public class ContentTag
    {
        [DataMember]
        public string tagID { get; set; }
        [DataMember]
        public string comment { get; set; }
        /// <summary>
        /// Private like the offsets in IRResultProcessingInfo, so it is serialized with the tag but
        /// cannot be reached from outside ContentTag. Since nothing in the class assigns it, a tag
        /// built in code keeps it null; only deserialization can fill it.
        /// </summary>
        [DataMember]
        private List<UserInfo> UserList { get; set; }
    }//end of class ContentTag
}
