/*
 * Serializable data contract that describes one database connection to clients by id, display
 * label, database type and whether it is the default.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class ConnectionString
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public DataBaseTypeEnum DBType { get; set; }
    }
}
