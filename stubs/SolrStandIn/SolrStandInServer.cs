// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using SolrStandIn.Streaming;

namespace SolrStandIn
{
    /// <summary>
    /// The Solr stand-in: an HttpListener on http://127.0.0.1:PORT/ answering what the plug-in sends, routed on
    /// the shape of each request. Cores are the path segment after /solr/, created on first
    /// use; every core starts from the shipped schema file.
    /// </summary>
    public class SolrStandInServer : IDisposable
    {
        private readonly int port;
        private readonly Schema baseSchema;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Core> cores = new Dictionary<string, Core>();
        private readonly Dictionary<string, XmlDocument> imports = new Dictionary<string, XmlDocument>();
        private readonly object sync = new object();
        private readonly List<string> requestLog = new List<string>();
        private Thread loop;
        private NamedList cursorReply;
        private bool searchUpdate;

        /// <summary>
        /// A server for a port; the schema file defaults to conf/schema.json beside the stand-in's assembly.
        /// </summary>
        public SolrStandInServer(int port, string schemaPath = null)
        {
            this.port = port;
            if (schemaPath == null)
            {
                string dir = Path.GetDirectoryName(typeof(SolrStandInServer).Assembly.Location);
                schemaPath = Path.Combine(dir, "conf", "schema.json");
                if (!File.Exists(schemaPath))
                {
                    schemaPath = Path.Combine(AppContext.BaseDirectory, "conf", "schema.json");
                }
            }
            baseSchema = Schema.Load(schemaPath);
        }

        /// <summary>
        /// The Solr base URL, e.g. http://127.0.0.1:8983/solr (a core URL is BaseUrl + "/" + core).
        /// </summary>
        public string BaseUrl
        {
            get { return string.Format("http://127.0.0.1:{0}/solr", port); }
        }

        /// <summary>
        /// The request log, as Solr writes it: one entry per request, its path and its parameters (query string and
        /// form body, decoded), e.g. "/solr/core1/cvupdate?commit=true&amp;wt=xml".
        /// </summary>
        public List<string> RequestLog
        {
            get
            {
                lock (sync)
                {
                    return new List<string>(requestLog);
                }
            }
        }

        /// <summary>
        /// Starts listening; requests are served on pool threads, one at a time against the store.
        /// </summary>
        public void Start()
        {
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "SolrStandIn" };
            loop.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Handle(context));
            }
        }

        private Core GetCore(string name)
        {
            lock (sync)
            {
                Core core;
                if (!cores.TryGetValue(name, out core))
                {
                    // An unknown core name creates an empty core from the base schema here, so any
                    // path segment after /solr/ is accepted; Solr answers a request to a core it
                    // does not have with HTTP 404 instead.
                    core = new Core(name, baseSchema);
                    cores[name] = core;
                }
                return core;
            }
        }

        private void Handle(HttpListenerContext c)
        {
            Stopwatch watch = Stopwatch.StartNew();
            RequestParams p = new RequestParams();
            bool json = false;
            try
            {
                string raw = c.Request.RawUrl ?? "/";
                if (raw.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    raw = raw.Substring(raw.IndexOf('/', raw.IndexOf("//") + 2));
                }
                int qm = raw.IndexOf('?');
                string path = Uri.UnescapeDataString(qm < 0 ? raw : raw.Substring(0, qm));
                p.AddForm(qm < 0 ? "" : raw.Substring(qm + 1));
                string body;
                using (StreamReader reader = new StreamReader(c.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string contentType = (c.Request.ContentType ?? "").ToLowerInvariant();
                if (contentType.StartsWith("application/x-www-form-urlencoded"))
                {
                    p.AddForm(body);
                }
                json = p.Get("wt") == "json";
                lock (sync)
                {
                    requestLog.Add(path + "?" + string.Join("&", p.All.Select(kv => kv.Key + "=" + kv.Value)));
                    Route(c, p, path, body, contentType, watch);
                }
            }
            catch (SolrException e)
            {
                ReplyError(c, p, e.Code, e.Message, json, watch);
            }
            catch (Exception e)
            {
                ReplyError(c, p, 500, e.ToString(), json, watch);
            }
        }

        private void Route(HttpListenerContext c, RequestParams p, string path, string body, string contentType, Stopwatch watch)
        {
            List<string> segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            int unload = segments.IndexOf("unload");
            if (unload > 0 && segments[unload - 1] == "cores" && unload + 1 < segments.Count)
            {
                bool existed = cores.Remove(segments[unload + 1]);
                if (!existed)
                {
                    throw new SolrException(400, "No such core: " + segments[unload + 1]);
                }
                Reply(c, 200, "application/json", Json(new JObject { ["responseHeader"] = JsonHeader(0, watch) }));
                return;
            }
            int solr = segments.IndexOf("solr");
            int coreAt = solr >= 0 ? solr + 1 : 0;
            if (coreAt >= segments.Count)
            {
                Console.Error.WriteLine("SolrStandIn: no core in path " + path);
                throw new SolrException(404, "no core in path " + path);
            }
            Core core = GetCore(segments[coreAt]);
            List<string> rest = segments.Skip(coreAt + 1).ToList();

            if (rest.Contains("schema"))
            {
                SchemaRequest(c, core, c.Request.HttpMethod, body, watch);
            }
            else if (rest.Contains("config"))
            {
                ConfigRequest(c, core, c.Request.HttpMethod, body, watch);
            }
            else if (contentType.Contains("xml") && !string.IsNullOrWhiteSpace(body))
            {
                searchUpdate = rest.Contains("searchupdate");
                XmlBody(c, core, p, body, watch);
            }
            else if (rest.Contains("pruneversions"))
            {
                List<Doc> pruned = new Search(core, p).Matches(null);
                core.Delete(pruned);
                ReplyNamedList(c, p, Written(core, p, pruned, watch));
            }
            else if (p.Get("expr") != null)
            {
                StreamRequest(c, p.Get("expr"));
            }
            else if (p.Get("operationtype") != null)
            {
                Operation(c, core, p, watch);
            }
            else if (p.Get("q") == null && (p.Bool("commit") || p.Bool("softCommit") || string.IsNullOrWhiteSpace(body)) && p.Get("fq") == null)
            {
                ReplyNamedList(c, p, StatusOnly(p, watch));
            }
            else
            {
                ReplyNamedList(c, p, new Search(Union(core, p), p).Execute(Ms(watch)));
            }
        }

        /// <summary>
        /// With collection=c1,c2 or shards=host:port/solr/c1,... a search runs over the union of those local cores.
        /// A shard on another port of a host is contacted first: one that refuses the connection fails the search,
        /// as Solr reports it, unless shards.tolerant=true asks for the results of the shards that answer.
        /// </summary>
        private Core Union(Core core, RequestParams p)
        {
            foreach (string shard in (p.Get("shards") ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                if (p.Get("shards.tolerant") != "true")
                {
                    CheckShardHost(shard);
                }
            }
            // Only the last path segment of each shard is kept and its host and port are dropped,
            // so every shard, on any host, is read from the local core of that name; Solr sends a
            // distributed request to each host named in shards instead.
            List<string> names = (p.Get("collection") ?? "").Split(',')
                .Concat((p.Get("shards") ?? "").Split(',').Select(s => s.Trim().TrimEnd('/').Split('/').Last()))
                .Select(n => n.Trim()).Where(n => n.Length > 0).Distinct().ToList();
            if (names.Count == 0)
            {
                return core;
            }
            Core union = new Core(core.Name, core.Schema);
            union.Docs = names.SelectMany(n => GetCore(n).Docs).ToList();
            return union;
        }

        private void CheckShardHost(string shard)
        {
            string hostPort = shard.Substring(shard.IndexOf("://") < 0 ? 0 : shard.IndexOf("://") + 3).Split('/')[0];
            int colon = hostPort.LastIndexOf(':');
            int shardPort;
            if (colon < 0 || !int.TryParse(hostPort.Substring(colon + 1), out shardPort) || shardPort == port)
            {
                return;
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(hostPort.Substring(0, colon), shardPort);
                }
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionRefused)
            {
                throw new SolrException(500, "org.apache.solr.client.solrj.SolrServerException: IOException occurred when talking to server at: http://"
                    + hostPort + "\nCaused by: java.net.ConnectException: Connection refused");
            }
        }

        private static int Ms(Stopwatch watch)
        {
            return (int)watch.ElapsedMilliseconds;
        }

        private static NamedList StatusOnly(RequestParams p, Stopwatch watch)
        {
            NamedList response = new NamedList();
            response.Add("responseHeader", Search.Header(p, 0, Ms(watch)));
            return response;
        }

        /// <summary>
        /// The reply of a write: the header, updatedRows and, as the result, the unique keys of the documents
        /// written or deleted (the plug-in reads the row count from either).
        /// </summary>
        private static NamedList Written(Core core, RequestParams p, List<Doc> docs, Stopwatch watch)
        {
            NamedList response = StatusOnly(p, watch);
            List<string> ids = docs.Select(core.IdOf).Where(id => id != null).Distinct().ToList();
            DocList list = new DocList { NumFound = ids.Count };
            foreach (string id in ids)
            {
                NamedList doc = new NamedList();
                doc.Add(core.Schema.UniqueKey, id);
                list.Docs.Add(doc);
            }
            response.Add("response", list);
            response.Add("updatedRows", (long)ids.Count);
            return response;
        }

        #region XML bodies: updates and import

        private void XmlBody(HttpListenerContext c, Core core, RequestParams p, string body, Stopwatch watch)
        {
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.LoadXml(body);
            }
            catch (XmlException e)
            {
                throw new SolrException(400, "Invalid XML body: " + e.Message);
            }
            XmlElement root = xml.DocumentElement;
            if (root.Name == "add" || root.Name == "delete" || root.Name == "commit" || root.Name == "optimize" || root.Name == "rollback" || root.Name == "update")
            {
                cursorReply = null;
                List<Doc> written = new List<Doc>();
                Update(core, p, root, written);
                NamedList reply = Written(core, p, written, watch);
                reply.AddRange(cursorReply ?? new NamedList());
                ReplyNamedList(c, p, reply);
            }
            else
            {
                Reply(c, 200, "application/xml", Import(core, root).OuterXml);
            }
        }

        private void Update(Core core, RequestParams p, XmlElement element, List<Doc> written)
        {
            // The commit, optimize and rollback root elements match no case here and so change
            // nothing, whereas in Solr a rollback discards the uncommitted adds and deletes and an
            // optimize merges index segments.
            switch (element.Name)
            {
                case "update":
                    foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                    {
                        Update(core, p, child, written);
                    }
                    break;
                case "add":
                    foreach (XmlElement doc in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "doc"))
                    {
                        written.AddRange(AddDoc(core, p, doc));
                    }
                    break;
                case "delete":
                    foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                    {
                        if (child.Name == "id")
                        {
                            Doc d = core.Find(child.InnerText.Trim());
                            if (d != null)
                            {
                                core.Delete(new[] { d });
                                written.Add(d);
                            }
                        }
                        else if (child.Name == "query")
                        {
                            List<Doc> gone = Matching(core, p, child.InnerText);
                            core.Delete(gone);
                            written.AddRange(gone);
                        }
                    }
                    break;
            }
        }

        private static List<Doc> Matching(Core core, RequestParams p, string query)
        {
            QueryContext ctx = Search.NewContext(core, p);
            Func<Doc, bool> match = QueryParser.Parse(query, ctx);
            List<Doc> docs = core.Docs.Where(match).ToList();
            foreach (CollapseSpec cs in ctx.Collapses)
            {
                docs = Search.Collapse(docs, cs, core.Schema);
            }
            return docs;
        }

        /// <summary>
        /// Cursor-paged update by query on the search-and-update handler (path searchupdate): the matches after the
        /// cursorMark ("*" or none = from the start) in unique key order, at most updateRows of them (all when 0).
        /// Given a cursorMark, the reply gets nextCursorMark: the last key updated, or the cursorMark again when none
        /// is left (Solr's end signal).
        /// </summary>
        private List<Doc> CursorPage(Core core, RequestParams p, List<Doc> matches)
        {
            string mark = p.Get("cursorMark");
            int rows;
            int.TryParse(p.Get("updateRows"), out rows);
            List<Doc> page = matches.Where(d => mark == null || mark == "*" || string.CompareOrdinal(core.IdOf(d), mark) > 0)
                .OrderBy(d => core.IdOf(d), StringComparer.Ordinal).Take(rows > 0 ? rows : int.MaxValue).ToList();
            cursorReply = new NamedList();
            if (mark != null)
            {
                cursorReply.Add("nextCursorMark", page.Count > 0 ? core.IdOf(page.Last()) : mark);
            }
            return page;
        }

        /// <summary>
        /// One &lt;doc&gt;: a full document, an atomic update of the document with its unique key, (with a
        /// &lt;query&gt; child) the same atomic operations on every matching document, or (with a
        /// &lt;loopDynamicQuery&gt; child) on every document reached by the recursive query. Returns the documents
        /// written.
        /// </summary>
        private List<Doc> AddDoc(Core core, RequestParams p, XmlElement docElement)
        {
            List<XmlElement> fields = docElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "field").ToList();
            XmlElement queryElement = docElement["query"];
            List<Doc> targets = queryElement != null ? Matching(core, p, queryElement.InnerText)
                : docElement["loopDynamicQuery"] != null ? Recursive(core, p, docElement) : null;
            if (targets != null)
            {
                List<Doc> written = new List<Doc>();
                foreach (Doc target in searchUpdate ? CursorPage(core, p, targets) : targets)
                {
                    Doc copy = CopyOf(target);
                    ApplyAtomic(core, copy, fields);
                    core.Put(copy);
                    written.Add(copy);
                }
                return written;
            }
            if (fields.Any(f => f.HasAttribute("update")))
            {
                string id = fields.Where(f => f.GetAttribute("name") == core.Schema.UniqueKey).Select(f => f.InnerText.Trim()).FirstOrDefault();
                Doc existing = core.Find(id);
                Doc doc = existing == null ? new Doc() : CopyOf(existing);
                if (existing == null && id != null)
                {
                    doc.Stored[core.Schema.UniqueKey] = new List<object> { Values.Parse(core.Schema.Resolve(core.Schema.UniqueKey), id) };
                }
                ApplyAtomic(core, doc, fields);
                core.Put(doc);
                return new List<Doc> { doc };
            }
            Doc full = new Doc();
            foreach (XmlElement f in fields)
            {
                if (f.GetAttribute("null") == "true")
                {
                    continue;
                }
                string name = f.GetAttribute("name");
                List<object> values;
                if (!full.Stored.TryGetValue(name, out values))
                {
                    full.Stored[name] = values = new List<object>();
                }
                values.Add(Values.Parse(core.Schema.Resolve(name), f.InnerText));
            }
            core.Put(full);
            return new List<Doc> { full };
        }

        /// <summary>
        /// A recursive update's documents: those matching loopDynamicQuery, then, loop by loop, those whose
        /// subQueryQField (default parentguid) holds a mainQueryFetchField value (default the unique key) of the
        /// previous loop's documents and that match loopSubQuery; of all these, the ones matching the
        /// updateQuery condition (when given).
        /// </summary>
        private static List<Doc> Recursive(Core core, RequestParams p, XmlElement docElement)
        {
            string fetch = docElement["mainQueryFetchField"]?.InnerText ?? core.Schema.UniqueKey;
            string sub = docElement["subQueryQField"]?.InnerText ?? "parentguid";
            string subQuery = docElement["loopSubQuery"]?.InnerText;
            string condition = (docElement["updateQuery"]?.GetAttribute("condition") ?? "").Trim();
            List<Doc> frontier = Matching(core, p, docElement["loopDynamicQuery"].InnerText);
            HashSet<Doc> reached = new HashSet<Doc>(frontier);
            HashSet<Doc> allowed = string.IsNullOrWhiteSpace(subQuery) ? null : new HashSet<Doc>(Matching(core, p, subQuery));
            while (frontier.Count > 0)
            {
                HashSet<string> keys = new HashSet<string>(frontier.SelectMany(d => d.Get(fetch)).Select(Values.ToText));
                frontier = core.Docs.Where(d => !reached.Contains(d) && (allowed == null || allowed.Contains(d))
                    && d.Get(sub).Any(v => keys.Contains(Values.ToText(v)))).ToList();
                reached.UnionWith(frontier);
            }
            HashSet<Doc> chosen = condition.Length == 0 ? reached : new HashSet<Doc>(Matching(core, p, condition));
            return core.Docs.Where(d => reached.Contains(d) && chosen.Contains(d)).ToList();
        }

        private static void ApplyAtomic(Core core, Doc doc, List<XmlElement> fields)
        {
            List<Tuple<string, string, string>> ops = new List<Tuple<string, string, string>>();
            Dictionary<Tuple<string, string, string>, List<string>> values = new Dictionary<Tuple<string, string, string>, List<string>>();
            foreach (XmlElement f in fields)
            {
                string name = f.GetAttribute("name");
                if (name == core.Schema.UniqueKey)
                {
                    continue;
                }
                string op = f.HasAttribute("update") ? f.GetAttribute("update") : "set";
                Tuple<string, string, string> key = Tuple.Create(name, op, f.GetAttribute("match"));
                if (!values.ContainsKey(key))
                {
                    ops.Add(key);
                    values[key] = new List<string>();
                }
                if (f.GetAttribute("null") != "true")
                {
                    values[key].Add(f.InnerText);
                }
            }
            foreach (Tuple<string, string, string> op in ops)
            {
                core.ApplyAtomic(doc, op.Item1, op.Item2, values[op], op.Item3);
            }
        }

        private static Doc CopyOf(Doc d)
        {
            Doc copy = new Doc();
            foreach (KeyValuePair<string, List<object>> kv in d.Stored)
            {
                copy.Stored[kv.Key] = new List<object>(kv.Value);
            }
            return copy;
        }

        /// <summary>
        /// The import request: the body's name/value pairs (as elements with name/value children or attributes)
        /// name the source core (remoteSolrs, a core URL or name), q and fq (URL-encoded), cvliteral.&lt;field&gt;,
        /// excludeFields, token and operation_type. Matching documents are copied into this core. The reply is a
        /// CvSolrIndexImportState element with importToken, totalDocs, succeededDocs, failedDocs, importJobState and
        /// error{errorCode, errLogMessage} as child elements. operation_type=check answers the state of an earlier
        /// import with the same token.
        /// </summary>
        private XmlDocument Import(Core target, XmlElement root)
        {
            RequestParams pairs = new RequestParams();
            foreach (XmlElement e in root.GetElementsByTagName("*").OfType<XmlElement>())
            {
                string name = e.HasAttribute("name") ? e.GetAttribute("name") : e["name"] != null ? e["name"].InnerText : null;
                string value = e.HasAttribute("value") ? e.GetAttribute("value") : e["value"] != null ? e["value"].InnerText : null;
                if (!string.IsNullOrEmpty(name) && value != null)
                {
                    pairs.All.Add(new KeyValuePair<string, string>(name, value));
                }
            }
            string token = pairs.Get("token") ?? Guid.NewGuid().ToString("N");
            XmlDocument earlier;
            if (string.Equals(pairs.Get("operation_type"), "check", StringComparison.OrdinalIgnoreCase) && imports.TryGetValue(token, out earlier))
            {
                return earlier;
            }

            string remote = pairs.Get("remoteSolrs") ?? pairs.Get("remotesolrs") ?? "";
            string sourceName = remote.Split(',')[0].Trim().TrimEnd('/').Split('/').Last();
            long total = 0;
            long succeeded = 0;
            long failed = 0;
            string error = null;
            Core source;
            if (sourceName.Length == 0 || !cores.TryGetValue(sourceName, out source))
            {
                error = "no such source core: '" + sourceName + "'";
            }
            else
            {
                RequestParams query = new RequestParams();
                query.All.Add(new KeyValuePair<string, string>("q", RequestParams.Decode(pairs.Get("q") ?? "*:*")));
                query.All.AddRange(pairs.All.Where(kv => kv.Key == "fq").Select(kv => new KeyValuePair<string, string>(kv.Key, RequestParams.Decode(kv.Value))));
                HashSet<string> exclude = new HashSet<string>((pairs.Get("excludeFields") ?? "").Split(',').Select(f => f.Trim()).Where(f => f.Length > 0));
                List<KeyValuePair<string, string>> literals = pairs.All.Where(kv => kv.Key.StartsWith("cvliteral.") && kv.Key != "cvliteral.option.overwrite")
                    .Select(kv => new KeyValuePair<string, string>(kv.Key.Substring("cvliteral.".Length), kv.Value)).ToList();
                List<Doc> docs = new Search(source, query).Matches(null);
                total = docs.Count;
                foreach (Doc d in docs)
                {
                    try
                    {
                        Doc copy = new Doc();
                        foreach (KeyValuePair<string, List<object>> kv in d.Stored.Where(kv => !exclude.Contains(kv.Key)))
                        {
                            FieldDef def = target.Schema.Resolve(kv.Key);
                            copy.Stored[kv.Key] = kv.Value.Select(v => Values.Parse(def, Values.ToText(v))).ToList();
                        }
                        foreach (KeyValuePair<string, string> literal in literals)
                        {
                            copy.Stored[literal.Key] = new List<object> { Values.Parse(target.Schema.Resolve(literal.Key), literal.Value) };
                        }
                        target.Put(copy);
                        succeeded++;
                    }
                    catch (SolrException)
                    {
                        failed++;
                    }
                }
            }

            XmlDocument reply = new XmlDocument();
            XmlElement state = reply.CreateElement("CvSolrIndexImportState");
            reply.AppendChild(state);
            Child(state, "importToken", token);
            Child(state, "totalDocs", total.ToString());
            Child(state, "succeededDocs", succeeded.ToString());
            Child(state, "failedDocs", failed.ToString());
            Child(state, "importJobState", error == null ? "Indexed" : "Failed");
            XmlElement err = Child(state, "error", null);
            Child(err, "errorCode", error == null ? "0" : "1");
            Child(err, "errLogMessage", error ?? "");
            imports[token] = reply;
            return reply;
        }

        private static XmlElement Child(XmlElement parent, string name, string text)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            if (text != null)
            {
                e.InnerText = text;
            }
            parent.AppendChild(e);
            return e;
        }

        #endregion

        #region Custom operations, streams, schema, config

        /// <summary>
        /// operationtype=update sets fieldname=newvalue on every match (reply: result numFound=matches and
        /// str response "Updated n/n"); operationtype=deletedocs deletes every match (reply: str response
        /// "Deleted n/n", errors as lst error/str msg with HTTP 200).
        /// </summary>
        private void Operation(HttpListenerContext c, Core core, RequestParams p, Stopwatch watch)
        {
            string op = p.Get("operationtype");
            NamedList response = StatusOnly(p, watch);
            try
            {
                List<Doc> matches = new Search(core, p).Matches(null);
                if (op == "update")
                {
                    string field = p.Get("fieldname");
                    foreach (Doc d in matches)
                    {
                        Doc copy = CopyOf(d);
                        core.ApplyAtomic(copy, field, "set", new List<string> { p.Get("newvalue") }, null);
                        core.Put(copy);
                    }
                    response.Add("response", new DocList { NumFound = matches.Count });
                    response.Add("response", string.Format("Updated {0}/{0}", matches.Count));
                }
                else if (op == "deletedocs")
                {
                    core.Delete(matches);
                    response.Add("response", string.Format("Deleted {0}/{0}", matches.Count));
                }
                else
                {
                    throw new SolrException(400, "unknown operationtype " + op);
                }
            }
            catch (SolrException e)
            {
                NamedList error = new NamedList();
                error.Add("msg", e.Message);
                error.Add("code", e.Code);
                response.Add("error", error);
            }
            Reply(c, 200, "application/xml", ResponseWriter.ToXml(response));
        }

        private void StreamRequest(HttpListenerContext c, string expr)
        {
            string reply;
            try
            {
                reply = ExpressionRunner.Run(expr, new StoreStreamSource(GetCore));
            }
            catch (Exception e)
            {
                JObject tuple = new JObject { ["EXCEPTION"] = e.Message, ["EOF"] = true };
                reply = Json(new JObject { ["result-set"] = new JObject { ["docs"] = new JArray(tuple) } });
            }
            Reply(c, 200, "application/json", reply);
        }

        private void SchemaRequest(HttpListenerContext c, Core core, string method, string body, Stopwatch watch)
        {
            if (method == "GET" || string.IsNullOrWhiteSpace(body))
            {
                Reply(c, 200, "application/json", Json(new JObject { ["responseHeader"] = JsonHeader(0, watch), ["schema"] = core.Schema.Json }));
                return;
            }
            List<JObject> errors = core.Schema.Edit(Schema.ReadRepeatedKeys(body));
            ReplyEdit(c, errors, "errors", watch);
        }

        private void ConfigRequest(HttpListenerContext c, Core core, string method, string body, Stopwatch watch)
        {
            if (method == "GET" || string.IsNullOrWhiteSpace(body))
            {
                Reply(c, 200, "application/json", Json(new JObject { ["responseHeader"] = JsonHeader(0, watch), ["config"] = core.Config }));
                return;
            }
            List<JObject> errors = new List<JObject>();
            JObject work = (JObject)core.Config.DeepClone();
            foreach (KeyValuePair<string, JToken> op in Schema.ReadRepeatedKeys(body))
            {
                string error = ConfigOperation(work, op.Key.ToLowerInvariant(), op.Value);
                if (error != null)
                {
                    errors.Add(new JObject { [op.Key] = op.Value, ["errorMessages"] = new JArray(error) });
                }
            }
            if (errors.Count == 0)
            {
                core.Config = work;
            }
            ReplyEdit(c, errors, "errorMessages", watch);
        }

        /// <summary>
        /// set-/unset-(user-)property change props/userProps; add-/update-/delete-&lt;component&gt; keep the
        /// component's JSON under config[&lt;component&gt;][name].
        /// </summary>
        private static string ConfigOperation(JObject config, string op, JToken value)
        {
            // Any property name is stored under props or userProps here without a check, whereas
            // Solr's set-property accepts only its fixed list of editable common properties and
            // reports an error for any other name.
            if (op == "set-property" || op == "set-user-property")
            {
                JObject props = (JObject)config[op == "set-property" ? "props" : "userProps"];
                foreach (JProperty prop in ((JObject)value).Properties())
                {
                    props[prop.Name] = prop.Value.DeepClone();
                }
                return null;
            }
            if (op == "unset-property" || op == "unset-user-property")
            {
                JObject props = (JObject)config[op == "unset-property" ? "props" : "userProps"];
                foreach (JToken prop in value is JArray ? (IEnumerable<JToken>)value : new[] { value })
                {
                    if (!props.Remove((string)prop))
                    {
                        return "no such property: " + (string)prop;
                    }
                }
                return null;
            }
            int dash = op.IndexOf('-');
            string verb = dash < 0 ? op : op.Substring(0, dash);
            string component = dash < 0 ? "" : op.Substring(dash + 1);
            // Any word after add-, update- or delete- is taken as a component type, and its list
            // is created on first use, whereas Solr's Config API knows a fixed set of component
            // types, such as requesthandler or searchcomponent, and rejects others as unknown
            // operations.
            if (component.Length == 0 || (verb != "add" && verb != "update" && verb != "delete"))
            {
                return "Unknown operation '" + op + "'";
            }
            JObject list = config[component] as JObject;
            if (list == null)
            {
                config[component] = list = new JObject();
            }
            string name = value is JObject ? (string)value["name"] : (string)value;
            if (string.IsNullOrEmpty(name))
            {
                return op + ": a name is required";
            }
            if (verb == "add" && list[name] != null)
            {
                return string.Format("'{0}' already exists . Do an 'update-{1}' , if you want to change it", name, component);
            }
            if (verb != "add" && list[name] == null)
            {
                return string.Format("'{0}' does not exist . Do an 'add-{1}' , if you want to add it", name, component);
            }
            if (verb == "delete")
            {
                list.Remove(name);
            }
            else
            {
                list[name] = value.DeepClone();
            }
            return null;
        }

        /// <summary>
        /// Errors are listed under "errors" by the Schema API and under "errorMessages" by the Config API.
        /// </summary>
        private static void ReplyEdit(HttpListenerContext c, List<JObject> errors, string errorsKey, Stopwatch watch)
        {
            JObject reply = new JObject { ["responseHeader"] = JsonHeader(errors.Count == 0 ? 0 : 400, watch) };
            if (errors.Count > 0)
            {
                reply[errorsKey] = new JArray(errors);
            }
            Reply(c, 200, "application/json", Json(reply));
        }

        #endregion

        #region Replies

        private static JObject JsonHeader(int status, Stopwatch watch)
        {
            return new JObject { ["status"] = status, ["QTime"] = Ms(watch) };
        }

        private static string Json(JObject o)
        {
            return o.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static void ReplyNamedList(HttpListenerContext c, RequestParams p, NamedList response)
        {
            // Without wt=json the reply is XML here; Solr itself answers in JSON when no wt
            // parameter is given.
            if (p.Get("wt") == "json")
            {
                Reply(c, 200, "application/json", ResponseWriter.ToJson(response));
            }
            else
            {
                Reply(c, 200, "application/xml", ResponseWriter.ToXml(response));
            }
        }

        private static void ReplyError(HttpListenerContext c, RequestParams p, int code, string message, bool json, Stopwatch watch)
        {
            try
            {
                NamedList response = new NamedList();
                response.Add("responseHeader", Search.Header(null, code, Ms(watch)));
                NamedList error = new NamedList();
                error.Add("msg", message);
                error.Add("code", code);
                response.Add("error", error);
                Reply(c, code, json ? "application/json" : "application/xml", json ? ResponseWriter.ToJson(response) : ResponseWriter.ToXml(response));
            }
            catch (Exception)
            {
                // The client went away; nothing more to do.
            }
        }

        private static void Reply(HttpListenerContext c, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            c.Response.StatusCode = status;
            c.Response.ContentType = contentType + "; charset=UTF-8";
            c.Response.ContentLength64 = bytes.Length;
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.OutputStream.Close();
        }

        #endregion
    }
}
