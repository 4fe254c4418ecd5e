using System.Collections.Generic;

namespace AppMsg
{
    /// <summary>
    /// A package of the download center. Dates are Unix seconds.
    /// </summary>
    public class DCPackage
    {
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Name, highlighted.</summary>
        public string nameHTML { get; set; }
        /// <summary>Description.</summary>
        public string description { get; set; }
        /// <summary>Description, highlighted.</summary>
        public string descriptionHTML { get; set; }
        /// <summary>BOL link.</summary>
        public string bolLink { get; set; }
        /// <summary>Icon of the package.</summary>
        public string packageIcon { get; set; }
        /// <summary>Id of the package.</summary>
        public int packageId { get; set; }
        /// <summary>Rank.</summary>
        public int rank { get; set; }
        /// <summary>Weight of the price.</summary>
        public int priceWeightage { get; set; }
        /// <summary>Status: a DCPackageStatus value, 0 when not set.</summary>
        public int status { get; set; }
        /// <summary>Valid from.</summary>
        public int validFrom { get; set; }
        /// <summary>Valid to.</summary>
        public int validTo { get; set; }
        /// <summary>Category.</summary>
        public DCLookupEntity category { get; set; }
        /// <summary>Product.</summary>
        public DCLookupEntity product { get; set; }
        /// <summary>Product version.</summary>
        public DCLookupEntity productVersion { get; set; }
        /// <summary>Recut number.</summary>
        public DCLookupEntity recutNumber { get; set; }
        /// <summary>Vendor.</summary>
        public DCLookupEntity vendor { get; set; }
        /// <summary>Sub-category.</summary>
        public DCSubCategory subCategory { get; set; }
        /// <summary>Platforms the package is built for.</summary>
        public List<DCPlatform> platforms { get; set; }
        /// <summary>Users who may see the package.</summary>
        public List<DCUserEntity> visibleTo { get; set; }
        /// <summary>Users of the early preview.</summary>
        public List<DCUserEntity> earlyPreviewUsers { get; set; }
        /// <summary>Extra properties.</summary>
        public DCProperties extraPropContainer { get; set; }
    }

    /// <summary>
    /// Status of a package; the numbers are those stored in the index.
    /// </summary>
    public enum DCPackageStatus
    {
        /// <summary>Active.</summary>
        ACTIVE = 1,
        /// <summary>Deleted (also shown for an expired active package).</summary>
        DELETED = 2,
        /// <summary>Early preview.</summary>
        EARLY_PREVIEW = 3
    }

    /// <summary>
    /// Category of an app; parsed from the index text by name.
    /// </summary>
    public enum AppCategory
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// An entry of a lookup list.
    /// </summary>
    public class DCLookupEntity
    {
        /// <summary>Id.</summary>
        public int id { get; set; }
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Internal name.</summary>
        public string internalName { get; set; }
    }

    /// <summary>
    /// A sub-category.
    /// </summary>
    public class DCSubCategory
    {
        /// <summary>Id.</summary>
        public int id { get; set; }
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Internal name.</summary>
        public string internalName { get; set; }
    }

    /// <summary>
    /// A user.
    /// </summary>
    public class DCUserEntity
    {
        /// <summary>Guid of the user.</summary>
        public string guid { get; set; }
    }

    /// <summary>
    /// Extra properties of a package.
    /// </summary>
    public class DCProperties
    {
        /// <summary>Description of a custom report.</summary>
        public CustomScriptDescription customScriptDescription { get; set; }
    }

    /// <summary>
    /// Description of a custom report package.
    /// </summary>
    public class CustomScriptDescription
    {
        /// <summary>Report name.</summary>
        public string reportName { get; set; }
        /// <summary>Description.</summary>
        public string description { get; set; }
        /// <summary>Format.</summary>
        public string format { get; set; }
        /// <summary>Guid.</summary>
        public string guid { get; set; }
        /// <summary>Revision.</summary>
        public string revision { get; set; }
        /// <summary>What is new.</summary>
        public string whatsNew { get; set; }
        /// <summary>Id of the developer.</summary>
        public string developerID { get; set; }
        /// <summary>Guid of the commcell.</summary>
        public string commCellGUID { get; set; }
        /// <summary>Engine version.</summary>
        public int engineVersion { get; set; }
        /// <summary>True when certified.</summary>
        public bool certified { get; set; }
        /// <summary>True when the report has a chart.</summary>
        public bool includeChart { get; set; }
        /// <summary>True when the report has a table.</summary>
        public bool includeTable { get; set; }
        /// <summary>True when pushed to store clients.</summary>
        public bool pushToStoreClients { get; set; }
        /// <summary>App category.</summary>
        public AppCategory appCategory { get; set; }
        /// <summary>Least commcell version.</summary>
        public CommCellVersionInfo minCommCellVersion { get; set; }
        /// <summary>Greatest commcell version.</summary>
        public CommCellVersionInfo maxCommCellVersion { get; set; }
    }

    /// <summary>
    /// A commcell version.
    /// </summary>
    public class CommCellVersionInfo
    {
        /// <summary>Release id.</summary>
        public int releaseID { get; set; }
        /// <summary>Service pack.</summary>
        public int servicePack { get; set; }
    }

    /// <summary>
    /// A platform build of a package.
    /// </summary>
    public class DCPlatform
    {
        /// <summary>Id.</summary>
        public int id { get; set; }
        /// <summary>Id of the package-platform mapping.</summary>
        public int pkgPlatformMapId { get; set; }
        /// <summary>Download action (install preference).</summary>
        public int downloadAction { get; set; }
        /// <summary>Size.</summary>
        public long size { get; set; }
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Internal name.</summary>
        public string internalName { get; set; }
        /// <summary>Checksum.</summary>
        public string checksum { get; set; }
        /// <summary>Location.</summary>
        public string location { get; set; }
        /// <summary>Location of the read-me.</summary>
        public string readMeLocation { get; set; }
        /// <summary>Text of the read-me.</summary>
        public string readMeFileContent { get; set; }
        /// <summary>Download type.</summary>
        public DCLookupEntity downloadType { get; set; }
        /// <summary>Repository of the package.</summary>
        public DCPackageRepository pkgRepository { get; set; }
    }

    /// <summary>
    /// A package repository.
    /// </summary>
    public class DCPackageRepository
    {
        /// <summary>Id of the repository.</summary>
        public int repositoryId { get; set; }
    }
}
