using System.Collections.Concurrent;

namespace DM2WebLib.Utils
{
    /// <summary>
    /// Display names of clients (machines). The host fills ClientNames with the names it knows,
    /// keyed by the client id as text or by the client GUID.
    /// </summary>
    public static class ClientNameUtil
    {
        /// <summary>
        /// Client display names keyed by client id (decimal text) or client GUID.
        /// </summary>
        public static readonly ConcurrentDictionary<string, string> ClientNames = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The display name of the client id; empty when unknown.
        /// </summary>
        public static string getClientName(uint clientId)
        {
            return getClientName(clientId.ToString());
        }

        /// <summary>
        /// The display name of the client GUID (or id text); empty when unknown.
        /// </summary>
        public static string getClientName(string clientGuid)
        {
            string name;
            if (clientGuid != null && ClientNames.TryGetValue(clientGuid, out name))
            {
                return name;
            }
            return string.Empty;
        }
    }
}
