using System.Collections.Generic;
using System.IO;

namespace DM2WebLib
{
    /// <summary>
    /// Folder helpers.
    /// </summary>
    public static class CVDirectory
    {
        /// <summary>
        /// True when the folder exists; false for a null or empty path.
        /// </summary>
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Paths of the files in the folder, and in its subfolders when recursive.
        /// </summary>
        public static IEnumerable<string> GetAllFiles(string path, bool recursive)
        {
            return Directory.EnumerateFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Deletes the folder, with its content when recursive.
        /// </summary>
        public static void Delete(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }
    }
}
