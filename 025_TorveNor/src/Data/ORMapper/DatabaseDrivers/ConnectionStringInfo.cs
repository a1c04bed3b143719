/*
 * Serializable holder for parts of a parsed connection string: data source, database name,
 * server-level string and user ID.
 */
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class ConnectionStringInfo
    {
        [DataMember]
        public string DataSource { get; set; }

        [DataMember]
        public string DatabaseName { get; set; }

        [DataMember]
        public string ServerConnectionString { get; set; }

        [DataMember]
        public string UserID { get; set; }
    }
}
