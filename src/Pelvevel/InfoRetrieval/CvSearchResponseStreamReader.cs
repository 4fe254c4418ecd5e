/*
 * Contract for reading CVSearchResp messages one at a time from a stream.
 */
using Newtonsoft.Json.Linq;

namespace Pelvevel.InfoRetrieval
{
    public interface CvSearchResponseStreamReader
    {
        bool EndOfStream { get; }
        string LastErrorMsg { get; }
        DM2ContentIndexingMsg.CVSearchResp ReadNext();
        void Close();
    }
}
