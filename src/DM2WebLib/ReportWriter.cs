using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DM2WebLib
{
    /// <summary>
    /// Writes an export report as CSV text (UTF-8, lines ended by CRLF): a header line, then one
    /// line per record. The report goes either to a target stream or to files under the export's
    /// downloadPath, MaxLines records per file.
    /// </summary>
    public class ReportWriter
    {
        private const string LineEnd = "\r\n";
        private static readonly Encoding ReportEncoding = new UTF8Encoding(false);

        private readonly ExportResultsInput exportInput;
        private string[] header;
        private bool toFiles;
        private StreamWriter output;
        private int linesInFile;

        /// <summary>
        /// A writer for this export: its displayFieldNames are the header, its downloadPath and
        /// exportName place and name the report files.
        /// </summary>
        public ReportWriter(ExportResultsInput exportInput)
        {
            this.exportInput = exportInput;
        }

        /// <summary>
        /// Records per report file; -1 (the default) or 0 writes all records to one file. Reports
        /// written to a stream are never split.
        /// </summary>
        public int MaxLines { get; set; } = -1;

        /// <summary>
        /// Value converters keyed by column position; each value of the column goes through it.
        /// </summary>
        public Dictionary<int, ValueConverter.ValueConverterInput> ConvertFields { get; set; }

        /// <summary>
        /// Report files written so far, in order.
        /// </summary>
        public List<string> OutputFiles { get; } = new List<string>();

        /// <summary>
        /// True when the export has a downloadPath, so the report can be written as files.
        /// </summary>
        public bool CanWriteFiles
        {
            get { return !string.IsNullOrEmpty(exportInput.downloadPath); }
        }

        /// <summary>
        /// Starts the report for these columns and writes the header (displayFieldNames, or the
        /// field names when there are none). A null target writes files under downloadPath.
        /// </summary>
        public void Begin(string[] fields, Stream target)
        {
            header = (exportInput.displayFieldNames != null && exportInput.displayFieldNames.Length > 0) ? exportInput.displayFieldNames : fields;
            toFiles = (target == null);
            if (toFiles)
            {
                Directory.CreateDirectory(exportInput.downloadPath);
                OpenFile();
            }
            else
            {
                output = new StreamWriter(target, ReportEncoding, 4096, true);
                WriteHeader();
            }
        }

        /// <summary>
        /// Writes one record: record[i] holds the values of column i (null when the record lacks
        /// the field). Values are converted, joined with ',' and quoted as CSV needs.
        /// </summary>
        public void WriteRecord(string[][] record)
        {
            if (toFiles && MaxLines > 0 && linesInFile >= MaxLines)
            {
                output.Dispose();
                OpenFile();
            }

            StringBuilder line = new StringBuilder();
            for (int i = 0; i < record.Length; i++)
            {
                if (i > 0)
                {
                    line.Append(',');
                }
                line.Append(Quote(ColumnText(i, record[i])));
            }
            line.Append(LineEnd);
            output.Write(line.ToString());
            // Flushed per record so that a reader of a streamed report sees each line at once.
            output.Flush();
            linesInFile++;
        }

        /// <summary>
        /// Ends the report: flushes it and closes the current file (a target stream stays open).
        /// </summary>
        public void End()
        {
            output.Flush();
            output.Dispose();
            output = null;
        }

        private void OpenFile()
        {
            string name = string.IsNullOrEmpty(exportInput.exportName) ? "export" : exportInput.exportName;
            string path = Path.Combine(exportInput.downloadPath, string.Format("{0}_{1}.csv", name, OutputFiles.Count + 1));
            output = new StreamWriter(path, false, ReportEncoding);
            OutputFiles.Add(path);
            WriteHeader();
        }

        private void WriteHeader()
        {
            StringBuilder line = new StringBuilder();
            for (int i = 0; i < header.Length; i++)
            {
                if (i > 0)
                {
                    line.Append(',');
                }
                line.Append(Quote(header[i]));
            }
            line.Append(LineEnd);
            output.Write(line.ToString());
            output.Flush();
            linesInFile = 0;
        }

        private string ColumnText(int column, string[] values)
        {
            if (values == null)
            {
                return string.Empty;
            }

            ValueConverter.ValueConverterInput converter = null;
            if (ConvertFields != null)
            {
                ConvertFields.TryGetValue(column, out converter);
            }

            string[] texts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                texts[i] = (converter != null) ? converter.Convert(values[i]) : values[i];
            }
            return string.Join(",", texts);
        }

        private static string Quote(string text)
        {
            if (text.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
