/*
 * Serializable pair of a type name and a count, carried in the CreatedTypes array of
 * ProfileTimeSummary.
 */
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler
{
    [DataContract]
    public class ProfileTypeData
    {
        #region TypeName
        string typeName;
        [DataMember]
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }
        #endregion
        #region Count
        int count;
        [DataMember]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        #endregion
    }
}
