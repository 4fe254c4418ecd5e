/*
 * Describes Solr stream evaluators and checks their arguments as they are added. StreamEvalInfo is
 * a field attribute carrying an evaluator's name, parameter count limits, allowed parameter types
 * and return type, and the StreamEvaluator constructor copies these from the type value it is
 * given. AddValue validates each argument against them before storing it, and ToString renders the
 * evaluator as name(arg,arg,...), the text HavingStream adds to its expression.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DM2WebLib;

    /// <summary>
    /// Allowed only on fields, at most once each and not inherited; a MaxParamCount of -1 means no
    /// upper limit, as ValidateValue reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class StreamEvalInfo : Attribute
    {
        /// <summary>
        /// Evaluators name in solr exp
        /// </summary>
        string name;

        /// <summary>
        /// Evaluators name in solr exp
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// -1 of unlimited params are allowed
        /// </summary>
        public int MaxParamCount { get; set; }

        /// <summary>
        ///number of mininum mandaotry params the evaluator can take
        /// </summary>
        public int MinParamCount { get; set; }

        /// <summary>
        /// Parma types expected by the evaluator
        /// </summary>
        public EvaluatorValueTypes AllowedParamTypes { get; set; }

        /// <summary>
        /// What is the eval return type?
        /// </summary>
        public EvaluatorReturnTypes ReturnType { get; set; }
    }

    public class StreamEvaluator
    {
        public string Name { get; private set; }

        /// <summary>
        /// Max number of parameters for the evaluator. -1 if no limit
        /// </summary>
        public int MaxParamCount = -1;

        /// <summary>
        /// Min number of mandatory parameters for the evaluator
        /// </summary>
        public int MinParamCount = 1;

        /// <summary>
        /// Types of parameters the evaluator expects
        /// </summary>
        public EvaluatorValueTypes AllowedParamTypes = EvaluatorValueTypes.Field;

        /// <summary>
        /// Type of returns
        /// </summary>
        public EvaluatorReturnTypes ReturnType = EvaluatorReturnTypes.String;

        public StreamEvaulatorTypes Type { get; set; }

        /// <summary>
        /// Created on the first accepted AddValue, so it stays null until then; ValidateValue and
        /// ToString both treat null as having no values.
        /// </summary>
        private List<object> _values;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type"></param>
        public StreamEvaluator(StreamEvaulatorTypes type)
        {
            Type = type;
            // The field initializers are only defaults that these lines overwrite, so an attribute
            // left at 0 yields MaxParamCount 0 and MinParamCount 0, not -1 and 1.
            Name = type.GetCustomAttributes<StreamEvalInfo>().Name;
            MaxParamCount = type.GetCustomAttributes<StreamEvalInfo>().MaxParamCount;
            MinParamCount = type.GetCustomAttributes<StreamEvalInfo>().MinParamCount;
            AllowedParamTypes = type.GetCustomAttributes<StreamEvalInfo>().AllowedParamTypes;
            ReturnType = type.GetCustomAttributes<StreamEvalInfo>().ReturnType;
        }

        /// <summary>
        /// Matches boxed numeric primitives only; bool, char and numeric text such as "5" do not
        /// count as numbers here.
        /// </summary>
        public bool IsNumber(object value)
        {
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long
                    || value is ulong
                    || value is float
                    || value is double
                    || value is decimal;
        }

        protected void ValidateValue(object val)
        {
            // Runs before the value is stored, so Count > Max - 1 means the list is already full:
            // with MaxParamCount 2 and two values stored, the third call throws. A value of -1
            // skips the check.
            if (MaxParamCount != -1 && _values != null && _values.Count > MaxParamCount - 1)
            {
                throw new Exception(string.Format("{0} - Too many parameters specified for the evaluator", Name));
            }

            if (val == null)
            {
                if (!AllowedParamTypes.HasFlag(EvaluatorValueTypes.Null))
                {
                    throw new Exception(string.Format("{0} - Null value is not allowed as a parameter", Name));
                }
            }
            else if (val is StreamEvaluator)
            {
                if (!AllowedParamTypes.HasFlag(EvaluatorValueTypes.BooleanEvaluator)
                    && !AllowedParamTypes.HasFlag(EvaluatorValueTypes.NumberEvaluator)
                    && !AllowedParamTypes.HasFlag(EvaluatorValueTypes.Evaluator))
                {
                    throw new Exception(string.Format("{0} - Parameter cannot be another evaluator", Name));
                }
                else
                {
                    //Having is Subsetable of Evaulator..
                    if (!AllowedParamTypes.HasFlag(EvaluatorValueTypes.Evaluator))
                    {
                        // Reached only without the general Evaluator flag, so the nested
                        // evaluator's return type must match: Number needs NumberEvaluator and
                        // Boolean needs BooleanEvaluator. A String evaluator is always rejected
                        // because the flag it tests is absent here, and a return type outside
                        // these three leaves valid true.
                        var returnType = (val as StreamEvaluator).ReturnType;
                        bool valid = true;

                        switch (returnType)
                        {
                            case EvaluatorReturnTypes.String:
                                valid = AllowedParamTypes.HasFlag(EvaluatorValueTypes.Evaluator);
                                break;

                            case EvaluatorReturnTypes.Number:
                                valid = AllowedParamTypes.HasFlag(EvaluatorValueTypes.NumberEvaluator);
                                break;

                            case EvaluatorReturnTypes.Boolean:
                                valid = AllowedParamTypes.HasFlag(EvaluatorValueTypes.BooleanEvaluator);
                                break;
                        }

                        if (!valid)
                        {
                            throw new Exception(string.Format("{0} - Parameter is not of expected Evaluator type", Name));
                        }
                    }
                }
            }
            else
            {
                // An exact bool is checked before numbers; values of any other type, such as
                // strings naming fields, pass without a type check.
                if (val.GetType() == typeof(bool))
                {
                    if (!AllowedParamTypes.HasFlag(EvaluatorValueTypes.RawBoolean))
                    {
                        throw new Exception(string.Format("{0} - Boolean value is not allowed as a parameter", Name));
                    }
                }
                else if (IsNumber(val))
                {
                    if (!AllowedParamTypes.HasFlag(EvaluatorValueTypes.Number) && !AllowedParamTypes.HasFlag(EvaluatorValueTypes.RawValue))
                    {
                        throw new Exception(string.Format("{0} - Numeric value is not allowed as a parameter", Name));
                    }
                }
            }
        }
        public void AddValue(object val)
        {
            // Validation comes first, so a rejected value is never stored and the count stays
            // unchanged.
            ValidateValue(val);

            if (_values == null)
            {
                _values = new List<object>();
            }
            _values.Add(val);
        }
        public override string ToString()
        {
            // The null test also covers MinParamCount 0, so an evaluator with no values still
            // throws.
            if (_values == null || _values.Count < MinParamCount)
            {
                throw new Exception(string.Format("Not enough parameters {0}", Name));
            }

            // string.Join calls ToString on each value, so nested evaluators render recursively
            // and null values become empty text: name N with values "a", 5 and an evaluator M(b)
            // gives N(a,5,M(b)). Strings are not quoted.
            return string.Format("{0}({1})", Name, string.Join(",", _values));
        }
    }
}
