// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// One metric of facet, stats and rollup: count(*), count(f), sum(f), avg(f), min(f), max(f).
    /// The column may itself be a metric column of the source tuples, e.g. sum(count(*)) in a rollup.
    /// </summary>
    internal sealed class Metric
    {
        private static readonly string[] Functions = { "count", "sum", "avg", "min", "max" };

        /// <summary>
        /// Function name in lower case.
        /// </summary>
        public string Function;

        /// <summary>
        /// The column between the brackets, e.g. "size", "*" or "count(*)".
        /// </summary>
        public string Column;

        /// <summary>
        /// Output field name, e.g. "sum(size)".
        /// </summary>
        public string Name
        {
            get { return Function + "(" + Column + ")"; }
        }

        /// <summary>
        /// True when <paramref name="call"/> names a metric function.
        /// </summary>
        public static bool IsMetric(ExprNode call)
        {
            return call != null && Functions.Contains(call.Name.ToLowerInvariant());
        }

        /// <summary>
        /// The metric written as <paramref name="call"/>; throws when it is not one.
        /// </summary>
        public static Metric From(ExprNode call)
        {
            if (!IsMetric(call) || call.Args.Count != 1 || call.Args[0].ParamName != null)
            {
                throw new InvalidOperationException("Invalid metric " + call.Text);
            }
            ExprArg arg = call.Args[0];
            string column = IsMetric(arg.Call) ? From(arg.Call).Name : arg.Value.Trim();
            Metric metric = new Metric { Function = call.Name.ToLowerInvariant(), Column = column };
            if (metric.Column == "*" && metric.Function != "count")
            {
                throw new InvalidOperationException("Invalid metric " + call.Text + ": only count takes *");
            }
            return metric;
        }

        /// <summary>
        /// The metrics among the positional calls of <paramref name="node"/>, in order.
        /// </summary>
        public static List<Metric> Of(ExprNode node)
        {
            return node.Positional.Where(a => IsMetric(a.Call)).Select(a => From(a.Call)).ToList();
        }

        /// <summary>
        /// Computes the metric over <paramref name="tuples"/>: count as long; sum, avg, min and max as double
        /// (sum 0 and the others null when no numeric value is present). Multi-valued fields count every value.
        /// </summary>
        public object Compute(IList<StreamTuple> tuples)
        {
            if (Function == "count")
            {
                if (Column == "*")
                {
                    return (long)tuples.Count;
                }
                return (long)tuples.Count(t => t.Get(Column) != null);
            }
            List<double> numbers = new List<double>();
            foreach (StreamTuple tuple in tuples)
            {
                foreach (object value in Values.Each(tuple.Get(Column)))
                {
                    double? d = Values.ToDouble(value);
                    if (d.HasValue)
                    {
                        numbers.Add(d.Value);
                    }
                }
            }
            switch (Function)
            {
                case "sum":
                    return numbers.Sum();
                case "avg":
                    return numbers.Count > 0 ? (object)numbers.Average() : null;
                case "min":
                    return numbers.Count > 0 ? (object)numbers.Min() : null;
                default:
                    return numbers.Count > 0 ? (object)numbers.Max() : null;
            }
        }
    }
}
