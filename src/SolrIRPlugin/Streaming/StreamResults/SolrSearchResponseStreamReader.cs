using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using DM2WebLib;
using DM2WebLib.Utils;
using SolrIRPlugin.SolrResults;


namespace SolrIRPlugin.Streaming.StreamResults
{
    /// <summary>
    /// SolrSearchResponseStreamReader provides the capability to read from stream in multiple batches 
    /// Provides ReadNext to read a cvsearch response with n number of grs items and M statistics results item 
    /// Each call to ReadNext can either block until the next batch search response ready or return no new data with an end of stream indication
    /// with an end of stream indication  there are no more search results from the stream to be processed.  
    /// </summary>
    public class SolrSearchResponseStreamReader : CvSearchResponseStreamReader
    {
        /// <summary>
        /// Read buffer , provides blocking and signalling functionality between the reader task to ReadNext threads  
        /// </summary>
        private BlockingCollection<CVSearchResp> _cvsearchResp;

        private SolrQueryLayer _baseQueryLayer; // Query Layer used to create the CVSearch Response from 
        private StreamBuilder _streamBuilder; // StreamBuilder that provides a mechansism to create the streams 

        private SolrStream _baseStream; // base solr stream that provides communication with SolrServer 

        /// <summary>
        /// Task of executing the read and populating to Q
        /// </summary>
        private Task readTask;

        /// <summary>
        /// A batch size is used only when it is positive and strictly below the configured maximum;
        /// otherwise a positive page size is taken even if it exceeds that maximum. If neither
        /// applies, the current batch size (the configured maximum after construction) is kept.
        /// Example: maximum 10, batchSize 10, pageSize 25 gives 25 items per response.
        /// </summary>
        public void SetSize(int pageSize, int batchSize)
        {
            if (batchSize > 0 && batchSize < this.maxDocsPerBatch)
            {
                _docsPerBatch = batchSize;
            }
            else if (pageSize > 0)
            {
                _docsPerBatch = pageSize;
            }
            logger.DebugLvl("SolrSearchResponseStreamReader:SetSize", 5, "pageSize: {0}  batchSize:{1} . Number Of GResultItems per CVSearchResponse will be : {2}", pageSize, batchSize, _docsPerBatch);
        }
        /// <summary>
        /// True only after the reader task or ReadNext has seen the end of the stream; Cancelled
        /// and Error both leave this false.
        /// </summary>
        public bool EndOfStream                     // if the complete stream is read including the EOF 
        {
            get
            {
                return _readStatus == ReadStatus.Completed;
            }
        }

        public string LastErrorMsg                  // No Data available Status
        {
            get
            {
                return _lastErrorMsg;
            }
        }



        /// <summary>
        /// Read Status 
        /// </summary>
        enum ReadStatus
        {
            NotStarted = 0,
            Completed = 1,
            Cancelled = 2,
            Error = 3
        }
        ReadStatus _readStatus = ReadStatus.NotStarted;

        /// <summary>
        /// One token stops both the reader task and any consumer blocked in ReadNext, so cancelling
        /// here ends both sides at once.
        /// </summary>
        CancellationTokenSource _endRead = new CancellationTokenSource();       // Cancel post the read is complete either by the server or by the stream consumer 

        protected EvDebugDM2Wrapper logger = LogUtil.getLogger();
        private int _docsPerBatch = 10;
        private int maxDocsPerBatch = 10;
        string _lastErrorMsg = String.Empty;
        /// <summary>
        /// The queue is bounded by MaxResponseInMemory, so the reader task blocks in Add once that
        /// many responses wait unread, which limits memory held per stream.
        /// </summary>
        public SolrSearchResponseStreamReader(global::System.IO.Stream solrStream, SolrQueryLayer baseQL, StreamBuilder builder)
        {
            _baseStream = new SolrStream(solrStream);
            _baseQueryLayer = baseQL;
            _streamBuilder = builder;

            // Create the data distribution mechanism
            _cvsearchResp = new BlockingCollection<CVSearchResp>(ConfigParams.StreamReader.MaxResponseInMemory);
            maxDocsPerBatch = ConfigParams.StreamReader.MaxDocumentsPerResponse;
            _docsPerBatch = maxDocsPerBatch;
        }

        public global::System.IO.Stream RawStream
        {
            get
            {
                return _baseStream;
            }
        }
        /// <summary>
        ///  Use a dedicated task to read from the stream, convert to searchResponse and add to Queue 
        /// </summary>
        public void BeginRead()
        {
            // The token passed here only prevents the task from starting if cancellation already
            // happened; the loop in StartRead checks the token itself once running.
            readTask = new Task(() => StartRead(), _endRead.Token);
            readTask.Start();
        }

        protected int GetTotalFacetItemsInResponse(DM2SolrStreamResults searchResults)
        {
            int totalFacetItems = 0;
            if (searchResults.SolrStatsResults != null)
                searchResults.SolrStatsResults.ForEach(stat =>
                {
                    if (stat.FacetStats != null)
                    {
                        stat.FacetStats.ForEach(facet =>
                        {
                            if (facet.FacetResults != null)
                                totalFacetItems += facet.FacetResults.Count;
                        });
                    }
                });
            return totalFacetItems;
        }
        /// <summary>
        /// Runs on the reader task. Each loop pass reads up to one batch of JSON objects, builds
        /// one response and queues it. The finally block always calls CompleteAdding, so consumers
        /// see the end of the queue on completion, error or cancellation alike.
        /// </summary>
        public void StartRead()
        {
            DM2SolrStreamResults searchResults = null;
            try
            {
                // The batch size is captured here, so SetSize must be called before BeginRead to
                // have any effect.
                searchResults = new DM2SolrStreamResults(_baseStream, _docsPerBatch);

                searchResults.StatRequestFields = _streamBuilder.StatRequestFields;

                // Stops early if EndRead ran before the task got going; the exception lands in the
                // catch below and marks the status as Error.
                _endRead.Token.ThrowIfCancellationRequested();                  // Throw if reading was already cancelled by the CancellationTokenSource 
                int nSeq = 0;
                while (searchResults.CanRead && !_endRead.IsCancellationRequested)
                {
                    logger.DebugLvl("SolrStreamReader:StartRead", 2, "Start reading next batch [batchNr:{0}] of JSON objects from stream and process", nSeq++);

                    searchResults.ProcessResponse(_endRead.Token);

                    // Create the CVSearchResponse
                    logger.DebugLvl("SolrStreamReader:StartRead", 2, "Creating CVSearchResponse from stream results", new object[0]);

                    // The response is built before the end-of-stream check so the final, possibly
                    // partial, batch is still queued.
                    CVSearchResp searchResp = _baseQueryLayer.CreateSearchResponse(_streamBuilder, searchResults);
                    searchResp.streamResultsId = Guid.NewGuid().ToString();

                    // A stream that can no longer be read is either finished or failed; a
                    // non-empty exception message separates the two cases.
                    if (!searchResults.CanRead)
                    {
                        if (!String.IsNullOrEmpty(searchResults.ExceptionMsg))
                        {
                            _readStatus = ReadStatus.Error;
                            _lastErrorMsg = searchResults.ExceptionMsg;
                        }
                        else
                        {
                            _readStatus = ReadStatus.Completed;
                            _lastErrorMsg = "End of Stream";
                        }
                        logger.DebugLvl("SolrStreamReader:StartRead", 2, "Stop reading the response from stream. ReadStatus:[{0}] LastErrorMsg:{1} ", _readStatus, this.LastErrorMsg);
                    }
                    else if (_endRead.IsCancellationRequested)
                    {
                        _readStatus = ReadStatus.Cancelled;
                        _lastErrorMsg = "Reading from Stream is cancelled";
                        // On cancellation the batch just built is dropped rather than queued,
                        // since nobody is left to take it.
                        break;
                    }
                    logger.DebugLvl("SolrStreamReader:StartRead", 2, "Adding CVSearchResponse [ guid:{0}] with resultItem count :{1}  and statResults count :{2} to collection"
                        , searchResp.streamResultsId
                        , ((searchResults.SearchRecords != null) ? searchResults.SearchRecords.Count() : 0)
                        , GetTotalFacetItemsInResponse(searchResults));

                    // Blocks while the queue is full; cancellation makes it throw, which ends the
                    // task through the catch block.
                    _cvsearchResp.Add(searchResp, _endRead.Token);
                }
            }
            catch (Exception e)
            {
                string msg = String.Format("Exception in reading from stream after {0} JSON objects : [{1}] ", this._baseStream.DocsRead, e.Message);
                logger.DebugLvl("SolrStreamReader:StartRead", 1, msg);
                logger.logException("SolrStreamReader:StartRead", e);

                this._lastErrorMsg = msg;
                _readStatus = ReadStatus.Error;
            }
            finally
            {
                logger.DebugLvl("SolrStreamReader:StartRead", 2, "Completed reading all JSON objects [count:{0}] from stream [Cancel received:{1}]", this._baseStream.DocsRead, _endRead.IsCancellationRequested);
                // Must run on every exit path, or a consumer waiting in ReadNext would never learn
                // the stream ended.
                _cvsearchResp.CompleteAdding();
                if (searchResults != null)
                    searchResults.Close();
            }
        } // end of StartRead 

        /// <summary>
        /// Returns null when the queue is drained and closed or when reading was cancelled;
        /// otherwise it blocks until a response is queued. A cancellation while blocked makes TryTake
        /// throw OperationCanceledException to the caller.
        /// </summary>
        public CVSearchResp ReadNext()
        {
            CVSearchResp searchRespose = null;
            // IsCompleted is true only after CompleteAdding and an empty queue, so queued
            // responses are still handed out after the reader task finishes.
            if (_cvsearchResp.IsCompleted || _endRead.IsCancellationRequested)
            {
                // A read error keeps its status and message, so the caller can tell it from the end.
                if (_cvsearchResp.IsCompleted && _readStatus != ReadStatus.Error)
                {
                    _readStatus = ReadStatus.Completed;
                    _lastErrorMsg = "End of Stream reached";
                }
                else if (_endRead.IsCancellationRequested)
                {
                    _lastErrorMsg = "Reading from Stream is cancelled";
                    _readStatus = ReadStatus.Cancelled;
                }

                logger.DebugLvl("SolrStreamReader:ReadNext", 2, "No data to return [ReadStatus:{0}]", _readStatus);
            }
            else
            {
                // TryTake gives false, leaving null, when the reader task completes the queue while
                // this call waits.
                _cvsearchResp.TryTake(out searchRespose, Timeout.Infinite, _endRead.Token);
            }

            return searchRespose;
        }

        /// <summary>
        /// Order matters: cancel first so a reader blocked in Add wakes up, wait for the task to
        /// exit, then drain what is left so no queued responses stay referenced. Any failure,
        /// including BeginRead never having been called, is swallowed.
        /// </summary>
        protected void EndRead(bool streamClosed = false)
        {
            try
            {
                _endRead.Cancel();                          // signal that we got the eof and cancel reading from the stream if we did not get an eof

                logger.DebugLvl("SolrStreamReader:EndRead", 2, "EndRead received [StreamClosed:{0}].. Cancelling the processing and waiting for readTask to exit", streamClosed);
                readTask.Wait();

                logger.DebugLvl("SolrStreamReader:EndRead", 2, "ReadTask exited. Clearing out the {0} queued cvsearch response", _cvsearchResp.Count);

                while (_cvsearchResp.Count > 0)
                {
                    CVSearchResp cvsearch;
                    _cvsearchResp.TryTake(out cvsearch);
                }

            } catch(Exception e)
            {

            }
        }

        public void Close()
        {
            EndRead(true);
        }
    }

    /// <summary>
    /// DM2 representation of search response from the stream 
    /// We are creating a forked version of DM2SolrSearchResults to focus on batch reading instead of SolrResponse 
    /// </summary>
    public class DM2SolrStreamResults : DM2SolrSearchResults
    {

        /// <summary>
        /// To indicate objects read from stream could indicates what is in the current string being parsed
        /// </summary>
        protected enum ObjectType
        {
            NUMFOUND,
            OVERALL_STAT,
            STATISTICS_DOCUMENT,
            GROUP,
            DOCUMENT
        }

        SolrStream _baseStreamResult;

        /// <summary>
        /// Indicates whether stream has more documents to read or not
        /// false does not mean that end of stream (EOS) was reached. An exception 
        /// during read from stream sets this to false 
        /// </summary>
        public bool CanRead
        {
            get
            {
                return _baseStreamResult.CanRead;
            }
        }

        /// <summary>
        /// Exception observed while reading 
        /// </summary>
        public String ExceptionMsg { get; protected set; }

        int _maxDocToRead = -1;
        XmlDocument xDoc = new XmlDocument();

        protected EvDebugDM2Wrapper logger = LogUtil.getLogger();

        // fields used for generating statistics json 
        protected HashSet<string> _statFields = new HashSet<string>();
        private Dictionary<String, List<DM2SolrStreamFacetStats>> facetStats = new Dictionary<string, List<DM2SolrStreamFacetStats>>();
        private Dictionary<String, DM2SolrStreamStatistics> finalStats = new Dictionary<string, DM2SolrStreamStatistics>();
        public DM2SolrStreamResults(SolrStream stream, int maxDocToRead)
        {
            _baseStreamResult = stream;
            base._totalresults = 0;
            this._maxDocToRead = maxDocToRead;
        }

        public Dictionary<String, List<String>> StatRequestFields { get; set; }

        /// <summary>
        /// Signal that all done, cleanup that can be done immediately instead of leaving it to garbage collection 
        /// </summary>
        public void Close()
        {
            if (this._baseStreamResult != null)
            {
                _baseStreamResult.Close();
                this._baseStreamResult = null;
            }
        }
        /// <summary>
        /// Read the docusment response from the stream and sets the fields of the class 
        /// </summary>
        public void ProcessResponse(CancellationToken token)
        {
            JObject doc = null;
            _searchrecords.Clear();
            if (this._statsresults != null)
            {
                this._statsresults.Clear();
            }
            finalStats.Clear();
            int nseq = 0;


            while (!token.IsCancellationRequested && nseq < _maxDocToRead && _baseStreamResult.ReadDoc(out doc))
            {
                ObjectType t = GetObjectType(doc);

                switch (t)
                {
                    case ObjectType.NUMFOUND:
                        // Throws if numFound is not an integer that fits an int; the exception
                        // ends reading through the caller's catch.
                        this._totalresults = Convert.ToInt32(doc["numFound"].ToString());
                        break;

                    case ObjectType.OVERALL_STAT:
                        ProcessOverallStatResults(doc);
                        break;
                    case ObjectType.STATISTICS_DOCUMENT:
                        ProcessStatResults(doc);
                        break;
                    case ObjectType.GROUP:
                        nseq += ProcessGroupResults(doc);
                        break;
                    case ObjectType.DOCUMENT:
                        ProcessDocumentResults(doc);
                        break;
                }

                // Groups were already counted by their member count above, so they must not be
                // counted again here.
                if (t != ObjectType.NUMFOUND && t != ObjectType.OVERALL_STAT
                    && t != ObjectType.GROUP)
                    ++nseq;
            } // end of reading loop 

            // check if an exception has occured while reading from the stream 
            if (!String.IsNullOrEmpty(_baseStreamResult.ExceptionMsg))
                ExceptionMsg = _baseStreamResult.ExceptionMsg;

            // Transfer to result the facet stats (if any ) collected 
            if (finalStats != null && finalStats.Count > 0)
            {
                if (this._statsresults == null)
                {
                    this._statsresults = new List<DM2SolrStatistics>();
                }
                this._statsresults.AddRange(finalStats.Values.ToList<DM2SolrStreamStatistics>()); // end of stats transfer 
                logger.DebugLvl("ProcessResponse", 5, "returning statistics results fields as {0}"
                    , string.Join(",", _statFields.ToArray()));
                // The layer copies the statistics named by StatsSortField (SUM, MEAN, COUNT, ...).
                this._statsResultFields = _statFields.Select(f => f.ToUpperInvariant()).ToList();

            } // end of - transfer fo stats 

            // Transfer query response time 
            this._qtime = Convert.ToInt32(_baseStreamResult.ResponseTime);
        }

        /// <summary>
        /// general function to create a dm2 statitistics
        /// </summary>
        protected DM2Statistics PopulateStatistics(JObject jobj, string statField)
        {
            DM2Statistics stats = new DM2Statistics();


            // Picks every property of the object whose stripped field name equals statField, so a
            // single object can fill several metrics for that field.
            foreach (JProperty prop in jobj.Properties().Where(prop => string.Equals(StreamUtils.GetStatisticsFieldName(prop.Name), statField)))
            {
                string metricName = StreamUtils.GetStatisticsPrefix(prop.Name);
                switch (metricName)
                {
                    case "sum":
                        _statFields.Add("sum");
                        stats.sum = DM2SolrStatistics.doubleParseIgnoreNaN(prop.Value.ToString());
                        break;


                    case "avg":
                        _statFields.Add("avg");
                        // Average is recorded under both "avg" and the mean sort name so either
                        // can be requested as a result field.
                        _statFields.Add(StatsSortField.mean.ToString());
                        stats.mean = DM2SolrStatistics.doubleParseIgnoreNaN(prop.Value.ToString());
                        break;
                    case "max":
                        _statFields.Add("max");
                        stats.max = DM2SolrStatistics.doubleParseIgnoreNaN(prop.Value.ToString());
                        break;
                    case "min":
                        _statFields.Add("min");
                        stats.min = DM2SolrStatistics.doubleParseIgnoreNaN(prop.Value.ToString());
                        break;
                    case "count":
                        _statFields.Add("count");
                        stats.count = DM2SolrStatistics.longParseIgnoreNaN(prop.Value.ToString());
                        break;
                    default:
                        logger.DebugLvl("DM2SolrStreamResults:PopulateStatistics", 5, "Unknown statistics prefix {0} ", metricName);
                        break;
                }
            }

            return stats;
        }

        /// <summary>
        /// The order of the checks decides the type: numFound wins over statistics, statistics over
        /// groups, and anything unmatched is taken as a document.
        /// </summary>
        protected ObjectType GetObjectType(JObject jobj)
        {
            ObjectType t = ObjectType.DOCUMENT;
            if (jobj["numFound"] != null)
            {
                // First object in the response 
                t = ObjectType.NUMFOUND;
            }
            else if (IsOverallStatisticsObject(jobj))
            {
                t = ObjectType.OVERALL_STAT;
            }
            else if (IsStatisticsDocumentObject(jobj))
            {
                t = ObjectType.STATISTICS_DOCUMENT;
            }
            else if (IsGroupObject(jobj))
            {
                t = ObjectType.GROUP;
            }

            return t;
        }

        protected bool IsGroupObject(JObject jobj)
        {
            return jobj[StreamConstants.GROUP_PROPERTY_NAME] != null;
        }
        protected bool IsStatisticsDocumentObject(JObject jobj)
        {
            return jobj.Properties().Any(prop => prop != null
                        && !string.IsNullOrWhiteSpace(prop.Name)
                        && StreamConstants.StandardMetricsFields.Contains(StreamUtils.GetStatisticsPrefix(prop.Name)));

        }

        protected bool IsOverallStatisticsObject(JObject jobj)
        {
            bool hasStatField = jobj.Properties().Any(prop => prop != null
                       && !string.IsNullOrWhiteSpace(prop.Name)
                        && prop.Name.StartsWith(StreamConstants.OVERALL_STAT_PREFIX));

            // Also true when every property carries a standard metric prefix, so an object made
            // only of metrics is treated as overall statistics, even without the overall prefix.
            bool isSubSetOfStatField = !jobj.Properties().Select(prop => StreamUtils.GetStatisticsPrefix(prop.Name))
              .Except(StreamConstants.StandardMetricsFields).Any();

            return hasStatField || isSubSetOfStatField;
        }

        /// <summary>
        /// Get the existing instance for the field or create a new one 
        /// </summary>
        protected DM2SolrStreamStatistics GetFinalStatistics(string statField)
        {
            DM2SolrStreamStatistics result = null;
            if (finalStats.ContainsKey(statField))
            {
                result = finalStats[statField];
            }
            else
            {
                result = finalStats[statField] = new DM2SolrStreamStatistics(statField);
            }

            return result;
        }
        protected int ProcessGroupResults(JObject jobj)
        {
            int count = 0;
            if (IsGroupObject(jobj))
            {
                foreach (JObject obj in JArray.FromObject(jobj[StreamConstants.GROUP_PROPERTY_NAME]).Children<JObject>())
                {
                    count++;
                    ProcessDocumentResults(obj);
                }
            }
            return count;
        }
        protected void ProcessOverallStatResults(JObject jobj)
        {
            if (IsOverallStatisticsObject(jobj))
            {

                logger.DebugLvl("DM2SolrStreamResults:ProcessOverallStatResults", 5, "Processing the overall statistics reponse from stream results");

                Dictionary<string, DM2Statistics> overallStatFields = new Dictionary<string, DM2Statistics>();
                // One shared count is applied to every field in the object; if the object carries
                // several count properties, the last one wins.
                long count = 0;

                foreach (JProperty prop in jobj.Properties().Where(prop => prop != null && !string.IsNullOrWhiteSpace(prop.Name)))
                {
                    string statField = prop.Name;
                    if (StreamConstants.StandardMetricsFields.Contains(StreamUtils.GetStatisticsPrefix(statField)))
                    {
                        logger.DebugLvl("DM2SolrStreamResults:ProcessOverallStatResults", 10, "Processing OverallStat field {0}", statField);
                        if (StreamUtils.GetStatisticsPrefix(prop.Name).Equals("count"))
                        {
                            _statFields.Add("count");
                            count = DM2SolrStatistics.longParseIgnoreNaN(prop.Value.ToString());
                        }
                        else
                        {
                            var strippedStatField = StreamUtils.GetStatisticsFieldName(statField);
                            if (!overallStatFields.ContainsKey(strippedStatField))
                            {
                                // PopulateStatistics already collects every metric for the field,
                                // so each field is populated only once.
                                overallStatFields[strippedStatField] = this.PopulateStatistics(jobj, strippedStatField);
                            }
                        }
                    }
                }

                foreach (String overallStatField in overallStatFields.Keys)
                {
                    DM2SolrStreamStatistics stat = GetFinalStatistics(overallStatField);
                    DM2Statistics statvalues = overallStatFields[overallStatField];

                    stat.Statistics = new DM2Statistics()
                    {
                        count = count,
                        max = statvalues.max,
                        min = statvalues.min,
                        mean = statvalues.mean,
                        missing = statvalues.missing,
                        stdDev = statvalues.stdDev,
                        sum = statvalues.sum,
                        sumOfSquares = statvalues.sumOfSquares
                    };
                }
            }
        }

        /// <summary>
        /// A statistics object holds metric properties plus one or more facet properties whose
        /// values name the bucket. Each metric field is attached to a facet taken from the fields
        /// requested for it, or to the first facet property when none were requested.
        /// </summary>
        protected void ProcessStatResults(JObject jobj)
        {
            if (IsStatisticsDocumentObject(jobj))
            {

                logger.DebugLvl("DM2SolrStreamResults:ProcessStatResults", 20, "Processing the statistics reponse from stream results");
                Dictionary<string, DM2Statistics> overallStatFields = new Dictionary<string, DM2Statistics>();
                Dictionary<string, string> facetResults = new Dictionary<string, string>();
                long count = 0;

                foreach (JProperty prop in jobj.Properties().Where(prop => prop != null && !string.IsNullOrWhiteSpace(prop.Name)))
                {
                    string name = null;
                    if (StreamConstants.StandardMetricsFields.Contains(StreamUtils.GetStatisticsPrefix(prop.Name)))
                    {
                        if (StreamUtils.GetStatisticsPrefix(prop.Name).Equals("count"))
                        {
                            _statFields.Add("count");
                            count = DM2SolrStatistics.longParseIgnoreNaN(prop.Value.ToString());
                        }
                        else
                        {
                            name = StreamUtils.GetStatisticsFieldName(prop.Name);
                            if (!overallStatFields.ContainsKey(name))
                            {
                                overallStatFields[name] = this.PopulateStatistics(jobj, name);
                            }
                        }
                    }
                    else
                    {
                        facetResults[prop.Name] = prop.Value.ToString();
                    }
                }
                // Some DM2Statistics has more than one fieldname i.e folderName as well as jobId 
                foreach (String statField in overallStatFields.Keys)
                {
                    String facetField = (StatRequestFields.ContainsKey(statField))
                        ? StatRequestFields[statField].Intersect(facetResults.Keys).FirstOrDefault()
                        : facetResults.FirstOrDefault().Key;

                    if (String.IsNullOrEmpty(facetField))
                    {
                        // Reached also when the field has no request entry, in which case the
                        // indexer here throws KeyNotFoundException instead.
                        throw new Exception(String.Format("None of the facetField [{0}] in the request is found in response", String.Join(",", StatRequestFields[statField])));
                    }
                    String facetValue = facetResults[facetField];
                    bool newStat = false;
                    DM2SolrStreamStatistics stat = GetFinalStatistics(statField);
                    stat.FacetStats = stat.FacetStats ?? new List<DM2FacetStats>();

                    DM2FacetStats facetStat = stat.FacetStats.Where(fs => string.Equals(fs.FacetName, facetField)).FirstOrDefault();
                    if (facetStat == null || string.IsNullOrWhiteSpace(facetStat.FacetName))
                    {
                        facetStat = new DM2SolrStreamFacetStats(facetField);
                        newStat = true;
                    }
                    facetStat.FacetResults = facetStat.FacetResults ?? new List<KeyValuePair<String, DM2Statistics>>();

                    // The shared count is written into the statistics object itself, which is
                    // stored by reference in the facet results below.
                    overallStatFields[statField].count = count;

                    facetStat.FacetResults.Add(new KeyValuePair<string, DM2Statistics>(facetValue, overallStatFields[statField]));

                    if (newStat)
                        stat.FacetStats.Add(facetStat);
                }
            }
        }

        protected void ProcessDocumentResults(JObject jobj)
        {
            _searchrecords.Add(this.CreateXmlNode(jobj));
        }

        protected XmlNode CreateXmlNode(JObject obj)
        {

            // Every document node is created from one shared XmlDocument but is never appended to
            // it, so the nodes stay unattached.
            XmlElement node = xDoc.CreateElement("doc");

            foreach (JProperty prop in obj.Properties())
            {
                XmlNode xChild = null;
                if (prop.Value.Type == JTokenType.Array)
                {
                    // Array properties become an "arr" element with one "val" child per item;
                    // scalar values become a single "val" element. Both carry the property name in
                    // the "name" attribute.
                    xChild = CreateXmlElement(xDoc, "arr", prop.Name);
                    foreach (JToken val in (prop.Value as JArray).Children())
                    {
                        XmlNode child = xDoc.CreateNode(XmlNodeType.Element, "val", "");
                        child.InnerText = val.ToString();

                        xChild.AppendChild(child);
                    }
                }
                else
                {
                    xChild = CreateXmlElement(xDoc, "val", prop.Name);
                    xChild.InnerText = prop.Value.ToString();
                }

                node.AppendChild(xChild);
            }

            return node;
        }

        protected XmlNode CreateXmlElement(XmlDocument xDoc, string nodeName, string attrValue)
        {
            XmlAttribute attr;

            XmlNode node = xDoc.CreateNode(XmlNodeType.Element, nodeName, "");

            attr = xDoc.CreateAttribute("name");
            attr.Value = attrValue;
            node.Attributes.Append(attr);
            return node;
        }

    } // end of DM2SolrStreamResults 


    /// <summary>
    /// Specialized DM2 Facet Statistics  which is populated directly from stream 
    /// </summary>
    public class DM2SolrStreamFacetStats : DM2FacetStats
    {
        public DM2SolrStreamFacetStats(String facetName)
            : base(facetName)
        {
        }
    }
    /// <summary>
    /// Specialized DM2 Statistics class which is populated directly from response stream and not through the SolrResponse 
    /// </summary>
    public class DM2SolrStreamStatistics : DM2SolrStatistics
    {
        public DM2SolrStreamStatistics(String fieldName)
            : base(fieldName)
        {
        }
    }
}
