using databrowseMsg;
using org.apache.solr.SolrSharp.Configuration;
using System;

namespace SolrIRPlugin.Streaming
{
    public class StreamUtils
    {
        public static string GetDefaultCollection(SolrSearcher searcher)
        {
            // Collection is the last node of solr url
            // extract it
            string solrUrl = searcher.SOLR.TrimEnd('/');
            int lastNodePos = solrUrl.LastIndexOf('/');
            return solrUrl.Substring(lastNodePos + 1);
        }

        /// <summary>
        /// Get the statistics prefix.
        /// This prefix is used to read the response json.
        /// </summary>
        /// <param name="statFieldName"></param>
        /// <returns></returns>
        public static string GetStatisticsPrefix(string statFieldName)
        {
            string prefix = statFieldName;
            if (!string.IsNullOrWhiteSpace(statFieldName))
            {
                int bracketPos = statFieldName.IndexOf("(");
                if (bracketPos != -1)
                {
                    int index = 0;
                    int length = bracketPos;
                    if (statFieldName.StartsWith(StreamConstants.OVERALL_STAT_PREFIX))
                    {
                        index = StreamConstants.OVERALL_STAT_PREFIX.Length;
                        length = bracketPos - index;
                    }
                    prefix = statFieldName.Substring(index, length);
                }
            }
            return prefix;
        }

        /// <summary>
        /// Get the field name, present in bracket. The field name is used to 
        /// call the metric method (sum, max, avg) etc
        /// </summary>
        /// <param name="statFieldName"></param>
        /// <returns></returns>
        public static string GetStatisticsFieldName(string statFieldName)
        {
            string fieldName = statFieldName;
            if (!string.IsNullOrWhiteSpace(statFieldName))
            {
                int bracketStart = statFieldName.IndexOf("(");
                int bracketEnd = statFieldName.IndexOf(")", bracketStart + 1);
                if (bracketStart != -1 && bracketEnd != -1)
                {
                    fieldName = statFieldName.Substring(bracketStart + 1, bracketEnd - bracketStart - 1);
                    if (fieldName == "*")
                    {
                        fieldName = GetStatisticsPrefix(statFieldName);
                    }
                }
            }
            return fieldName;
        }

        /// <summary>
        /// Get Stat string for given stat type. 
        /// --Special case: StatsType.Count for standard facet-stream. The stat type should not be applicable for a field 
        /// Hence return the solr's default faceting feature
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetStatisticsString(string stat, string field)
        {
            string statField = string.Empty;
            if (stat == StatsSortField.Count.ToString())
            {
                statField = StreamConstants.FACET_COUNT_FIELD;
            }
            else
            {
                statField = string.Format("{0}({1})", GetActualStatString(stat), field);
            }
            return statField;
        }

        public static string GetActualStatString(string stat)
        {           
            if (!StreamConstants.StatMetricsMapping.ContainsKey(stat))
            {
                return stat;
            }
            return StreamConstants.StatMetricsMapping[stat];
        }
    }
}
