using System.Collections.Generic;
using System.IO;

namespace DM2WebLib
{
    /// <summary>
    /// File helpers.
    /// </summary>
    public static class CVFile
    {
        /// <summary>
        /// Deletes each file of the list; a file that is already gone is skipped.
        /// </summary>
        public static void DeleteFileList(List<string> files)
        {
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
