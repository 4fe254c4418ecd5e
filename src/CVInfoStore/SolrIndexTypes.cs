namespace CVInfoStore
{
    /// <summary>
    /// Handler types of the Azure AD index. They share the numbering of the other handler types
    /// (QueryBuilder maps each number to a request path): the Azure AD index is written through the
    /// insert, delete and update handlers of the other v2 entity indexes (Teams, D365).
    /// </summary>
    public enum SolrIndexTypes
    {
        Invalid = 0,
        AzureADIndex = 4,
        AzureADUpdate = 5,
        AzureADDelete = 9
    }
}
