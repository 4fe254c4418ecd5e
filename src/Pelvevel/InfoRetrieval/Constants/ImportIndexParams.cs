namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Options of an index import. The lower-case members are sent under the import key
    /// DM2SolrImportQueryBuilder maps them to; the Pascal-case members are handled by the query
    /// layer itself. OperationType is the same value as optype, so the operation also reaches the
    /// request as "operation_type". IdField has no import key and is dropped by the builder.
    /// </summary>
    public enum ImportIndexParams
    {
        allfields,
        commit,
        exclude,
        excludefields,
        extractzippedfields,
        token,
        nosort,
        optype,
        processor,
        mark,
        skipmergefields,
        sortfield,
        remotesolrs,
        usebindoc,
        withcontent,
        skipallmergefields,
        datasourcetype,
        literaloverwrite,
        mergeoverride,
        updateprocessorlist,
        fieldmappingfile,
        OperationType = optype,
        MaxTimeToRunInSec = fieldmappingfile + 1,
        SkipMergeFieldList,
        SkipExcludeFieldList,
        CustomMergeFieldList,
        IdField
    }

    /// <summary>
    /// Operation of an index import. The query layer parses the client's text with
    /// Enum.Parse(typeof(ImportIndexOpType), text.ToUpper()), which compares names
    /// case-sensitively, so every operation has an upper-case name; the Pascal-case names the code
    /// uses are the same values. Unknown is the operation when the client names none.
    /// </summary>
    public enum ImportIndexOpType
    {
        UNKNOWN = 0,
        CHECK = 1,
        Unknown = UNKNOWN,
        Check = CHECK
    }
}
