using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// One table of the platform's database and its row count.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DatabaseHealthTableData
    {
        [DataMember]
        public string SchemaName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public long RowCount { get; set; }
    }
}
