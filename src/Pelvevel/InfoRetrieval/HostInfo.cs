/*
 * Describes a search host for DataContract serialization: its address and port, its contexts,
 * parameters, collections and schema version. The default constructor gives each new host a fresh
 * GUID string as ID. The copy constructor keeps the source's ID, so the copy carries the same
 * identity. It also puts list members into new List instances, while the elements in those lists
 * stay shared with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    public class HostInfo
    {
        public HostInfo()
        {
            ID = Guid.NewGuid().ToString();
        }

        public HostInfo(HostInfo refHostInfo)
        {
            ID = refHostInfo.ID;
            Host = refHostInfo.Host;
            Port = refHostInfo.Port;
            URL = refHostInfo.URL;
            BaseContext = refHostInfo.BaseContext;
            // Context is copied only when it is non-empty, so an empty source Context leaves the
            // copy's Context null.
            if (string.IsNullOrEmpty(refHostInfo.Context) == false)
            {
                Context = refHostInfo.Context;
            }
            if (refHostInfo.Params != null)
            {
                // The IRParameter objects are not cloned, so both hosts hold the same parameter
                // instances. A null source list stays null.
                Params = new List<IRParameter>(refHostInfo.Params);
            }
            Name = refHostInfo.Name;
            IsCloud = refHostInfo.IsCloud;
            if (refHostInfo.Collections != null)
            {
                Collections = refHostInfo.Collections.ToList();
            }
            SchemaVersion = refHostInfo.SchemaVersion;
        }

        [DataMember]
        public string Host { get; set; }
        [DataMember]
        public uint Port { get; set; }
        [DataMember]
        public uint PortOffset { get; set; }
        [DataMember]
        public string URL { get; set; }
        [DataMember]
        public List<IRParameter> Params { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public string Context { get; set; }
        [DataMember]
        public string BaseContext { get; set; }
        [DataMember]
        public bool IsCloud { get; set; }
        [DataMember]
        public List<string> Collections { get; set; }
        [DataMember]
        public int SchemaVersion { get; set; }
    }
}
