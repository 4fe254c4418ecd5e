/*
 * Holds four string-to-string maps as static state. Callers install each map through its setter,
 * and code in this assembly reads it through an internal property. Each setter throws a plain
 * Exception for a null or empty dictionary; otherwise it keeps the caller's dictionary itself, so
 * later changes the caller makes are seen by readers. A property returns null until its setter has
 * run, and a later setter call replaces the earlier map.
 */
using System;
using System.Collections.Generic;

namespace Pelvevel.InfoRetrieval
{
    public static class ExternalConstants
    {
        private static Dictionary<string, string> paramMap;
        private static Dictionary<string, string> paramValueMap;
        private static Dictionary<string, string> modMap;
        private static Dictionary<string, string> modValueMap;

        public static void SetParameterMap(Dictionary<string, string> argparamMap)
        {
            // A rejected map leaves the previously stored one, or null, in place.
            if (argparamMap == null || argparamMap.Count == 0)
            {
                throw new Exception("Parameter Map was Empty/Unpopulated!!");
            }
            paramMap = argparamMap;
        }

        public static void SetParameterValueMap(Dictionary<string, string> argparamValueMap)
        {
            if (argparamValueMap == null || argparamValueMap.Count == 0)
            {
                throw new Exception("Parameter Value Map was Empty/Unpopulated!!");
            }
            paramValueMap = argparamValueMap;
        }

        public static void SetModifierMap(Dictionary<string, string> argmodifierMap)
        {
            if (argmodifierMap == null || argmodifierMap.Count == 0)
            {
                throw new Exception("Modifier Map was Empty/Unpopulated!!");
            }
            modMap = argmodifierMap;
        }

        public static void SetModifierValueMap(Dictionary<string, string> argmodifierValueMap)
        {
            if (argmodifierValueMap == null || argmodifierValueMap.Count == 0)
            {
                throw new Exception("Modifier Value Map was Empty/Unpopulated!!");
            }
            modValueMap = argmodifierValueMap;
        }

        /// <summary>
        /// Null until SetParameterMap succeeds, so readers must cope with a null map.
        /// </summary>
        internal static Dictionary<string, string> ParamMap
        {
            get
            {
                return paramMap;
            }
        }

        internal static Dictionary<string, string> ParamValueMap
        {
            get
            {
                return paramValueMap;
            }
        }

        internal static Dictionary<string, string> ModMap
        {
            get
            {
                return modMap;
            }
        }

        internal static Dictionary<string, string> ModValueMap
        {
            get
            {
                return modValueMap;
            }
        }
    }
}
