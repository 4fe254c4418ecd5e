using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom;
using System.CodeDom.Compiler;
using Newtonsoft.Json.Linq;

namespace org.apache.solr.SolrSharp.Configuration {
    /// <summary>
    /// Which configuration file
    /// </summary>	
    public enum ConfigurationFile {
        Schema, Config
    }

    /// <summary>
    /// Configuration file modes
    /// </summary>
    [Flags]
    public enum Mode {
        /// <summary>
        /// ReadWrite equals Read | Write, which is 1 | 2 = 3. A check for Mode.Read with HasFlag is
        /// therefore true for ReadWrite as well.
        /// </summary>
        Read = 1, Write = 2, ReadWrite = 3
    }
}
