using System.Collections.Generic;
using System.Runtime.Serialization;
using DM2ContentIndexingMsg;

namespace DM2WebLib
{
    /// <summary>
    /// What an export asks for: the kind of export, the columns and their header names, the value
    /// converters, the report writer, and whether the report is streamed or written as files under
    /// downloadPath.
    /// </summary>
    [DataContract]
    public class ExportResultsInput
    {
        /// <summary>
        /// Kind of export; EndUserExport needs a stats request, CVPivotSearchExport exports pivot fields.
        /// </summary>
        [DataMember]
        public CVExportSearchType exportType { get; set; }

        /// <summary>
        /// Output format name as the client gave it; it is only logged.
        /// </summary>
        [DataMember]
        public string outputType { get; set; }

        /// <summary>
        /// True: the report is produced in the background while the caller reads the stream.
        /// False: the report is written completely (as files under downloadPath) before the stream is returned.
        /// </summary>
        [DataMember]
        public bool streamedMode { get; set; }

        /// <summary>
        /// Name of the export; the report files are named after it.
        /// </summary>
        [DataMember]
        public string exportName { get; set; }

        /// <summary>
        /// Id of the download the export belongs to; it is only logged.
        /// </summary>
        [DataMember]
        public string downloadGUID { get; set; }

        /// <summary>
        /// Folder that receives the report files in download mode.
        /// </summary>
        [DataMember]
        public string downloadPath { get; set; }

        /// <summary>
        /// Export the detailed statistics rather than the stats summary fields.
        /// </summary>
        [DataMember]
        public bool detailedStatisticsExport { get; set; }

        /// <summary>
        /// Ask for the duplicate statistics summary of an end user export.
        /// </summary>
        [DataMember]
        public bool getSummary { get; set; }

        /// <summary>
        /// Fields exported as columns, in order. Null: the query builder's field list is used.
        /// </summary>
        [DataMember]
        public string[] fields { get; set; }

        /// <summary>
        /// Header names of the columns, in the order of fields. Null or empty: the field names are used.
        /// </summary>
        [DataMember]
        public string[] displayFieldNames { get; set; }

        /// <summary>
        /// Value converters keyed by client field name.
        /// </summary>
        public Dictionary<string, ValueConverter.ValueConverterInput> convertFields { get; set; }

        /// <summary>
        /// Value converters keyed by column position; filled by the export handler from convertFields.
        /// </summary>
        public Dictionary<int, ValueConverter.ValueConverterInput> transformFields { get; set; }

        /// <summary>
        /// Writer that formats the report; null writes the plain report with the field names as header.
        /// </summary>
        public ReportWriter reportWriter { get; set; }
    }
}
