/*
 * Collects named pieces of refinement data as DataBag entries in a list that
 * DataContractSerializer can carry. AddInfoForQueryRefinement builds each bag and appends it, and
 * the InfoForQueryRefinement property exposes that same list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    public class DataGroup
    {
        #region ctor
        public DataGroup()
        {
            this.refinementInfo = new List<DataBag>();
        }
        #endregion
        #region public interface
        public void AddInfoForQueryRefinement(string id, string name, object data, List<Object> metaData)
        {
            // An entry with null data or an empty id is skipped without error; name and metaData
            // may be null, and duplicate ids are kept.
            if (data == null || string.IsNullOrEmpty(id))
                return;

            // The list can be null after the setter received null, or after deserialization, since
            // DataContractSerializer does not run the constructor.
            if (refinementInfo == null)
                refinementInfo = new List<DataBag>();

            DataBag dataBag = new DataBag();
            dataBag.Data = data;
            dataBag.ID = id;
            dataBag.Name = name;
            dataBag.MetaData = metaData;

            refinementInfo.Add(dataBag);
        }

        [DataMember]
        public ICollection<DataBag> InfoForQueryRefinement
        {
            get { return this.refinementInfo; }
            // Copies the given items into a new list, so later changes to the caller's collection
            // do not show here; the getter hands out the live list.
            set { this.refinementInfo = value == null ? null : new List<DataBag>(value); }
        }
        #endregion
        protected List<DataBag> refinementInfo;
    }

    [DataContract]
    public class DataBag 
    {
        #region public interface
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Object Data { get; set; }

        [DataMember]
        public List<Object> MetaData { get; set; }
        #endregion
    }

}
