/*
 * Runs search-result exports against Solr. It builds a JSON query through field mappings borrowed
 * from another query layer, posts the query, and feeds the response into an export stream that
 * writes report output. Export calls PreProcessExport to store the input and configure the query
 * builder. It then calls DoExport, which posts the query and runs PostProcessExport to fill in the
 * exported field list and attach value converters to column positions. CreateExportStream wraps
 * the response, and ProcessStream runs it in the background or inline according to streamedMode.
 * When the stream reports it closed, the handler unsubscribes, cancels and awaits any background
 * work, and may delete produced files. SolrStreamExportHandler skips the query step and processes
 * a stream the caller supplies.
 */
using DM2ContentIndexingMsg;
using DM2WebLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolrIRPlugin.SolrExport;
using SolrIRPlugin.SolrQuery;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace SolrIRPlugin
{
    /// <summary>
    /// Field-name mapping and extra-parameter handling are forwarded to the wrapped query layer, so
    /// exports resolve field names the same way that layer's searches do.
    /// </summary>
    public abstract class SolrExportHandler : SolrQueryLayer
    {
        protected ExportResultsInput exportInput;
        protected SolrExportStream exportStream;
        /// <summary>
        /// Makes TransformFields run at most once per handler instance. Later calls return at once,
        /// so a second export on the same instance keeps the first converter mapping.
        /// </summary>
        protected bool transformFieldsDone = false;
        protected DM2SolrQueryBuilder queryBuilder;
        /// <summary>
        /// Set only in streamed mode. The StreamClosed handler waits on it before deleting files.
        /// </summary>
        protected Task processTask;
        /// <summary>
        /// When true, PreProcessExport adds the stats query to the builder. Subclasses can clear it
        /// to skip stats.
        /// </summary>
        protected bool enableStats = true;
        protected SolrQueryLayer _baseQueryLayer;
        /// <summary>
        /// Its token is handed to every export stream this handler creates. It is cancelled when
        /// the stream closes, so background processing stops before files are removed.
        /// </summary>
        protected CancellationTokenSource cancelProcess = new CancellationTokenSource();

        public SolrExportHandler(SolrQueryLayer baseQueryLayer)
        {
            _baseQueryLayer = baseQueryLayer;
        }
        #region Fallback

        protected internal override string GetDefaultSolrFieldName(string fieldName, bool searchMode)
        {
            return _baseQueryLayer.GetDefaultSolrFieldName(fieldName, searchMode);
        }
        protected internal override string GetClientFieldName(string solrFieldName)
        {
            return _baseQueryLayer.GetClientFieldName(solrFieldName);
        }

        protected internal override string GetValueFromIndexProfileMap(string key)
        {
            return _baseQueryLayer.GetValueFromIndexProfileMap(key);
        }

        protected internal override string GetFacetQueryFieldName(string s)
        {
            return _baseQueryLayer.GetFacetQueryFieldName(s);
        }

        protected internal override void HandleExtraParameters(DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            _baseQueryLayer.HandleExtraParameters(queryBuilder, extraParams);
        }

        protected internal override List<string> GetAdditionalSolrFieldNames(string inputFieldName)
        {
            return _baseQueryLayer.GetAdditionalSolrFieldNames(inputFieldName);
        }
        /// <summary>
        /// Builds on the inherited searcher, filters and handler type. Subclasses may override it
        /// to supply a different builder.
        /// </summary>
        protected virtual DM2SolrQueryBuilder CreateQueryBuilder(string queryString)
        {
                      
                return new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters,handlerType);
         }
        #endregion

        /// <summary>
        /// Export results need no spell-check or highlighting, but the total hit count is
        /// requested.
        /// </summary>
        public virtual void SetQueryParams()
        {
            EnableSpellCheck = false;
            EnableHighlighting = false;
            ReturnTotalHits = true;
        }

        protected void PrintExportInput(ExportResultsInput expInput)
        {
            logger.DebugLvl("SolrExportHandler:PrintExportInput", 5, "Printing exportInput { [ ExportType:{0} ], [ OutputType :{1} ] [ StreamedMode:{2} ] ", expInput.exportType, expInput.outputType, expInput.streamedMode);
            logger.DebugLvl("SolrExportHandler:PrintExportInput", 5, "continue Printing exportInput { [ ExportName :{0} ], [ DownloadGUID :{1} ] [ DownloadPath :{2}] [ DetailedStatExport:{3} ] ", expInput.exportName, expInput.downloadGUID, expInput.downloadPath, expInput.detailedStatisticsExport);
           
        }
        /// <summary>
        /// The input is stored first because PostProcessExport, TransformFields and
        /// CreateExportStream all read exportInput later. The builder is then created and filled
        /// with search, paging, facet, optional multi-node and stats parameters.
        /// </summary>
        protected virtual void PreProcessExport(string queryString, uint pageSize, ulong offset, ExportResultsInput expInput)
        {
            PrintExportInput(expInput);
            exportInput = expInput;
            SetQueryParams();
           
            queryBuilder = CreateQueryBuilder(queryString);
            queryBuilder.DisableSortByScore = DisableSortByScore;
            // JSON is requested because the default export stream is SolrJsonStream.
            queryBuilder.SetResponseWriterType(DM2SolrQueryBuilder.QueryResponseWriter.json);

            SetSearchParameters(queryBuilder);
            SetPagingParameters(queryBuilder, pageSize, offset);
            SetFacetQuery(queryBuilder);

            if (MultiNodeSupport)
            {
                SetMultiNodeParameters(queryBuilder);
            }

            if (enableStats)
            {
                SetStatsQuery(queryBuilder);
            }
          
             // This is the builder's query timeout. The HTTP post in DoExport uses a separate
             // timeout taken from dmConf.
             queryBuilder.TimeoutInMS = QueryTimeoutInMS;           
            
        }

        protected virtual void PostProcessExport()
        {
            // Fields the caller provided are kept. Otherwise the builder supplies them, passing
            // true only for a pivot export that is not a detailed statistics export.
            exportInput.fields = (exportInput.fields != null) ? exportInput.fields : queryBuilder.GetFieldNamesToExport((exportInput.exportType == CVExportSearchType.CVPivotSearchExport) && !exportInput.detailedStatisticsExport);

            TransformFields();
        }

        protected virtual Stream DoExport(DM2SolrQueryBuilder queryBuilder)
        {
            return DoExport(queryBuilder.QueryUrl);
        }

        protected virtual Stream DoExport(string url)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            logger.DebugLvl("SolrExportHandler::DoExport", QueryLogLevel, "Submit export query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, url);
            HttpWebResponse resp = DM2SolrSearcher.GetResultStreamFromPost(queryBuilder.SOLR_SEARCH, url, dmConf.getTimeoutInMS());
            stopWatch.Stop();
            logger.DebugLvl("SolrExportHandler::DoExport", 1, "Export query returned. TimeTaken:[{0}]", stopWatch.ElapsedMilliseconds);
            // Runs after the response arrives and before the stream is returned, so
            // exportInput.fields is filled by the time the caller builds an export stream from it.
            PostProcessExport();
            return resp.GetResponseStream();
        }

        public override Stream Export(string queryString, uint pageSize, ulong offset, ExportResultsInput expInput)
        {
            Stream resultStream = null;

            try
            {
                PreProcessExport(queryString, pageSize, offset, expInput);
                resultStream = DoExport(queryBuilder);
            }
            catch (Exception error)
            {
                logger.logException("SolrExportHandler:Export", error);
                // Rethrowing after logging keeps the original stack trace and lets the caller
                // handle the failure.
                throw;
            }

            return resultStream;
        }


        public virtual void ProcessStream(SolrExportStream exportStream)
        {

            // In streamed mode the method returns immediately and leaves processTask running, and
            // the closed-stream handler later awaits it.
            if (exportInput.streamedMode)
            {
                logger.DebugLvl("SolrExportHandler:ProcessStream", 2, "Start processing the stream results asynchronously..");
                if (exportStream.ReportWriter != null)
                {
                    exportStream.ReportWriter.MaxLines = -1;//To generate all the formats in one go , if csv generation is going on , PDF needs all the  records
                }

                processTask = exportStream.ProcessAsync();
                return;
            }
          
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            logger.DebugLvl("SolrExportHandler:ProcessStream", 2, "Start processing the stream results synchronously..");
            // The synchronous path blocks until the whole result set is processed.
            exportStream.Process(true);
            stopWatch.Stop();
            logger.DebugLvl("SolrExportHandler:ProcessStream", 2, "Processed the stream results. TimeTaken: [{0}]", stopWatch.ElapsedMilliseconds);

        }

        protected virtual void TransformFields()
        {
            if (transformFieldsDone)
                return;

            if (exportInput.convertFields != null)
            {
                // Fields in the export map may have been renamed. A field found among the map's
                // values is resolved back to its key before the client-name lookup, which relies
                // on Keys and Values listing entries in the same order.
                var pivotExportMap = this.GetExportMap();
               
                for (int i = 0; i < exportInput.fields.Length; i++)
                {
                    var fieldname = exportInput.fields[i];
                    int indexInJoin = -1;
                    if (pivotExportMap != null)
                    {
                        // IndexOf returns the first match, so if several keys share this value,
                        // the first key wins.
                        indexInJoin = pivotExportMap.Values.ToList().IndexOf(fieldname);//Gets the header of payload
                    }

                    // Example: with a map entry "k" to "v" and fields[2] equal to "v", the key "k"
                    // is converted to a client name. If convertFields contains that name,
                    // transformFields[2] receives its converter.
                    var fieldNameKey = (indexInJoin != -1) ? pivotExportMap.Keys.ToList()[indexInJoin] : fieldname;//In case of stats uses same field name 
                    var clientFieldName = GetClientFieldName(fieldNameKey);

                    if (exportInput.convertFields.ContainsKey(clientFieldName))
                    {
                        if (exportInput.transformFields == null)
                            exportInput.transformFields = new Dictionary<int, DM2WebLib.ValueConverter.ValueConverterInput>();

                        // Converters are keyed by column index, not by name, so they stay aligned
                        // with the order of exportInput.fields.
                        exportInput.transformFields[i] = exportInput.convertFields[clientFieldName];
                    }
                }

                if (exportInput.transformFields != null)
                {
                
                    foreach (var x in exportInput.transformFields.Keys)
                        logger.DebugLvl("SolrExportHandler:TransformFields",2, "Converter function for {0} is {1}", x, exportInput.transformFields[x].convert.GetMethodInfo().Name);
                }
            }

            // Without display names, headers fall back to the raw exported field names.
            if (exportInput.displayFieldNames == null || exportInput.displayFieldNames.Length == 0)
            {
                exportInput.displayFieldNames = exportInput.fields;
            }
            transformFieldsDone = true;
        }
        protected virtual SolrExportStream GetExportStream()
        {
            return new SolrJsonStream();
        }
        public virtual SolrExportStream CreateExportStream(string coreName, Stream inputStream)
        {
            exportStream = GetExportStream();
            exportStream.InputStream = inputStream;
            exportStream.CoreName = coreName;
            exportStream.Fields = exportInput.fields;
            // Unregister removes this subscription during Close.
            exportStream.StreamClosed += exportStream_StreamClosed;

            if (exportInput.reportWriter != null)
            {
                // Converters are passed to the report writer only when at least one exists. A null
                // transformFields makes the null-conditional comparison false.
                if (exportInput.transformFields?.Count > 0)
                {
                    exportInput.reportWriter.ConvertFields = exportInput.transformFields;
                }
            }

            exportStream.ReportWriter = exportInput.reportWriter;
            exportStream.CancelProcessToken = cancelProcess.Token;//To cancel the processing when export stream is disposed.

            return exportStream;
        }

        protected virtual void exportStream_StreamClosed(object sender, EventArgs args)
        {
            try
            {
                // Unsubscribing first means a later close event on the same stream does not run
                // this cleanup again.
                Close();
                //Stream was aborted. Hence wait till process is complete. Else we can delete files even if process is busy writing
                if (processTask != null)
                {
                    logger.DebugLvl("SolrExportHandler:exportStream_StreamClosed", 4, "Cancelling the processing of stream results and waiting for process task to exit ");
                    cancelProcess.Cancel();
                    // If the task ended with an exception, WaitAll throws here. The catch below
                    // logs it and the file deletions are skipped.
                    Task.WaitAll(processTask);
                    logger.DebugLvl("SolrExportHandler:exportStream_StreamClosed", 5, "Export stream process exited after cancelling the task.. ");
                }
                // Download mode deletes only the files the stream produced. Streamed mode removes
                // the whole download directory, including any leftover files.
                if (!exportInput.streamedMode)
                {
                    if (dmConf.isDeleteFile())
                    {
                        logger.DebugLvl("SolrExportHandler:exportStream_StreamClosed", 4, "Deleting csv files from directory {0} in download mode ", exportInput.downloadPath);
                        CVFile.DeleteFileList(exportStream.OutputFiles);
                    }
                }
                else if (CVDirectory.Exists(exportInput.downloadPath))
                {
                    if (dmConf.isDeleteFile())
                    {
                        logger.DebugLvl("SolrExportHandler:exportStream_StreamClosed", 4, "Deleting dir {0} in streamed mode ", exportInput.downloadPath);
                        CVFile.DeleteFileList(CVDirectory.GetAllFiles(exportInput.downloadPath, true).ToList());
                        CVDirectory.Delete(exportInput.downloadPath, true);//Delete the directory ( with the leftover files if any ) incase of streaming.
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged and nothing is rethrown, so whatever raised the close
                // event is not affected by cleanup failures.
                logger.DebugLvl("SolrExportHandler:exportStream_StreamClosed", 1, e.Message);                
            }
        }
        protected virtual void Unregister(SolrExportStream stream)
        {
            if (stream != null)
            {
                stream.StreamClosed -= exportStream_StreamClosed;
            }
        }
        protected virtual void Close()
        {
            logger.DebugLvl("SolrExportHandler:Close", 5, "Closing export stream");
            Unregister(exportStream);
        }
    }

    /// <summary>
    /// Specific exporter to support async stream exports. Called via Solrquerylayer
    /// </summary>
    public class SolrStreamExportHandler : SolrExportHandler
    {
        /// <summary>
        /// The input is taken at construction because this handler never goes through Export and
        /// PreProcessExport, which normally store it.
        /// </summary>
        public SolrStreamExportHandler(SolrQueryLayer baseQL, ExportResultsInput expInput) : base(baseQL)
        {
            exportInput = expInput;
            
        }

        public override Stream Export(string queryString, uint pageSize, ulong offset, ExportResultsInput expInput)
        {
            // Always throws, because this handler only processes streams handed to it through
            // ProcessSolrStream.
            throw new Exception("StreamHandler supported only via QueryLayer. Use QueryLayer instance to export instead of export layer");
        }

        /// <summary>
        /// Uses the fixed core name "cloud". It returns the export stream itself, which callers
        /// read as the processed output.
        /// </summary>
        public virtual Stream ProcessSolrStream(Stream s)
        {
            exportStream = CreateExportStream("cloud", s);
            ProcessStream(exportStream);
            return exportStream;
        }

        protected override SolrExportStream GetExportStream()
        {
            return new SolrCloudExportStream();
        }

        public override SolrExportStream CreateExportStream(string coreName, System.IO.Stream inputStream)
        {
            var stream = base.CreateExportStream(coreName, inputStream);
            // Besides the column-indexed converters the base class gives the report writer, this
            // stream also receives the name-keyed convertFields directly.
            stream.ConvertFields = exportInput.convertFields;
            return stream;
        }

    }

}
