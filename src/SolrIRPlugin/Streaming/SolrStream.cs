using System;
using System.IO;
using Newtonsoft.Json;
using DM2WebLib;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading;
using DM2WebLib.Utils;

namespace SolrIRPlugin.Streaming
{
    /// <summary>
    /// JSON Stream that has been opened on a Solr Response.
    /// Reader can be used to read documents contained in the Response's 
    /// docs (Solr) / results (DataStore) node
    /// </summary>
    public class SolrStream : CVStream
    {
        StreamReader _reader;
        private JsonTextReader _jsonReader;
        bool _readTillStartOfDocs;
        /// <summary>
        /// Set when a document carrying the EOF marker is read; after that, CanRead and ReadDoc
        /// report that nothing is left.
        /// </summary>
        bool _EOFReceived;
        protected EvDebugDM2Wrapper logger = LogUtil.getLogger();
        bool _lastReadSuccess = true;

        public string ExceptionMsg { get; protected set; }
        public string ResponseTime { get; protected set; }

        public SolrStream(Stream inputStream) : base("SolrStream")
        {
            this.inStream = inputStream;
            _reader = new StreamReader(inStream);
            _jsonReader = new JsonTextReader(_reader);
        }

        void ReadToStart()
        {
            // Skips everything before the first JSON array, taken to be the document list; when no
            // array ever appears, this reads the whole stream.
            while (_jsonReader.Read() && _jsonReader.TokenType != JsonToken.StartArray)
            {
                Thread.Sleep(10);
            }
            _readTillStartOfDocs = true;
        }

        /// <summary>
        /// Number of documents that have been read so far
        /// </summary>
        public long DocsRead { get; protected set; }

        /// <summary>
        /// Provides a smarter way to check if the stream can be read
        /// Checks BaseStream.CanRead && If a read was ever success && EOF of the Json object has not been received
        /// </summary>
        public override bool CanRead
        {
            get
            {
                logger.DebugLvl(nameof(CanRead), 10, "LastReadSuccess: {0}  EOFReceived:{1}  baseStreamCanRead:{2}", this._lastReadSuccess, this._EOFReceived, base.CanRead);
                return this._lastReadSuccess && !this._EOFReceived && base.CanRead;
            }
        }

        /// <summary>
        /// Read the next Json object from Solr Response stream
        /// </summary>
        /// <returns>true if a JObject was read, false otherwise</returns>
        public bool ReadDoc(out JObject obj)
        {
            obj = null;
            try
            {
                // Reading counts as activity, so the timer is stopped; a null reader below means
                // Close already ran.
                StopTimer();
                // Check if the stream has been read till the start of the documents
                if (!_readTillStartOfDocs)
                {
                    ReadToStart();
                }

                // Check if the stream has been closed
                if (_jsonReader == null)
                {
                    throw new Exception("Stream closed due to timer expired");
                }
                // Any token other than an object start, such as the closing bracket of the array,
                // ends the reading.
                _lastReadSuccess = _jsonReader.Read() && _jsonReader.TokenType == JsonToken.StartObject;

                // If the read was a success read the actual Json object
                if (_lastReadSuccess)
                {
                    // The count includes the EOF and exception objects, because it goes up before
                    // their content is checked.
                    DocsRead++;
                    obj = JObject.Load(_jsonReader);
                    if (obj["EXCEPTION"] != null)
                    {
                        ExceptionMsg = obj["EXCEPTION"].ToString();
                        // A server error object is logged and thrown to the caller, and it leaves
                        // the stream unreadable.
                        throw new Exception(ExceptionMsg);
                    }
                    if (obj["EOF"] != null)
                    {
                        _EOFReceived = true;
                        if(obj["RESPONSE_TIME"] != null)
                        {
                            ResponseTime = obj["RESPONSE_TIME"].ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.logException(nameof(ReadDoc), e);
                _lastReadSuccess = false;
                throw;
            }
            
            // If lastReadSuccess is false or EOF has been received, then return false; 
            return _lastReadSuccess && !_EOFReceived;
        }

        public override void Close()
        {
            // The references are cleared after closing, which lets ReadDoc tell a closed stream
            // apart.
            if (_jsonReader != null)
            {
                _jsonReader.Close();
                _jsonReader = null;
            }
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }

            base.Close();
        }

        /// <summary>
        /// Opens the stream for the provided response data and provides the next Solr document as a native C# dictionary
        /// </summary>
        public IEnumerable<Dictionary<string, object>> Documents
        {
            get
            {
                while (this.ReadDoc(out JObject jobj))
                {
                    // Deserialize directly using a dictionary of <fieldName, JsonValue>
                    var dict = jobj.ToObject<Dictionary<string, object>>();

                    var arrayKeys = from p in dict where p.Value is JArray select p.Key;
                    foreach (var key in arrayKeys.ToList())
                    {
                        var arr = dict[key] as JArray;
                        // Arrays become object arrays of plain values (nested arrays are
                        // flattened); a token that is not a JValue, such as a property of a nested
                        // object, becomes null.
                        dict[key] = arr.Values().Select(x => (x as JValue)?.Value).ToArray();
                    }
                    yield return dict;
                }
            }
        }
    }
}
