using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DM2WebLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvevel.InfoRetrieval;

namespace SolrIRPlugin.SolrExport
{
    /// <summary>
    /// Reads a Solr result from InputStream record by record and turns it into the export report
    /// (see ReportWriter). Reading this stream gives the report: in streamed mode while it is being
    /// produced in the background, in download mode from the report files once they are written.
    /// Closing it raises StreamClosed.
    /// </summary>
    public abstract class SolrExportStream : ExportStream
    {
        private Stream content;
        private bool closed;

        /// <summary>
        /// A stream named name, with no output files yet.
        /// </summary>
        protected SolrExportStream(string name) : base(name)
        {
            OutputFiles = new List<string>();
        }

        /// <summary>
        /// The Solr response to read.
        /// </summary>
        public Stream InputStream { get; set; }

        /// <summary>
        /// Core (or "cloud") the response came from.
        /// </summary>
        public string CoreName { get; set; }

        /// <summary>
        /// Fields exported as columns, in order. Null: the field names of the first record.
        /// </summary>
        public string[] Fields { get; set; }

        /// <summary>
        /// Writer of the report; null writes the plain report with the field names as header.
        /// </summary>
        public ReportWriter ReportWriter { get; set; }

        /// <summary>
        /// Value converters keyed by field name; used for the columns that ReportWriter has no
        /// converter for.
        /// </summary>
        public Dictionary<string, ValueConverter.ValueConverterInput> ConvertFields { get; set; }

        /// <summary>
        /// Processing stops at the next record once this is cancelled.
        /// </summary>
        public CancellationToken CancelProcessToken { get; set; }

        /// <summary>
        /// Raised once when the stream is closed or disposed.
        /// </summary>
        public event EventHandler StreamClosed;

        /// <summary>
        /// Reads the whole response on the calling thread. With writeFiles and a writer that has a
        /// downloadPath, the report is written as files (OutputFiles) and this stream then reads
        /// them back in order; otherwise the report is kept in memory for reading.
        /// </summary>
        public virtual void Process(bool writeFiles)
        {
            ReportWriter writer = GetWriter();
            if (writeFiles && writer.CanWriteFiles)
            {
                WriteReport(writer, null);
                content = new FileListStream(OutputFiles);
            }
            else
            {
                ReportPipe pipe = new ReportPipe();
                content = pipe;
                try
                {
                    WriteReport(writer, pipe);
                }
                finally
                {
                    pipe.Complete(null);
                }
            }
        }

        /// <summary>
        /// Produces the report in the background; reads of this stream return its bytes as they
        /// are written and end when the report is complete. A processing error is thrown by Read.
        /// </summary>
        public virtual Task ProcessAsync()
        {
            ReportWriter writer = GetWriter();
            ReportPipe pipe = new ReportPipe();
            content = pipe;
            return Task.Run(() =>
            {
                Exception error = null;
                try
                {
                    WriteReport(writer, pipe);
                }
                catch (Exception e)
                {
                    error = e;
                }
                pipe.Complete(error);
            });
        }

        /// <summary>
        /// Reads the records of the response: each yielded object is one record. Sets TotalHits
        /// when the response gives it.
        /// </summary>
        protected abstract IEnumerable<JObject> ReadRecords(JsonTextReader reader);

        /// <summary>
        /// Moves the reader to the value of the named property of the object it stands at (or of
        /// the first object of the input), skipping the other properties. False when there is none.
        /// </summary>
        protected static bool MoveToProperty(JsonTextReader reader, string name)
        {
            if (reader.TokenType != JsonToken.StartObject && (!reader.Read() || reader.TokenType != JsonToken.StartObject))
            {
                return false;
            }
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                bool found = ((string)reader.Value == name);
                reader.Read();
                if (found)
                {
                    return true;
                }
                reader.Skip();
            }
            return false;
        }

        private ReportWriter GetWriter()
        {
            return ReportWriter ?? new ReportWriter(new ExportResultsInput());
        }

        private void WriteReport(ReportWriter writer, Stream target)
        {
            JsonTextReader reader = new JsonTextReader(new StreamReader(InputStream));
            // Values are exported as the text Solr sent, so date texts are not parsed.
            reader.DateParseHandling = DateParseHandling.None;
            bool begun = false;

            foreach (JObject record in ReadRecords(reader))
            {
                if (CancelProcessToken.IsCancellationRequested)
                {
                    break;
                }
                if (!begun)
                {
                    BeginReport(writer, target, record);
                    begun = true;
                }
                writer.WriteRecord(Fields.Select(f => ValueTexts(record[f])).ToArray());
                TotalRecordsRead++;
            }

            if (!begun)
            {
                BeginReport(writer, target, null);
            }
            writer.End();
        }

        private void BeginReport(ReportWriter writer, Stream target, JObject firstRecord)
        {
            if (Fields == null)
            {
                Fields = (firstRecord != null) ? firstRecord.Properties().Select(p => p.Name).ToArray() : new string[0];
            }

            if (ConvertFields != null)
            {
                for (int i = 0; i < Fields.Length; i++)
                {
                    ValueConverter.ValueConverterInput converter;
                    if (ConvertFields.TryGetValue(Fields[i], out converter))
                    {
                        if (writer.ConvertFields == null)
                        {
                            writer.ConvertFields = new Dictionary<int, ValueConverter.ValueConverterInput>();
                        }
                        if (!writer.ConvertFields.ContainsKey(i))
                        {
                            writer.ConvertFields[i] = converter;
                        }
                    }
                }
            }

            writer.Begin(Fields, target);
            OutputFiles = writer.OutputFiles;
        }

        /// <summary>
        /// The texts of a field's value: none for a missing or null value, one per element of an
        /// array (multi-valued field).
        /// </summary>
        private static string[] ValueTexts(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            if (token.Type == JTokenType.Array)
            {
                return token.Children().Select(ValueText).ToArray();
            }
            return new string[] { ValueText(token) };
        }

        private static string ValueText(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                    return string.Empty;
                case JTokenType.Boolean:
                    return ((bool)token) ? "true" : "false";
                case JTokenType.Object:
                case JTokenType.Array:
                    return token.ToString(Formatting.None);
                default:
                    return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
            }
        }

        public override bool CanRead
        {
            get { return !closed; }
        }

        /// <summary>
        /// Reads report bytes; 0 once the report is complete (or before any processing started).
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (content == null)
            {
                return 0;
            }
            return content.Read(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !closed)
            {
                closed = true;
                // The report files are closed first, so that StreamClosed handlers can delete them.
                if (content != null)
                {
                    content.Dispose();
                }
                if (StreamClosed != null)
                {
                    StreamClosed(this, EventArgs.Empty);
                }
                if (InputStream != null)
                {
                    InputStream.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In-memory report bytes: written by the processing, read by the stream's reader, which
        /// waits for more until the processing completes.
        /// </summary>
        private class ReportPipe : Stream
        {
            private readonly Queue<byte[]> chunks = new Queue<byte[]>();
            private byte[] current;
            private int currentOffset;
            private bool completed;
            private Exception error;

            public void Complete(Exception processError)
            {
                lock (chunks)
                {
                    completed = true;
                    error = processError;
                    Monitor.PulseAll(chunks);
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (current == null || currentOffset == current.Length)
                {
                    lock (chunks)
                    {
                        while (chunks.Count == 0 && !completed)
                        {
                            Monitor.Wait(chunks);
                        }
                        if (chunks.Count == 0)
                        {
                            if (error != null)
                            {
                                throw new IOException("Export processing failed: " + error.Message, error);
                            }
                            return 0;
                        }
                        current = chunks.Dequeue();
                        currentOffset = 0;
                    }
                }

                int n = Math.Min(count, current.Length - currentOffset);
                Buffer.BlockCopy(current, currentOffset, buffer, offset, n);
                currentOffset += n;
                return n;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (count == 0)
                {
                    return;
                }
                byte[] chunk = new byte[count];
                Buffer.BlockCopy(buffer, offset, chunk, 0, count);
                lock (chunks)
                {
                    chunks.Enqueue(chunk);
                    Monitor.PulseAll(chunks);
                }
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Reads a list of files one after another, as one stream.
        /// </summary>
        private class FileListStream : Stream
        {
            private readonly List<string> files;
            private int nextFile;
            private Stream current;

            public FileListStream(List<string> files)
            {
                this.files = files;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                while (true)
                {
                    if (current == null)
                    {
                        if (nextFile >= files.Count)
                        {
                            return 0;
                        }
                        current = File.OpenRead(files[nextFile++]);
                    }
                    int n = current.Read(buffer, offset, count);
                    if (n > 0)
                    {
                        return n;
                    }
                    current.Dispose();
                    current = null;
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && current != null)
                {
                    current.Dispose();
                    current = null;
                }
                base.Dispose(disposing);
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
