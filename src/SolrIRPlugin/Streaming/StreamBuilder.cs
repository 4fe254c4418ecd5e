/*
 * Builds a Solr streaming expression from the query state inherited from DM2SolrQueryBuilder
 * (query, filters, field list, sorts, rows), together with the stats, facets, aliases, grouping
 * and graph inputs registered on the builder. SetQueryUrl calls GetStreamExpression, which either
 * returns a supplied base stream or lets CreateStreamExpression pick one source stream by
 * priority. It then wraps that stream in the registered decorators, such as the alias transform,
 * and can merge in a total-count or overall-stats stream. Building stat and facet streams records
 * the fields they emit in _statFieldList, which ApplyTransformation and GetFieldNamesToExport read
 * later, so stream creation has to run first. Helper methods turn the inherited sorts and filters
 * into the string lists each stream type takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using org.apache.solr.SolrSharp.Query;
using SolrIRPlugin.SolrQuery;
using DM2WebLib.Utils;

namespace SolrIRPlugin.Streaming
{
    /*
    StreamBuilder will build the streaming query.
    This is far lighter than normal query, and all tasks are performed by the solr internally.
    Hence parsing of the expression and slicing them based on number of cores is isn't done, and this should improve
    application performance.

    Side effects for doing this, we will loose attribute specific response. but we can manually build the attribute dictionary
    at application level.
    */
    
    public class StreamBuilder : DM2SolrQueryBuilder
    {
        /// <summary>
        /// Created lazily by AddTransformation or ApplyTransformation. It collects alias renames
        /// and value replacements, and ApplyTransformation registers it as a decorator under its
        /// Name.
        /// </summary>
        private TransformStream transformStream;
        /// <summary>
        /// When the constructor supplies this, GetStreamExpression returns it unchanged, with no
        /// decorators or counts. CreateStreamExpression also stores its result here, so a later
        /// GetStreamExpression call reuses that stream as it is.
        /// </summary>
        private StreamExpression _baseStream;
        /// <summary>
        /// Set by SetGroupingParameters. A non-null value selects the group stream, unless the
        /// overall-stats case or a graph input takes priority in CreateStreamExpression.
        /// </summary>
        DM2SolrGroupingInfo _groupInfo;
        /// <summary>
        /// Head of a chain of inputs linked through internalGraph. CreateGraphStream walks the
        /// chain and leaves this field null when it finishes.
        /// </summary>
        GraphInput _graphInput;
        /// <summary>
        /// Only has an effect when stats are the chosen source in CreateStreamExpression; it then
        /// selects the joined per-document report instead of the plain stat stream.
        /// </summary>
        public bool EnableDetailedStatReport { get; set; } = false;
        /// <summary>
        /// When true, GetStreamExpression merges a count or overall-stats stream into the result.
        /// CreateOverallStatStream resets it to false.
        /// </summary>
        public bool ReturnTotalHits { get; set; } = false;

        /// <summary>
        /// Maps each stat's field to the keys of its buckets, skipping stats whose field is null or
        /// empty. Stats that share a field have their key lists concatenated, and duplicates are
        /// kept. Example: two stats on "size" with bucket keys "a" and "b" give {"size": ["a",
        /// "b"]}.
        /// </summary>
        public Dictionary<string, List<string>> StatRequestFields
        {
            get
            {
                Dictionary<string, List<string>> fields = new Dictionary<string, List<string>>();
                _statsStream.ForEach((stat) => {
                    if( !String.IsNullOrEmpty(stat.Field))
                    {
                        List<string> fieldList = (fields.ContainsKey(stat.Field)) ? fields[stat.Field] : new List<string>();
                        fieldList.AddRange(stat.Buckets.Keys.ToList());
                        fields[stat.Field] = fieldList;
                    }
                });
                return fields;
            }
        }
        
        protected string DefaultCollection
        {
            get
            {
                // Takes the last path segment of the searcher URL after trimming trailing slashes,
                // so "base/solr/core1/" yields "core1". If there is no slash, LastIndexOf returns
                // -1 and Substring(0) returns the whole string.
                var defColl = SolrSearcher.SOLR.TrimEnd('/');
                var lIdx = defColl.LastIndexOf('/');
                return defColl.Substring(lIdx+1);
            }
        }


        /// <summary>
        /// Maps an index field, or the field prefix of a metric, to its display alias. GetAliasName
        /// does the lookup.
        /// </summary>
        protected Dictionary<string, string> _aliasFieldNames = new Dictionary<string, string>();

        /// <summary>
        /// Names of the decorators to apply, in order. When it is empty, GetStreamExpression fills
        /// it from the keys of _decoratorStreams, and that list is kept for later calls.
        /// </summary>
        private List<string> _decorators = new List<string>();
        /// <summary>
        /// Decorators keyed by stream Name. Dictionary.Add throws if a name is already present.
        /// </summary>
        private Dictionary<string, StreamDecorator> _decoratorStreams = new Dictionary<string, StreamDecorator>();
        /// <summary>
        /// A set of every group, metric and extra field produced by the stat and facet streams, so
        /// repeated fields collapse to one entry. It feeds the alias transform and the stat-only
        /// export list.
        /// </summary>
        protected HashSet<string> _statFieldList = new HashSet<string>();

        protected List<DM2SolrStatsStream> _statsStream = new List<DM2SolrStatsStream>();
        protected List<DM2SolrFacetStream> _facetStream = new List<DM2SolrFacetStream>();

        /// <summary>
        /// All constructors pass the same value, 15, to the base constructor.
        /// </summary>
        public StreamBuilder(org.apache.solr.SolrSharp.Configuration.SolrSearcher solrsearcher)
            : base(solrsearcher, 15)
        {

        }
        public StreamBuilder(org.apache.solr.SolrSharp.Configuration.SolrSearcher solrSearcher, string searchterms,
                List<org.apache.solr.SolrSharp.Query.Query> queryFilters)
            : base(solrSearcher, searchterms, queryFilters, 15)
        {
            
        }
        /// <summary>
        /// A builder made with a prebuilt expression skips stream selection, decorators and count
        /// streams entirely.
        /// </summary>
        public StreamBuilder(org.apache.solr.SolrSharp.Configuration.SolrSearcher solrSearcher, 
                StreamExpression baseStream) : base(solrSearcher, 15)
        {
            _baseStream = baseStream;
        }
        
        /// <summary>
        /// Stats are kept in the order they were added. That order is the order of the streams
        /// passed to merge in CreateStatStream.
        /// </summary>
        public override void AddStats(DM2SolrStats stat)
        {
            _statsStream.Add(new DM2SolrStatsStream(stat));
        }

        /// <summary>
        /// Only DM2SolrFacet instances are kept; any other Facet type is ignored without notice.
        /// </summary>
        public override void AddFacet(org.apache.solr.SolrSharp.Query.Facet oFacet)
        {
            if(oFacet is DM2SolrFacet)
            {
                _facetStream.Add(new DM2SolrFacetStream((DM2SolrFacet)oFacet));
            }
        }

        /// <summary>
        /// A null or empty alias is ignored, so the field keeps its own name. Adding the same index
        /// field again overwrites its earlier alias.
        /// </summary>
        public override void AddAliasNames(string indexField, string aliasField)
        {
            if (!String.IsNullOrEmpty(aliasField))
            {
                _aliasFieldNames[indexField] = aliasField;
            }
        }

        /// <summary>
        /// With onlyStatFields set, returns _statFieldList, which is empty until a stat or facet
        /// stream has been built. Otherwise returns the requested field list without the appended
        /// sort fields. Each name is replaced by its alias where one exists. Example: alias
        /// name→FileName with field list "name,path" gives ["FileName", "path"].
        /// </summary>
        public override string[] GetFieldNamesToExport(bool onlyStatFields = false)
        {
            List<string> fList = new List<string>();
            List<string> fields = new List<string>();
            if (onlyStatFields)
            {
                fields = _statFieldList.ToList();
            }
            else
            {
                fields = GetFlParam(false);

            } 

            foreach(string s in fields)
            {
                string aliasName = GetAliasName(s);
                fList.Add(string.IsNullOrEmpty(aliasName) ? s : aliasName);
            }

            return fList.ToArray();
        }

        protected override void SetQueryUrl()
        {
            // The expression is built only once; the string cached in _queryurl is reused
            // afterwards.
            if( String.IsNullOrEmpty(_queryurl))
            {
                StreamingRequest optStream = new StreamingRequest(GetStreamExpression());
                _queryurl = optStream.GetExpression();
            }


        }
        
        /// <summary>
        /// Returns the finished expression: either the supplied base stream, or the selected source
        /// stream wrapped in decorators, possibly merged with a count stream.
        /// </summary>
        public StreamExpression GetStreamExpression()
        {
            StreamingRequest request = null;
            if (_baseStream != null)
            {
                request = new StreamingRequest(_baseStream);
            }
            else
            {
                
                request = new StreamingRequest(CreateStreamExpression());
                // Runs after CreateStreamExpression because the stream builders fill
                // _statFieldList, and the transform renames those fields.
                ApplyTransformation();

                // With no explicit order, every registered decorator is applied, in the
                // dictionary's enumeration order.
                if (_decorators == null || _decorators.Count == 0)
                {
                    _decorators.AddRange(_decoratorStreams.Keys);
                }

                foreach (String decorator in _decorators)
                {
                    // Each decorator wraps the result of the previous one, so the last one applied
                    // becomes the outermost stream. GetDecorator returns null for a name that is
                    // not registered.
                    request = request.Decorate(GetDecorator(decorator));
                }
                if (ReturnTotalHits)
                {
                    if (_statsStream != null && _statsStream.Count > 0)
                    {
                        // When stats are present, a count stream is added only for the overall or
                        // duplicate-files modes. In the plain stats case nothing is merged.
                        if (DM2SolrStatsStream.DuplicateFilesStats || DM2SolrStatsStream.OverAllStats)
                        {
                            request.Stream = AddStatCountStream(request.Stream);
                        }
                    }
                    else
                    {
                        // Without stats, a stats stream that renames the count to numFound is
                        // merged alongside the result rows.
                        request.Stream = AddTotalCountStream(request.Stream);
                    }
                }

            }
            return request.Stream;
        }

        /// <summary>
        /// Picks exactly one source in priority order: overall stats (only when Rows is 0), graph,
        /// grouping, facets, stats, and finally a plain search. Example: Rows 0 with stats and
        /// OverAllStats set yields the overall stat stream even when grouping info is present.
        /// </summary>
        protected virtual StreamExpression CreateStreamExpression()
        {
            if (Rows == 0 && _statsStream != null && _statsStream.Count > 0 && (DM2SolrStatsStream.OverAllStats || DM2SolrStatsStream.DuplicateFilesStats))
            {
                _baseStream = CreateOverallStatStream();
            }
            else if (_graphInput != null)
            {
                _baseStream = CreateGraphStream();
            }
            else if (_groupInfo != null)
            {
                _baseStream = CreateGroupStream();
            }
            else if (_facetStream != null && _facetStream.Count > 0)
            {
                _baseStream = CreateFacetStream();
            }
            else if (_statsStream != null && _statsStream.Count > 0)
            {
                _baseStream = EnableDetailedStatReport ? CreateStatStreamForDetailedReport() : CreateStatStream();
            }
            else
            {
                _baseStream = CreateSearchStream();
            }
            return _baseStream;
        }

        /// <summary>
        /// The field list comes from GetFlParam with its default, so sort fields missing from the
        /// requested list are appended. Filters and sorts may be null when none are set.
        /// </summary>
        protected StreamExpression CreateSearchStream()
        {
            SearchStream searchStream = new SearchStream
            {
                Collection = DefaultCollection,
                FilterQueryString = GetFqParams(),
                QueryString = GetQueryString(),
                FieldList = GetFlParam(),
                Rows = Rows,
                Offset = Offset,
                SortFields = GetSortParam()
            };
            return searchStream;
        }

        /// <summary>
        /// Adds the count metric to the source only if no existing metric equals it after trailing
        /// spaces are trimmed, because the having test below reads that field. The source's Metrics
        /// list is changed in place.
        /// </summary>
        protected StreamExpression CreateMinCountStream(StreamExpression sourceStream, long minCount)
        {
            if(!sourceStream.Metrics.Any((s)=> { return s.TrimEnd().Equals(StreamConstants.FACET_COUNT_FIELD); } ))
                sourceStream.Metrics.Add(StreamConstants.FACET_COUNT_FIELD);

            // Keeps only tuples whose count is at least minCount. Example: with minCount 2, a
            // bucket with count 1 is dropped.
            StreamEvaluator booleanEvaluator = new StreamEvaluator(StreamEvaulatorTypes.GTEQ);
            booleanEvaluator.AddValue(StreamConstants.FACET_COUNT_FIELD);
            booleanEvaluator.AddValue(minCount);

            HavingStream minCountStream = new HavingStream
            {
                SourceStream = sourceStream,
                BooleanEvaluator = booleanEvaluator
            };

            return minCountStream;
        }

        /// <summary>
        /// Streams are added in list order. The merge criteria must match how every input is sorted
        /// for the merge to interleave them correctly.
        /// </summary>
        protected StreamExpression CreateMergeStream(List<StreamExpression> sourceStreams, string mergeSortCriteria)
        {
            MergeStream mergeStream = new MergeStream
            {
                MergeSortCriteria = mergeSortCriteria
            };

            sourceStreams.ForEach((stream) => { mergeStream.AddStream(stream); });

            return mergeStream;
        }

        /// <summary>
        /// The stats stream receives the query and filters as one combined string from
        /// GetOverallQueryString, and its count field is renamed to numFound before it is merged
        /// with the base stream.
        /// </summary>
        protected StreamExpression AddTotalCountStream(StreamExpression baseStream)
        {
            StatsStream stat = new StatsStream
            {
                Collection = DefaultCollection,
                QueryString = GetOverallQueryString(),
                Metrics = { StreamConstants.FACET_COUNT_FIELD }
            };
            TransformStream totalStatStream = new TransformStream(stat);
            totalStatStream.AddField(StreamConstants.FACET_COUNT_FIELD, "numFound");

            return CombineStreams(totalStatStream, baseStream);
        }

        protected StreamExpression AddStatCountStream(StreamExpression baseStream)
        {
            StreamExpression statStream = CreateOverallStatStream();
            return CombineStreams(statStream, baseStream);
        }
        /// <summary>
        /// Tolerates a null on either side and returns the other, so two nulls give null. Otherwise
        /// both inputs are re-sorted on the shared merge field so the merge receives inputs ordered
        /// on its own criteria.
        /// </summary>
        protected StreamExpression CombineStreams(StreamExpression stream1, StreamExpression stream2)
        {
            if(stream1 == null)
            {
                return stream2;
            }
            else if(stream2 == null)
            {
                return stream1;
            }
            SortStream sortStatStream = new SortStream { SortBy = StreamConstants.MERGE_STREAM_SORT_FIELD };
            sortStatStream.AddStream(stream1);

            SortStream sortBaseStreamStream = new SortStream { SortBy = StreamConstants.MERGE_STREAM_SORT_FIELD };
            sortBaseStreamStream.AddStream(stream2);

            MergeStream mergeStream = new MergeStream();
            mergeStream.MergeSortCriteria = StreamConstants.MERGE_STREAM_SORT_FIELD;
            mergeStream.AddStream(sortStatStream);
            mergeStream.AddStream(sortBaseStreamStream);

            return mergeStream;
        }

        /// <summary>
        /// Wraps every stream in a sort on the shared merge field, even when the list holds only
        /// one stream. This lets streams with different native sorts still be merged.
        /// </summary>
        protected StreamExpression CombineStreams(List<StreamExpression> streams)
        {
            List<StreamExpression> sortedStreams = new List<StreamExpression>();
            foreach(StreamExpression stream in streams)
            {
                SortStream sorted = new SortStream { SortBy = StreamConstants.MERGE_STREAM_SORT_FIELD };
                sorted.AddStream(stream);
                sortedStreams.Add(sorted);
            }
            
            return CreateMergeStream(sortedStreams, StreamConstants.MERGE_STREAM_SORT_FIELD);
        }

        protected StreamExpression CreateOverallStatStream()
        {
            // Cleared because GetStreamExpression checks ReturnTotalHits after
            // CreateStreamExpression. Without this, an overall-stats source would get a second
            // overall-stats stream merged on top of it.
            ReturnTotalHits = false;
            _statsStream.RemoveAll((item) => { return string.IsNullOrEmpty(item.Field); });
            StreamExpression overallStatStream = null;
            StreamExpression groupStatsStream = null;
            
            // The duplicate-files mode needs exactly one stat with a field and exactly one bucket,
            // and throws otherwise. This includes the case where no stat has a field.
            if (DM2SolrStatsStream.DuplicateFilesStats)
            {
                if (_statsStream != null && _statsStream.Count != 1)
                {
                    throw new Exception("Invalid stat request specified. Overall stats can be done only with one stat request");
                }
                DM2SolrStatsStream duplicateStat = _statsStream[0];
                duplicateStat.FillBucketsInfo();
                if (duplicateStat.Buckets.Count > 1)
                {
                    throw new Exception("Invalid stat request specified.Overall duplicate stats can be done only with one group for now");
                }

                // Builds the per-group stats first, then a rollup over "*" collapses every group
                // into one tuple. It sums each metric and counts the groups. CreateStatStream also
                // records its fields in _statFieldList.
                groupStatsStream = CreateStatStream();
                RollupStream rollup = new RollupStream(groupStatsStream);
                rollup.Over = "*";
                List<string> rollupMetrics = new List<string>();
                foreach (String metric in duplicateStat.Metrics)
                {
                    // Example: metric "sum(size)" becomes "sum(sum(size))", the total of the
                    // per-group sums.
                    rollupMetrics.Add(String.Format("sum({0})", metric));
                }
                rollupMetrics.Add(StreamConstants.FACET_COUNT_FIELD);
                rollup.Metrics = rollupMetrics;

                TransformStream tStream = new TransformStream(rollup);
                // Rollup metrics were added in the same order as duplicateStat.Metrics, so index i
                // maps back to metric i. After the loop, metricIdx points at the count metric
                // appended last.
                int metricIdx = 0;
                foreach (String metric in duplicateStat.Metrics)
                {
                    string fieldName = String.Format("DuplicateFiles{0}", StreamUtils.GetStatisticsFieldName(metric));
                    tStream.AddField(rollupMetrics[metricIdx], fieldName);
                    metricIdx++;
                }
                tStream.AddField(rollupMetrics[metricIdx], StreamConstants.DUPLICATE_GROUP_COUNT);

                groupStatsStream = tStream;
            }

            if (DM2SolrStatsStream.OverAllStats)
            {
                //We need to build a seperate stat expression and combine with the above stat expression
                List<String> mergedMetrics = new List<String>();
                // Metrics from every stat are pooled into one list, duplicates included, and
                // computed once over the whole result set. Each is renamed with
                // OVERALL_STAT_PREFIX placed in front of the metric text.
                foreach (DM2SolrStatsStream stat in _statsStream)
                {
                    stat.FillBucketsInfo();
                    mergedMetrics.AddRange(stat.Metrics);
                }
                TransformStream overallStats = new TransformStream(new StatsStream
                {
                    Collection = DefaultCollection,
                    QueryString = GetOverallQueryString(),
                    Metrics = mergedMetrics
                });
                foreach(string metric in mergedMetrics)
                {
                    overallStats.AddField(metric, string.Format("{0}{1}", StreamConstants.OVERALL_STAT_PREFIX, metric));
                }
                overallStatStream = overallStats;
            }

            // When only one of the two modes is on, the other side is null and CombineStreams
            // returns the built side unchanged.
            return CombineStreams(overallStatStream, groupStatsStream);
        }

        /// <summary>
        /// Throws unless the stat has a bucket keyed by group. Builds a facet on that bucket's
        /// GroupBy field with the bucket's sort, or newSort when it is given. Size limiting is left
        /// to the TopStream that callers add.
        /// </summary>
        protected StreamExpression CreateFacetStream(DM2SolrStatsStream stat, string group, string newSort = null)
        {
            if(stat == null || stat.Buckets == null || !stat.Buckets.ContainsKey(group))
            {
                throw new Exception("Invalid input passed to CreateFaceStream. Params are either null or invalid");
            }
            FacetStream facetStream = new FacetStream
            {
                Collection = DefaultCollection,
                FilterQueryString = GetFqParams(),
                QueryString = GetQueryString(),
                Buckets = { stat.Buckets[group].GroupBy }
            };

            newSort = String.IsNullOrEmpty(newSort) ? stat.Buckets[group].Sort : newSort;
            facetStream.BucketSorts.Add(newSort);
            facetStream.BucketSizeLimit = -1;
            facetStream.Metrics.AddRange(stat.Metrics.ToList());

            return facetStream;
        }

        /// <summary>
        /// Used for high-cardinality fields instead of a facet. It reads the matching documents and
        /// rolls them up by the group field.
        /// </summary>
        protected StreamExpression CreateRollupStream(DM2SolrStatsStream stat, string group)
        {
            if (stat == null || stat.Buckets == null || !stat.Buckets.ContainsKey(group))
            {
                throw new Exception("Invalid input passed to CreateRolupStream. Params are either null or invalid");
            }
            string groupBy = stat.Buckets[group].GroupBy;
            // The search output is sorted ascending on the group field because rollup aggregates
            // adjacent tuples that share the Over value.
            string sortBy = string.Format("{0}  asc", groupBy);
            SearchStream searchStream = new SearchStream
            {
                Collection = DefaultCollection,
                FilterQueryString = GetFqParams(),
                QueryString = GetQueryString(),
                Rows = 0,
                FieldList = GetFlParam(),
                SortFields = new List<string> { sortBy }
            };
            // GetFlParam returns a fresh list, so adding the group field and metric fields here
            // changes only this search stream. The metric fields are added because rollup needs
            // their values in each document; "count" has no such field and is skipped.
            searchStream.FieldList.Add(groupBy);
            stat.Metrics.ToList().ForEach(
                (metric) =>
                {
                    string fieldName = StreamUtils.GetStatisticsFieldName(metric);
                    if (!string.Equals(fieldName, "count") && !searchStream.FieldList.Contains(fieldName))
                    {
                        searchStream.FieldList.Add(fieldName);
                    }
                });

            RollupStream rollupStream = new RollupStream(searchStream)
            {
                Over = groupBy,
                Metrics = stat.Metrics.ToList()
            };

            return rollupStream;
        }
        /// <summary>
        /// Builds one stream per stat and bucket, then merges them. Returns null when no stats are
        /// registered, and throws when stats exist but produce no bucket.
        /// </summary>
        protected StreamExpression CreateStatStream()
        {
            StreamExpression groupStatStream = null;
            List<StreamExpression> streamList = new List<StreamExpression>();
            if (_statsStream != null && _statsStream.Count > 0)
            {
                string groupSort = string.Empty;
                bool combineStreams = true;
                foreach (DM2SolrStatsStream metricStream in _statsStream)
                {
                    metricStream.FillBucketsInfo();
                    foreach (String group in metricStream.Buckets.Keys)
                    {
                        // If any bucket's sort differs from the one before it, the streams cannot
                        // be merged on a common sort. They are then re-sorted on the shared merge
                        // field. Example: "count desc" and "name asc" buckets take that path,
                        // while two "count desc" buckets merge directly on "count desc".
                        if( !String.IsNullOrEmpty(groupSort) && 
                            !String.Equals(groupSort, metricStream.Buckets[group].Sort))
                        {
                            logger.DebugLvl("CreateStatStream", 2, "Multiple statistics with different sort order [{0} {1}] is received. we will combine them using random SortField", 
                                groupSort, metricStream.Buckets[group].Sort);
                            combineStreams = false;
                        }
                        groupSort = metricStream.Buckets[group].Sort;
                        StreamExpression facetStream = null;
                        bool sortRollupOutput = false;

                        if(HighCaridnalityFields)
                        {
                            facetStream = CreateRollupStream(metricStream, group);
                            // A sort is added only when there is no limit, because a positive
                            // limit adds a TopStream that already orders by the bucket sort.
                            // Rollup output otherwise comes out in group order.
                            sortRollupOutput = metricStream.Buckets[group].Limit <= 0;
                        }
                        else
                        {
                            facetStream = CreateFacetStream(metricStream, group);
                        }
                        // Order of wrapping: source, then the min-count filter, then the sort,
                        // then top N, then fetch. Filtering before top N means the limit counts
                        // only buckets that pass min count.
                        if (metricStream.Buckets[group].MinCount > 0)
                        {
                            facetStream = CreateMinCountStream(facetStream, metricStream.Buckets[group].MinCount);
                        }
                        if (sortRollupOutput)
                        {
                            facetStream = new SortStream(facetStream)
                            {
                                SortBy = metricStream.Buckets[group].Sort
                            };
                        }
                        if ( metricStream.Buckets[group].Limit > 0)
                        {
                            facetStream = new TopStream(facetStream)
                            {
                                RecordsToFetch = metricStream.Buckets[group].Limit,
                                SortBy = metricStream.Buckets[group].Sort
                            };
                        }
                        if(metricStream.AdditionallResponseFields != null && metricStream.AdditionallResponseFields.Count > 0)
                        {
                            // Looks up the extra fields for each bucket by matching its group
                            // value.
                            facetStream = new FetchStream(facetStream)
                            {
                                FetchCriteria = metricStream.Buckets[group].GroupBy,
                                FieldsToFetch = metricStream.AdditionallResponseFields.ToList()
                            };
                        }
                        streamList.Add(facetStream);
                        // Records this bucket's group field, its metrics and any extra fields so
                        // the alias transform and the stat export list see them.
                        AddStatisticsField(metricStream, group);
                    }
                }
                if (streamList.Count > 1)
                {
                    if (combineStreams)
                    {
                        groupStatStream = CreateMergeStream(streamList, groupSort);
                    }
                    else
                    {
                        groupStatStream = CombineStreams(streamList);
                    }
                }
                else if (streamList.Count == 1)
                {
                    groupStatStream = streamList[0];
                }
                else
                {
                    throw new Exception("Failed to create Facet Stream");
                }
            }

            return groupStatStream;
        }

        protected void AddStatisticsField(DM2SolrStatsStream stat, string groupBy)
        {
            AddStatsField(stat.Buckets[groupBy].GroupBy);
            AddStatsField(stat.Metrics.ToList());
            if (stat.AdditionallResponseFields != null && stat.AdditionallResponseFields.Count > 0)
            {
                AddStatsField(stat.AdditionallResponseFields.ToList());
            }
        }
        /// <summary>
        /// Produces document rows joined with their group's statistics. It needs exactly one stat
        /// with a field and exactly one bucket, and throws otherwise.
        /// </summary>
        protected StreamExpression CreateStatStreamForDetailedReport()
        {
            _statsStream.RemoveAll((item) => { return string.IsNullOrEmpty(item.Field); });
            if(_statsStream != null && _statsStream.Count != 1)
            {
                throw new Exception("Invalid stat request specified. Detailed Export can be done only with one stat request");
            }

            DM2SolrStatsStream stat = _statsStream[0];
            stat.FillBucketsInfo();
            if (stat.Buckets.Count > 1)
            {
                throw new Exception("Invalid stat request specified. Detailed Export can be done only with one group for now");
            }

            // From here on, the bucket key itself is the field used for sorting, joining and
            // stat-field recording.
            string group = stat.Buckets.First().Key;
            string searchSortBy = string.Format("{0}+{1}", group, StreamConstants.SORT_ASC);
            string statSortBy = String.Empty;
            StreamExpression statStream = null;
            // With a limit, the facet is sorted by the bucket sort so TopStream keeps the right
            // groups. Without one, it is sorted by group directly, ready for the join.
            if(stat.Buckets.First().Value.Limit > 0)
            {
                statSortBy = stat.Buckets.First().Value.Sort;
            }
            else
            {
                statSortBy = searchSortBy;
            }
            // The rollup path ignores statSortBy; CreateRollupStream already sorts ascending by
            // the group field.
            if (HighCaridnalityFields)
            {
                statStream = CreateRollupStream(stat, group);
            }
            else
            {
                statStream = CreateFacetStream(stat, group, statSortBy);
            }
            AddStatsField(group);
            AddStatsField(stat.Metrics.ToList());
            if (stat.Buckets.First().Value.MinCount > 0)
            {
                statStream = CreateMinCountStream(statStream, stat.Buckets.First().Value.MinCount);
            }
            if (stat.Buckets.First().Value.Limit > 0)
            {
                // After taking the top groups by the bucket sort, the result is re-sorted by group
                // ascending to match the document stream for the join.
                statStream = new SortStream(new TopStream(statStream)
                {
                    RecordsToFetch = stat.Buckets.First().Value.Limit,
                    SortBy = stat.Buckets.First().Value.Sort
                })
                { SortBy = searchSortBy };
            }
            // Documents are sorted by the group field in the same way as the stat side, because
            // the inner join walks both inputs in join-key order.
            SearchStream searchStream = new SearchStream
            {
                Collection = DefaultCollection,
                FilterQueryString = GetFqParams(),
                QueryString = GetQueryString(),
                SortFields = new List<string> { searchSortBy },
                FieldList = GetFlParam()
            };
            searchStream.FieldList.Add(group);

            // Only documents whose group survives the min-count and limit steps appear in the
            // output.
            InnerJoinStream innerStream = new InnerJoinStream();
            innerStream.JoinCriteria = group;
            innerStream.AddStream(statStream);
            innerStream.AddStream(searchStream);

            // The joined rows are put back into the bucket's requested sort order.
            SortStream sStream = new SortStream(innerStream);
            sStream.SortBy = stat.Buckets.First().Value.Sort;

            return sStream;
        }

        /// <summary>
        /// Builds one facet per facet request that has a field, sorted by count descending and
        /// limited to the facet's Limit. Several facets are merged on that same count sort. Throws
        /// if every facet request lacked a field.
        /// </summary>
        protected StreamExpression CreateFacetStream()
        {
            StreamExpression facetStream = null;

            string sortField = string.Format("{0} {1}", StreamConstants.FACET_COUNT_FIELD, StreamConstants.SORT_DESC);
            if (_facetStream != null && _facetStream.Count > 0)
            {
                List<StreamExpression> streamList = new List<StreamExpression>();
                foreach (DM2SolrFacetStream facet in _facetStream)
                {
                    if(string.IsNullOrEmpty(facet.Field))
                    {
                        continue;
                    }
                    FacetStream facetStrm = new FacetStream
                    {
                        Collection = DefaultCollection,
                        FilterQueryString = GetFqParams(),
                        QueryString = GetQueryString()
                    };
                    facetStrm.Buckets.Add(facet.Field);
                    facetStrm.BucketSizeLimit = facet.Limit;
                    facetStrm.BucketSorts.Add(sortField);
                    facetStrm.Metrics.Add(StreamConstants.FACET_COUNT_FIELD);
                    if (facet.MinCount > 0)
                    {
                        streamList.Add(CreateMinCountStream(facetStrm, facet.MinCount));
                    }
                    else
                    {
                        streamList.Add(facetStrm);
                    }
                    // Records the facet field and the count metric so they pass through the alias
                    // transform.
                    AddStatsField(facetStrm.Buckets);
                    AddStatsField(facetStrm.Metrics);
                }
                if (streamList.Count > 1)
                {
                    facetStream = CreateMergeStream(streamList, sortField);
                }
                else if (streamList.Count == 1)
                {
                    facetStream = streamList[0];
                }
                else
                {
                    throw new Exception("Failed to create Facet Stream");
                }
            }

            return facetStream;
        }

        protected void ApplyTransformation()
        {
            //Add alias field names. If alias is not specified for a field, just pass it to Transformation with same name

            transformStream = (transformStream == null && (_aliasFieldNames == null || _aliasFieldNames.Count == 0)) ? 
                            null : transformStream ?? new TransformStream();

            if (transformStream != null)
            {
                // Sort-only fields are excluded here. Fields without an alias get a null alias
                // from GetAliasName.
                GetFlParam(false).ForEach((field) =>
                {
                        transformStream.AddField(field, GetAliasName(field));
                });
                foreach(string stat in _statFieldList)
                {
                    transformStream.AddField(stat, GetAliasName(stat));
                }
                // Registering the same transform name twice throws, so this step can run only once
                // per builder.
                _decoratorStreams.Add(transformStream.Name, transformStream);
            }
        }

        /// <summary>
        /// Adds value replacements on the listed fields to the shared transform. It must be called
        /// before GetStreamExpression for ApplyTransformation to register it. Other transformation
        /// types create the transform but add nothing.
        /// </summary>
        internal void AddTransformation(TransFormationType type, List<string> transformFields)
        {
            transformStream = transformStream ?? new TransformStream();
            switch (type)
            {
                case TransFormationType.IntegerToYesNo:
                    {
                        // Maps the values "1" and "0" to "Yes" and "No".
                        transformStream.ReplaceWithValue(transformFields, "1", "Yes");
                        transformStream.ReplaceWithValue(transformFields, "0", "No");
                        break;
                    }
                case TransFormationType.ADObjectType:
                    {
                        // Each map key is replaced, as its string form, by the mapped name.
                        foreach (KeyValuePair<int, string> newValues in TransformStream.azureADObjectTypeMap)
                        {
                            transformStream.ReplaceWithValue(transformFields, newValues.Key.ToString(), newValues.Value);
                        }
                        break;
                    }

            }
        }


        // The below method will change the command from query to group stream.
        public void SetGroupingParameters(DM2SolrGroupingInfo groupInfo)
        {
            _groupInfo = groupInfo;
        }

        /* The below method will reaarange the sort order based on the order of grouping fields. we need to ensure 
           the order of the particular groupby is preserved as sort order until we have multiple groupby fields in it.
           ReduceStream doesn't veluate combination of GroupBy fields as a group. Instead it will split into individual
           groups. Since reducestream needs to be called for getting the child parents too we may have no other go.
           */
        protected List<string> ReorderSortList()
        {
            // Example: GroupBy ["owner"] with sorts ["owner desc", "size asc"] gives matching
            // ["owner desc"], then the rest ["size asc"]. With no matching sort, every group field
            // gets an ascending sort instead. Matching is by prefix, so "ownerName desc" would
            // also match "owner".
            List<string> sortStrs = GetSortParam();
            List<string> reorderedSort = new List<string>();
            List<string> matchingSorts = new List<string>();

            if (sortStrs != null && sortStrs.Count > 0)
            {
                _groupInfo.GroupBy.ForEach((by) =>
                {
                    // Matches are collected in GroupBy order and then in sort order. GetSortParam
                    // returns a fresh list, so the removal below does not affect Sorts.
                    matchingSorts.AddRange(sortStrs.Where((s) => { return s.StartsWith(by); }));
                });
                matchingSorts.ForEach((s) => { sortStrs.Remove(s); });
            }
            if( matchingSorts.Count == 0 )
            {
                _groupInfo.GroupBy.ForEach((by) => {
                    reorderedSort.Add(String.Format("{0}+{1}", by, StreamConstants.SORT_ASC));
                });

            }
            else
            {
                reorderedSort.AddRange(matchingSorts);
            }

            if (sortStrs != null && sortStrs.Count > 0)
            {
                reorderedSort.AddRange(sortStrs);
                logger.DebugLvl("StreamBuilder:ReorderSortList", 2, "OriginalSortOrder {0}", String.Join(",", sortStrs));
            }
            logger.DebugLvl("StreamBuilder:ReorderSortList", 2, "Reordered Sortlist {0}", String.Join(",", reorderedSort));
            return reorderedSort;
        }
        
        protected StreamExpression CreateGroupStream()
        {
            // When no group sort is given, the query's own sorts are used.
            if(_groupInfo.GroupSortBy == null || _groupInfo.GroupSortBy.Count == 0)
            {
                _groupInfo.GroupSortBy = GetSortParam();
            }
            SearchStream searchStream = new SearchStream
            {
                Collection = DefaultCollection,
                FilterQueryString = GetFqParams(),
                QueryString = GetQueryString(),
                FieldList = GetFlParam(),
                Rows = 0
            };
            // Group fields and the fields named in each group sort are added to the field list so
            // the reduce step can read them.
            searchStream.FieldList.AddRange(_groupInfo.GroupBy);

            List<string> groupSortFields = new List<string>();

            _groupInfo.GroupSortBy?.ForEach((sortSpec) =>
            {
                // Only the first token after leading spaces is kept. Example: "size desc"
                // contributes "size".
                string[] sortSpecActual = sortSpec.TrimStart().Split(' ');
                if (sortSpecActual != null && sortSpecActual.Length > 0)
                {
                    groupSortFields.Add(sortSpecActual[0]);
                }
            });
            searchStream.FieldList.AddRange(groupSortFields);

            // Sorting ascending on every group field keeps each group's documents adjacent, which
            // the reduce step depends on.
            searchStream.SortFields = _groupInfo.GroupBy.Select((g) => { return g + " ASC"; }).ToList();

            ReduceStream reduceStream = new ReduceStream
            {
                GroupInfo = _groupInfo,
                SourceStream = searchStream
            };

            // GetSortParam returns null when there are no sorts; the sort and reduce streams then
            // refuse the missing sort when the expression is built. A sort is required for grouping.
            SortStream sortStream = new SortStream { SourceStream = reduceStream, SortBy = String.Join(",", GetSortParam() ?? new List<string>()) };

            return sortStream;
        }

        public void SetGraphingParameters(GraphInput _input)
        {
            _graphInput = _input;
        }
        /// <summary>
        /// Walks the input chain and wraps each level's GraphStream around the previous one. The
        /// first input ends up innermost and the last input outermost. Example: inputs A then B
        /// give graph(B) over graph(A) over a search when A is a search source.
        /// </summary>
        public StreamExpression CreateGraphStream()
        {
            // This local variable shadows the _baseStream field. CreateStreamExpression stores the
            // returned value in the field.
            GraphStream _baseStream = null;
            if (_graphInput != null)
            {
                bool first = true;
                GraphStream previousGraph = null;
                do
                {
                    previousGraph = _baseStream;
                    if (first)
                    {
                        if (_graphInput.sourceType == Pelvevel.InfoRetrieval.StreamExpressionTypes.GRAPH)
                        {
                            _baseStream = new GraphStream();
                        }
                        else if (_graphInput.sourceType == Pelvevel.InfoRetrieval.StreamExpressionTypes.SEARCH)
                        {
                            SearchStream searchStream = new SearchStream
                            {
                                FieldList = GetFlParam(),
                                Rows = Rows,
                                SortFields = GetSortParam(),
                                Collection = DefaultCollection,
                                FilterQueryString = GetFqParams(),
                                QueryString = Query.ToString()
                            };
                            _baseStream = new GraphStream();
                            _baseStream.AddStream(searchStream);
                        }
                    }
                    else
                    {
                        _baseStream = new GraphStream();
                        if (previousGraph != null)
                            _baseStream.AddStream(previousGraph);
                    }
                    _baseStream.Collection = _graphInput.collection;
                    _baseStream.FilterQueryString = new List<string> { _graphInput.query };
                    _baseStream.Gather = _graphInput.gatherField;
                    _baseStream.WalkField = _graphInput.walkField;
                    _baseStream.WalkValues = _graphInput.walkValues;
                    _baseStream.TrackTraversal = false;
                    _baseStream.EmitRoot = _graphInput.emitRoot;
                    _baseStream.MaxDocFrequency = _graphInput.maxDocFrequency;
                    // Moves to the next input. The field ends null, so a second call returns null.
                    _graphInput = _graphInput.internalGraph;
                    first = false;

                } while (_graphInput != null);

            }
            return _baseStream;

        }

        /// <summary>
        /// Splits the requested field list on commas and, when addSortToFl is set, appends sort
        /// fields not already listed. Except also collapses repeated sort fields. Example:
        /// "name,size" with sorts on size and date gives ["name", "size", "date"]. Each call
        /// returns a new list.
        /// </summary>
        protected List<string> GetFlParam(bool addSortToFl = true)
        {
            List<string> fList = new List<string>();
            if (fieldNames != null && fieldNames.Length > 0)
            {
                fList = fieldNames.ToString().Split(',').ToList();
            }
            if(addSortToFl && Sorts != null && Sorts.Length > 0)
            {
                IEnumerable<string> sortFields = Sorts.Select((s) => { return s.SortField; }).Except(fList);
                fList.AddRange(sortFields);
            }
            return fList;
        }
        /// <summary>
        /// Returns null, not an empty list, when there are no sorts. Otherwise each sort appears in
        /// its string form with its direction.
        /// </summary>
        protected List<string> GetSortParam()
        {
            List<string> sortParam = null;
            if (Sorts != null && Sorts.Length > 0)
            {
                sortParam = new List<string>(Sorts.Length);
                for (int i = 0; i < Sorts.Length; i++)
                {
                    sortParam.Add(Sorts[i].ToString());
                }
            }
            return sortParam;
        }

        /// <summary>
        /// Like GetSortParam, but keeps only the field names.
        /// </summary>
        protected List<string> GetSortFields()
        {
            List<string> sortParam = null;
            
            if (Sorts != null && Sorts.Length > 0)
            {
                sortParam = new List<string>(Sorts.Length);
                for (int i = 0; i < Sorts.Length; i++)
                {
                    sortParam.Add(Sorts[i].SortField);
                }
            }
            return sortParam;
        }
        /// <summary>
        /// Returns null when there are no filters. Each entry is the filter's FunctionQuery text
        /// followed by the filter text.
        /// </summary>
        protected List<string> GetFqParams()
        {
            List<string> filterQueries = null;

            if (QueryFilters != null && QueryFilters.Count() > 0)
            {
                filterQueries = new List<string>(QueryFilters.Count());
                foreach (var query in QueryFilters)
                {
                    filterQueries.Add(query.FunctionQuery+query.ToString());
                }
            }
            return filterQueries;
        }

        /// <summary>
        /// Folds the filters into one query string for streams given no separate filter list.
        /// Example: query "type:file" with filters "a:1" and "b:2" gives "(type:file) AND a:1 AND
        /// b:2". The filters are URL-decoded, and FunctionQuery text is not added here.
        /// </summary>
        protected string GetOverallQueryString()
        {
            List<string> filterQueries = null;
            StringBuilder queryString = new StringBuilder(GetQueryString());
            if (QueryFilters != null && QueryFilters.Count() > 0)
            {
                filterQueries = new List<string>(QueryFilters.Count());
                foreach (var query in QueryFilters)
                {
                    filterQueries.Add(System.Web.HttpUtility.UrlDecode(query.ToString()));
                }
                queryString.Insert(0, "(");
                queryString.Append(") AND ");
                queryString.Append(string.Join(" AND ",filterQueries.ToArray()));
            }
            return queryString.ToString();
        }

        protected override string GetQueryString()
        {
            StringBuilder qString = new StringBuilder(Query.ToString());
            return qString.ToString();
        }

        /// <summary>
        /// Returns null for a name that is not registered.
        /// </summary>
        protected StreamDecorator GetDecorator(string streamName)
        {
            if (_decoratorStreams.ContainsKey(streamName))
            {
                return _decoratorStreams[streamName];
            }
            return null;
        }

        protected void AddStatsField(List<string> fields)
        {
            fields.ForEach((field) =>
            {
                _statFieldList.Add(field);
            });
        }

        protected void AddStatsField(string field)
        {
            _statFieldList.Add(field);
        }

        /// <summary>
        /// A name containing '(' is treated as a metric and reduced with GetStatisticsPrefix before
        /// lookup. Returns null when no alias is registered.
        /// </summary>
        protected string GetAliasName(string field)
        {
            if (field.Contains('('))
            {
                field = StreamUtils.GetStatisticsPrefix(field);
            }
            if (_aliasFieldNames.ContainsKey(field))
            {
                return _aliasFieldNames[field];
            }
            return null;
        }
        /// <summary>
        /// A single logger shared by all instances.
        /// </summary>
        static protected DM2WebLib.EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
    }
}
