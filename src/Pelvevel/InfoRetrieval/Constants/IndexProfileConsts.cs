using System.Collections.Generic;

namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Index profile field names (keys) and the index field each one is stored in (values). The
    /// values are those of the same keys in SolrIRPlugin.SolrQueryLayer's profile map;
    /// CI_VIEWSOURCEURL is stored in the view-source field of FAST_VIEWSOURCEURL there.
    /// </summary>
    public static class IndexProfileConsts
    {
        /// <summary>
        /// Keys compare case-sensitively; a missing key throws KeyNotFoundException on the indexer.
        /// </summary>
        public static readonly Dictionary<string, string> Map = new Dictionary<string, string>
        {
            { "SIZEINKB", "szkb" },
            { "MODIFIEDTIME", "mtm" },
            { "EMAIL_SUBJECT", "conv" },
            { "FILE_NAME", "conv" },
            { "EMAIL_RECEIVED_TIME", "mtm" },
            { "EMAIL_ATTACHEDTO", "atto" },
            { "EMAIL_TO", "to" },
            { "EMAIL_FROM", "from" },
            { "EMAIL_CC", "cc" },
            { "EMAIL_BCC", "bcc" },
            { "CI_RANK", "rank" },
            { "CI_URL", "url" },
            { "BACKUPTIME", "bktm" },
            { "CLIENTID", "clid" },
            { "CI_VIEWSOURCEURL", "viewsourceurl" }
        };
    }
}
