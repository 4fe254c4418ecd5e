/*
 * Abstract base for export streams that adds overridable counters for hits, records read and
 * groups to DM2WebLib.CVStream, plus an OutputFiles list that starts null because nothing here
 * sets it.
 */
using System.Collections.Generic;

namespace Pelvevel.InfoRetrieval
{
    public abstract class ExportStream : DM2WebLib.CVStream
    {
        public ExportStream(string name) : base(name) { }
        public virtual ulong TotalHits { get; set; }
        public virtual ulong TotalRecordsRead { get; set; }
        public virtual ulong TotalGroupCount { get; set; }
        public virtual List<string> OutputFiles { get; set; }
    }
}
