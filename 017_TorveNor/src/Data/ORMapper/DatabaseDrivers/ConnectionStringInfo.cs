/*
 * Plain container, marked for data-contract serialization, that holds a data source, database
 * name, server connection string and user ID as settable strings.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class ConnectionStringInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string DataSource { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DatabaseName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ServerConnectionString { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string UserID { get; set; }

        public ConnectionStringInfo()
        {
        }
    }

}
