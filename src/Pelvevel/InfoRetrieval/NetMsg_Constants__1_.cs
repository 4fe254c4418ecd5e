using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Pelvevel.InfoRetrieval
{
	/// <summary>
	/// Operator used to combine query parts in BuildQuery and the related builder methods.
	/// </summary>
	[DataContract]
	public enum QueryOperator
    {
		AND,
        OR,
        NOT
	};
    public enum NullPolicy {
	    DEFAULT, // null values make the sort to happen at the end.
	    IGNORE, // just like other fields, default solr behaviour
	    EXPAND, // just ignore all other sorts and collapse on the groups that have a null value.
	    COLLAPSE // Same as EXPAND, however it will sort on the groups according to the preference. 
    };
	/// <summary>
	/// None is the first member, so it is the default value of OrderingStyle.
	/// </summary>
	[DataContract]
	public enum OrderingStyle
	{
		[EnumMember]
        None,
		[EnumMember]
        Ascending,
		[EnumMember]
        Descending,
		[EnumMember]
        Randomize,
	};

	[DataContract]
	public enum OperationType
	{
        /// <summary>
        /// Atomic update operations passed to BuildAtomicUpdateQuery.
        /// </summary>
        ADD,
        SET,
        REMOVE,
        SETADD
	};

	[DataContract]
	public enum IRBooleanOperator
	{
        // accumulation operators
		[EnumMember]
        FTOr = 0,
		[EnumMember]
        FTAny = 1,
		[EnumMember]
        FTAnd = 2,
        // per query parameter operators
		[EnumMember]
        FTAndNot = 3,
		[EnumMember]
        FTNotAny = 4,
		/// <summary>
		/// FTNot has the same value, 4, as FTNotAny, so the two cannot be told apart at run time. A
		/// switch statement cannot list both as separate cases, and ToString on the value may
		/// return either name.
		/// </summary>
		[EnumMember]
        FTNot = 4,
		/// <summary>
		/// FTNotAll takes 5, straight after the shared value 4.
		/// </summary>
		[EnumMember]
        FTNotAll = 5
	};

	[DataContract]
	public enum IRComparisonOperator
	{
		[EnumMember]
        FTNone = 0,
		[EnumMember]
        FTEquals = 1,
		[EnumMember]
        FTGreaterThan = 2,
		[EnumMember]
        FTGreaterThanOrEquals = 3,
		[EnumMember]
        FTLessThan = 4,
		[EnumMember]
        FTLessThanOrEquals = 5
	};

	[DataContract]
	public enum ValueDataType
	{
		[EnumMember]
        boolean,
		[EnumMember]
        integral,
		[EnumMember]
        precision,
		[EnumMember]
        literal,
		[EnumMember]
        datetime,
		[EnumMember]
        @scoped
	};

	[DataContract]
	public enum ResultsAccumulationMode
	{
		[EnumMember]
        Aggregate,
		[EnumMember]
        Stack,
		[EnumMember]
        Group,
		[EnumMember]
        linear
	};

	[DataContract]
	public enum TraversalState
	{
		/// <summary>
		/// Lifecycle states of a traversal. The lowercase member names are part of the data
		/// contract.
		/// </summary>
		[EnumMember]
        started,
		[EnumMember]
        continueproc,
		[EnumMember]
        exhausted,
		[EnumMember]
        failed,
		[EnumMember]
        ignore
	};

	[DataContract]
	public enum TraversalStyle
	{
		[EnumMember]
        forwardSequential,
		[EnumMember]
        random,
		[EnumMember]
        backwardSequential
	};
}
