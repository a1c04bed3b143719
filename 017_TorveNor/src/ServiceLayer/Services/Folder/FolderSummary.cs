/*
 * Carries a display name, a data type name and a count as a serializable summary entry. Unlike the
 * other folder types it has no ORM attributes and only serializes these three values.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class FolderSummary
    {
        string displayName;
        string dataTypeName;
        long count;

        [DataMember]
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        [DataMember]
        public string DataTypeName
        {
            get { return dataTypeName; }
            set { dataTypeName = value; }
        }

        [DataMember]
        public long Count
        {
            get { return count; }
            set { count = value; }
        }

        public FolderSummary()
        {
        }
    }
}
