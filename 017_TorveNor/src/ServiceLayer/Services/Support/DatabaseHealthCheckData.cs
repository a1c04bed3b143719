using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// The health of the platform's database: its size, how long the checks took and the row
    /// count of each table.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DatabaseHealthCheckData
    {
        [DataMember]
        public bool CanConnect { get; set; }

        [DataMember]
        public int DatabaseSizeMb { get; set; }

        [DataMember]
        public long ResponseTimeMs { get; set; }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public DatabaseHealthTableData[] TableData { get; set; } = new DatabaseHealthTableData[0];
    }
}
