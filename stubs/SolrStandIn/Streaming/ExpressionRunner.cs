// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// Evaluates one streaming expression (the form field expr of a /stream request).
    /// </summary>
    public static class ExpressionRunner
    {
        /// <summary>
        /// Runs <paramref name="expr"/> against <paramref name="source"/> and returns the whole JSON reply:
        /// {"result-set":{"docs":[...tuples..., {"EOF":true,...}]}}; an error is an EXCEPTION tuple.
        /// </summary>
        public static string Run(string expr, IStreamSource source)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<StreamTuple> tuples;
            try
            {
                tuples = StreamFunctions.Evaluate(ExpressionParser.Parse(expr), source);
            }
            catch (Exception e)
            {
                return TupleJson.Error(e.Message);
            }
            return TupleJson.Reply(tuples, watch.ElapsedMilliseconds);
        }
    }
}
