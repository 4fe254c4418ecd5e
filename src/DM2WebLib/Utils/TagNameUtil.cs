using System.Collections.Concurrent;
using DM2ContentIndexingMsg;

namespace DM2WebLib.Utils
{
    /// <summary>
    /// Tags by tag id (GUID). The host fills TagNames with the tags it knows.
    /// </summary>
    public static class TagNameUtil
    {
        /// <summary>
        /// Table of tags by id; reading an unknown id gives null.
        /// </summary>
        public class TagTable
        {
            private readonly ConcurrentDictionary<string, Tag> tags = new ConcurrentDictionary<string, Tag>();

            /// <summary>
            /// The tag of the id, or null when unknown; setting adds or replaces it.
            /// </summary>
            public Tag this[string tagId]
            {
                get
                {
                    Tag tag;
                    return tagId != null && tags.TryGetValue(tagId, out tag) ? tag : null;
                }
                set
                {
                    tags[tagId] = value;
                }
            }
        }

        private static readonly TagTable tagNames = new TagTable();

        /// <summary>
        /// The known tags by id.
        /// </summary>
        public static TagTable TagNames
        {
            get { return tagNames; }
        }

        /// <summary>
        /// The full name of the tag, or null when the tag is unknown.
        /// </summary>
        public static string GetFullName(string tagId)
        {
            Tag tag = TagNames[tagId];
            return tag == null ? null : tag.fullName;
        }
    }
}
