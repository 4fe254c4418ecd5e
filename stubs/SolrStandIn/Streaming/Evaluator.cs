// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// Evaluates the evaluators the plug-in can write into having(): eq, gt, gteq, lt, lteq, and, or, eor, not, if,
    /// abs, add, sub, mult, div. A call with another name (e.g. count(*)) or a bare word is a field of the tuple;
    /// bare numbers, true, false and null are literals; a quoted value is a text literal.
    /// </summary>
    internal static class Evaluator
    {
        /// <summary>
        /// Evaluates <paramref name="arg"/> against <paramref name="tuple"/>.
        /// </summary>
        public static object Evaluate(ExprArg arg, StreamTuple tuple)
        {
            if (arg.Call != null)
            {
                return Call(arg.Call, tuple);
            }
            if (arg.Quoted)
            {
                return arg.Unescaped;
            }
            string text = arg.Value;
            if (text == "null")
            {
                return null;
            }
            if (text == "true" || text == "false")
            {
                return text == "true";
            }
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
            {
                return l;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                return d;
            }
            return tuple.Get(text);
        }

        private static object Call(ExprNode call, StreamTuple tuple)
        {
            List<ExprArg> args = call.Args;
            switch (call.Name.ToLowerInvariant())
            {
                case "eq":
                    {
                        List<object> values = args.Select(a => Evaluate(a, tuple)).ToList();
                        return values.Skip(1).All(v => Values.Compare(v, values[0]) == 0);
                    }
                case "gt":
                    return Comparison(args, tuple, c => c > 0);
                case "gteq":
                    return Comparison(args, tuple, c => c >= 0);
                case "lt":
                    return Comparison(args, tuple, c => c < 0);
                case "lteq":
                    return Comparison(args, tuple, c => c <= 0);
                case "and":
                    return args.All(a => Bool(a, tuple));
                case "or":
                    return args.Any(a => Bool(a, tuple));
                case "eor":
                    return args.Count(a => Bool(a, tuple)) == 1;
                case "not":
                    return !Bool(args.Single(), tuple);
                case "if":
                    return Bool(args[0], tuple) ? Evaluate(args[1], tuple) : Evaluate(args[2], tuple);
                case "abs":
                    return Arithmetic(args, tuple, n => Math.Abs(n[0]));
                case "add":
                    return Arithmetic(args, tuple, n => n.Sum());
                case "sub":
                    return Arithmetic(args, tuple, n => n.Skip(1).Aggregate(n[0], (x, y) => x - y));
                case "mult":
                    return Arithmetic(args, tuple, n => n.Aggregate(1.0, (x, y) => x * y));
                case "div":
                    return Arithmetic(args, tuple, n => n[0] / n[1]);
                default:
                    // Not an evaluator: a metric column such as count(*) or sum(size).
                    return tuple.Get(Metric.IsMetric(call) ? Metric.From(call).Name : call.Text);
            }
        }

        private static bool Comparison(List<ExprArg> args, StreamTuple tuple, Func<int, bool> test)
        {
            if (args.Count != 2)
            {
                throw new InvalidOperationException("A comparison takes two values");
            }
            object left = Evaluate(args[0], tuple);
            object right = Evaluate(args[1], tuple);
            return left != null && right != null && test(Values.Compare(left, right));
        }

        private static bool Bool(ExprArg arg, StreamTuple tuple)
        {
            object value = Evaluate(arg, tuple);
            if (value is bool b)
            {
                return b;
            }
            throw new InvalidOperationException("Not a boolean value: " + arg.Value);
        }

        private static object Arithmetic(List<ExprArg> args, StreamTuple tuple, Func<List<double>, double> op)
        {
            List<double?> numbers = args.Select(a => Values.ToDouble(Evaluate(a, tuple))).ToList();
            if (numbers.Any(n => !n.HasValue))
            {
                return null;
            }
            return op(numbers.Select(n => n.Value).ToList());
        }
    }
}
