/*
 * Reads one value from the Windows registry under a fixed path below HKLM\SOFTWARE, ending in the
 * given instance and section names, and returns it as a string. On other systems, for a missing
 * key or value, or after an exception, the result is an empty string.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace Pelvevel.Utils
{
    public class RegistryUtils
    {
        /// <summary>
        /// Private and empty, so the class is used only through its static method.
        /// </summary>
        private RegistryUtils(string location)
        {

        }

        public static string readRegistry(string _instanceName, string _sectionName, string _regKey)
        {
            string ret = string.Empty;
            RegistryKey CVSubKey = null;
            if (!OperatingSystem.IsWindows())
            {
                return ret; // no registry here: empty, as for a missing value, and nothing printed
            }
            try
            {
                string SOFTWARE = "SOFTWARE";
                string PRODUCT_SECTION = "PelveVel Systems";
                string GALAXY_SECTION = "Galaxy";

                // This builds HKLM\SOFTWARE\PelveVel Systems\Galaxy\<instance>\<section>.
                string SubKey = SOFTWARE + "\\" + PRODUCT_SECTION + "\\" + GALAXY_SECTION + "\\" + _instanceName + "\\" + _sectionName;

                // OpenSubKey opens the key read-only and returns null if it does not exist.
                CVSubKey = Registry.LocalMachine.OpenSubKey(SubKey);
                if (CVSubKey != null)
                {
                    // Convert.ToString gives "" for a missing value, and converts any non-string
                    // value to its text form.
                    ret = Convert.ToString(CVSubKey.GetValue(_regKey));
                }
            }
            catch (Exception exp)
            {
                // Errors such as denied access print a stack trace to standard output, and the
                // method returns "".
                Console.Out.WriteLine((exp.InnerException ?? exp).StackTrace);
            }
            finally
            {
                // Closes the key in finally, whether or not the read failed.
                if (CVSubKey != null)
                {
                    CVSubKey.Close();
                }
            }
            return ret;
        }
    }
}
