using System;
using System.Collections.Generic;
using DM2WebLib;
using DM2WebLib.Utils;

namespace SolrIRPlugin
{
    /// <summary>
    /// Collects index-field/value pairs for one item and translates profile field names through the
    /// supplied map. Fields missing from the map are logged and skipped. For each index field the
    /// first stored value wins, and later ones are logged and dropped.
    /// </summary>
    public class IndexItemPropsBuilder
    {
        Dictionary<string, string> m_profileMap;

        Dictionary<string, string> m_nameValues = new Dictionary<string, string>();

        EvDebugDM2Wrapper m_logger = LogUtil.getLogger();

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="indexProfileMap"></param>
        public IndexItemPropsBuilder(Dictionary<string, string> indexProfileMap)
        {
            if (indexProfileMap == null)
            {
                throw new ArgumentNullException("indexProfileMap");
            }
            m_profileMap = indexProfileMap;
        }

        /// <summary>
        /// Inserts a field as name-value pair into the nameValues collection. If the field value is empty or null, the call is ignored
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public void InsertFieldValue(string field, string value)
        {
            string name = GetIndexField(field);
            if (name == null)
            {
                return;
            }

            // Two profile fields that map to the same index field compete here. Only the first one
            // is kept.
            if (m_nameValues.ContainsKey(name) == true)
            {
                m_logger.DebugLvl("InsertFieldValue", 1, "Duplicate index-field found [{0}], field is [{1}]", name, field);
                return;
            }

            // An empty value is not stored, so a later insert can still claim this index field.
            if (string.IsNullOrEmpty(value))
            {
                m_logger.DebugLvl("InsertFieldValue", 10, "Value for index-field [{0}], field is [{1}] is null or empty, skipping.", name, field);
                return;
            }

            m_nameValues.Add(name, value);
        }

        /// <summary>
        /// Inserts a zulu time in ISO8601 format into the names and values collection. The timestamp should be in unix time.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="unixTimeStamp"></param>
        public void InsertDateValue(string field, int unixTimeStamp)
        {
            string name = GetIndexField(field);
            if (name == null)
            {
                return;
            }

            if (m_nameValues.ContainsKey(name) == true)
            {
                m_logger.DebugLvl("InsertDateValue", 1, "Duplicate index-field found [{0}], field is [{1}]", name, field);
                return;
            }

            // Treats the value as seconds since the Unix epoch in UTC. For example, 86400 gives
            // "1970-01-02T00:00:00Z". The "s" format carries no offset, so "Z" is appended.
            var epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            var dt = epoch.AddSeconds(unixTimeStamp);

            string dateStr = dt.ToString("s") + "Z";

            m_nameValues.Add(name, dateStr);
        }

        /// <summary>
        /// Inserts a field as name-value pair into the nameValues collection. 
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public void InsertFieldValue(string field, Int64 value)
        {
            string name = GetIndexField(field);
            if (name == null)
            {
                return;
            }

            if (m_nameValues.ContainsKey(name) == true)
            {
                m_logger.DebugLvl("InsertFieldValue", 1, "Duplicate index-field found [{0}], field is [{1}]", name, field);
                return;
            }
            m_nameValues.Add(name, value.ToString());
        }

        /// <summary>
        /// Inserts a date-time as name-value pair into the nameValues collection.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public void InsertFieldValue(string field, DateTime value)
        {
            string name = GetIndexField(field);
            if (name == null)
            {
                return;
            }

            if (m_nameValues.ContainsKey(name) == true)
            {
                m_logger.DebugLvl("InsertFieldValue", 1, "Duplicate index-field found [{0}], field is [{1}]", name, field);
                return;
            }
            // Written in the same ISO form as InsertDateValue, converted to UTC.
            m_nameValues.Add(name, value.ToUniversalTime().ToString("s") + "Z");
        }

        /// <summary>
        /// Returns the collected names-values
        /// </summary>
        public Dictionary<string, string> NamesValues
        {
            get
            {
                // Returns the live dictionary, so callers see later inserts and can change its
                // contents.
                return m_nameValues;
            }
        }

        /// <summary>
        /// Null means the field has no mapping. Every insert method treats that as a skip.
        /// </summary>
        private string GetIndexField(string field)
        {

            if (m_profileMap.ContainsKey(field))
            {
                return m_profileMap[field];
            }
            else
            {
                m_logger.DebugLvl("GetIndexField", 1, "Could not map field [{0}]", field);
            }

            return null;
        }
    }
}
