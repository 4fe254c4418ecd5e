
/*
 * Four value transformation kinds fixed at 0 through 3, internal to this assembly.
 */
namespace SolrIRPlugin
{
    enum TransFormationType
    {
        IntegerToYesNo = 0,
        Replace = 1,
        ComputeFolderSize = 2,
        ADObjectType = 3
    }
}
