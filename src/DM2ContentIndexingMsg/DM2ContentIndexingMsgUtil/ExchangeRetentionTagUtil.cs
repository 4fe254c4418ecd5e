namespace DM2ContentIndexingMsg.DM2ContentIndexingMsgUtil
{
    /// <summary>
    /// Builds the retention tag details of a mail.
    /// </summary>
    public static class ExchangeRetentionTagUtil
    {
        /// <summary>
        /// Returns the retention tag details of the comma-joined tag ids. The ids are the only
        /// details a RetentionTagInfo carries.
        /// </summary>
        public static RetentionTagInfo GetTagInfo(string tagIds)
        {
            return new RetentionTagInfo { tagId = tagIds };
        }
    }
}
