/*
 * Builds a facet streaming expression that groups documents into buckets and computes metrics for
 * each bucket. Bucket fields, bucket sorts and a size limit arrive through SetProperty, and any
 * other name falls back to the base handler for the query and metrics. At render time
 * PrepareParameters checks these, then emits the query, the filter queries, buckets, bucketSorts
 * and bucketSizeLimit, and finally the raw metric calls.
 */
using SolrIRPlugin.SolrQuery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolrIRPlugin.Streaming
{
    public class FacetStream : StreamExpression
    {
        private const string BUCKETS = "buckets";
        private const string BUCKET_SORTS = "bucketSorts";
        private const string BUCKET_SIZE_LIMIT = "bucketSizeLimit";
        private static readonly string name = "facet";
        public List<string> Buckets = new List<string>();
        public List<string> BucketSorts = new List<string>();
        public long BucketSizeLimit;

        public FacetStream() : base(name)
        {
        }

        public override void SetProperty(string propName, string propValue)
        {
            // Buckets and BucketSorts gain one entry per call, and a list set to null from outside
            // is recreated before the add.
            switch (propName)
            {
                case "BUCKET":
                    Buckets = Buckets ?? new List<string>();
                    Buckets.Add(propValue);
                    break;
                case "BUCKET_SORT":
                    BucketSorts = BucketSorts ?? new List<string>();
                    BucketSorts.Add(propValue);
                    break;
                case "BUCKET_LIMIT":
                    BucketSizeLimit = Convert.ToInt64(propValue);
                    break;
                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        protected override void PrepareParameters()
        {
            // Check if required parameters are present
            if (Buckets == null || Buckets.Count == 0 || BucketSorts == null || BucketSorts.Count == 0)
            {
                throw new Exception("Buckets or BucketSorts fields are missing in facet stream request");
            }
            if (Metrics.Count == 0)
            {
                throw new Exception("Atleast one metrics expected in facet stream request");
            }

            // A zero or negative limit, including the unset default, becomes Int32.MaxValue, so an
            // unset limit renders as bucketSizeLimit="2147483647".
            if(BucketSizeLimit <= 0)
            {
                BucketSizeLimit = Int32.MaxValue;
            }

            AddQueryParameter();

            AddFilterQueryParameter();

            // Empty entries are skipped; for example, Buckets [type, "", owner] renders as
            // buckets="type,owner".
            AddParameter(BUCKETS, string.Join(',', Buckets.Where(f => !string.IsNullOrEmpty(f))));
            AddParameter(BUCKET_SORTS, string.Join(',', BucketSorts.Where(f => !string.IsNullOrEmpty(f))));
            AddParameter(BUCKET_SIZE_LIMIT, BucketSizeLimit.ToString());

            // Push all metrics to parameter list
            AddParameter(Metrics);
        }
    }
}
