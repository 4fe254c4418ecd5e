namespace DM2ContentIndexingMsg
{
    /// <summary>
    /// Kind of an indexed item (the DATA_TYPE index field, GResultItem.dataType).
    /// </summary>
    public enum DataType
    {
        DT_FILE = 1,
        DT_MAIL = 2
    }
}
