using System.Collections.Generic;

namespace org.apache.solr.SolrSharp.Query.Highlights
{
    /// <summary>
    /// The highlighted fields of a request.
    /// </summary>
    public class HighlightParameterCollection
    {
        private readonly List<HighlightParameter> parameters = new List<HighlightParameter>();

        /// <summary>
        /// Adds a field.
        /// </summary>
        public void Add(HighlightParameter parameter)
        {
            parameters.Add(parameter);
        }

        /// <summary>
        /// The fields added (the same objects, so changes to them are sent).
        /// </summary>
        public HighlightParameter[] HighlightParameters
        {
            get { return parameters.ToArray(); }
        }
    }
}
