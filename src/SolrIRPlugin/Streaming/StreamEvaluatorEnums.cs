/*
 * Describes the evaluators allowed in stream expressions. Each StreamEvaulatorTypes member carries
 * a StreamEvalInfo attribute giving its function name, its minimum and maximum argument counts,
 * the argument kinds it accepts as an EvaluatorValueTypes bit mask, and the kind of value it
 * returns. MaxParamCount is -1 on add, mult, sub, and, eq, eor and or, while every other evaluator
 * has a fixed upper count. The attribute values are the only source of these rules here, so
 * changing a mask or a count changes which arguments an evaluator is declared to accept.
 */
using System;


namespace SolrIRPlugin.Streaming {
    /// <summary>
    /// default(EvaluatorReturnTypes) is Boolean, because it is the member with value 0.
    /// </summary>
    public enum EvaluatorReturnTypes {
        Boolean, // first enum in all indices 0
        Number,
        String
    }
    
	/// <summary>
	/// Each member is a distinct power of two, so kinds combine with | into one mask and are tested
	/// with &amp;. For example, Field|Number|Null is 2+64+512 = 578. No member has the value 0 or
	/// 1, so a mask of 0 matches no member.
	/// </summary>
	[Flags]
	public enum EvaluatorValueTypes
    {
		Field=2,
		RawValue=4,
		Evaluator=8,
		RawBoolean=16,
		BooleanEvaluator=32,
		Number=64,
		NumberEvaluator=128,
		SameType=256,
		Null=512
    }
    
    // all allowed evaluators
    public enum StreamEvaulatorTypes
    {
		[StreamEvalInfo(Name = "abs",MinParamCount=1, MaxParamCount=1, 
			AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.Number|EvaluatorValueTypes.NumberEvaluator|EvaluatorValueTypes.Null, ReturnType=EvaluatorReturnTypes.Number)]
		ABS,
        [StreamEvalInfo(Name = "add",MinParamCount=2,MaxParamCount=-1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.Number|EvaluatorValueTypes.NumberEvaluator|EvaluatorValueTypes.Null, ReturnType=EvaluatorReturnTypes.Number)]
		ADD,
        /// <summary>
        /// div is the only numeric evaluator here without Null among its allowed kinds, and it
        /// takes exactly two arguments.
        /// </summary>
        [StreamEvalInfo(Name = "div", MinParamCount = 2, MaxParamCount = 2,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.Number|EvaluatorValueTypes.NumberEvaluator, ReturnType=EvaluatorReturnTypes.Number)]
		DIV,
        [StreamEvalInfo(Name = "mult",MinParamCount=2,MaxParamCount=-1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.Number|EvaluatorValueTypes.NumberEvaluator|EvaluatorValueTypes.Null, ReturnType=EvaluatorReturnTypes.Number)]
		MULT,
		[StreamEvalInfo(Name = "sub",MinParamCount=2, MaxParamCount=-1 ,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.Number|EvaluatorValueTypes.NumberEvaluator|EvaluatorValueTypes.Null, ReturnType=EvaluatorReturnTypes.Number)]
		SUB,
		[StreamEvalInfo(Name = "and",MinParamCount=2,MaxParamCount=-1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawBoolean|EvaluatorValueTypes.BooleanEvaluator, ReturnType=EvaluatorReturnTypes.Boolean)]
		AND,
		[StreamEvalInfo(Name = "eq",MinParamCount=2,MaxParamCount=-1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawBoolean|EvaluatorValueTypes.BooleanEvaluator|EvaluatorValueTypes.SameType|EvaluatorValueTypes.Null, ReturnType=EvaluatorReturnTypes.Boolean)]
		EQ,
		[StreamEvalInfo(Name = "eor",MinParamCount=2,MaxParamCount=-1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawBoolean|EvaluatorValueTypes.BooleanEvaluator, ReturnType=EvaluatorReturnTypes.Boolean)]
		EOR,
		/// <summary>
		/// gteq, gt, lt and lteq each take exactly two arguments and allow raw values and any
		/// evaluator, with SameType in the mask, rather than numbers only.
		/// </summary>
		[StreamEvalInfo(Name = "gteq",MinParamCount=2,MaxParamCount=2,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawValue|EvaluatorValueTypes.Evaluator|EvaluatorValueTypes.SameType, ReturnType=EvaluatorReturnTypes.Boolean)]
		GTEQ,
		[StreamEvalInfo(Name = "gt",MinParamCount=2, MaxParamCount=2, AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawValue|EvaluatorValueTypes.Evaluator|EvaluatorValueTypes.SameType , ReturnType=EvaluatorReturnTypes.Boolean)]
		GT,
		/// <summary>
		/// if takes exactly three arguments, each a field, a raw value or an evaluator.
		/// </summary>
		[StreamEvalInfo(Name = "if",MinParamCount=3,MaxParamCount=3,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawValue|EvaluatorValueTypes.Evaluator, ReturnType=EvaluatorReturnTypes.Boolean)]
		IF,
		[StreamEvalInfo(Name = "lt",MinParamCount=2,MaxParamCount=2,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawValue|EvaluatorValueTypes.Evaluator|EvaluatorValueTypes.SameType, ReturnType=EvaluatorReturnTypes.Boolean)]
		LT,
		[StreamEvalInfo(Name = "lteq",MinParamCount=2, MaxParamCount=2, AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawValue|EvaluatorValueTypes.Evaluator|EvaluatorValueTypes.SameType, ReturnType=EvaluatorReturnTypes.Boolean)]
		LTEQ,
		/// <summary>
		/// not is the only boolean evaluator limited to a single argument.
		/// </summary>
		[StreamEvalInfo(Name = "not",MinParamCount=1,MaxParamCount=1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawBoolean|EvaluatorValueTypes.BooleanEvaluator, ReturnType=EvaluatorReturnTypes.Boolean)]
		NOT,
		[StreamEvalInfo(Name = "or",MinParamCount=2,MaxParamCount=-1,AllowedParamTypes=EvaluatorValueTypes.Field|EvaluatorValueTypes.RawBoolean|EvaluatorValueTypes.BooleanEvaluator, ReturnType=EvaluatorReturnTypes.Boolean)]
		OR
    };

}
