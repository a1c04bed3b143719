using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// What a query run from the query editor gives back: a message (row count or error), the
    /// result columns and the rows as a CSV file.
    /// </summary>
    [DataContract]
    public class QueryResultsForPreview
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public ColumnInfo[] Columns { get; set; }

        [DataMember]
        public FileData Data { get; set; }
    }
}
