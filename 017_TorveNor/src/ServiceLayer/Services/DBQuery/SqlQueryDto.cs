/*
 * Serializable summary of a SqlQuery. It copies the id, text, status, statistics, columns and
 * error, but not the rows or the command and connection.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class SqlQueryDto
    {
        public SqlQueryDto()
        {
        }

        public SqlQueryDto(SqlQuery entity)
        {
            Id = entity.Id;
            SqlText = entity.SqlText;
            QueryStatus = entity.QueryStatus;
            // Null Stats stays null; otherwise the sequence is materialized into an array.
            Stats = entity.Stats?.ToArray();
            Columns = entity.Columns;
            Error = entity.Error;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string SqlText { get; set; }

        [DataMember]
        public Status QueryStatus { get; set; }

        [DataMember]
        public DataPair[] Stats { get; set; }

        [DataMember]
        public string[] Columns { get; set; }

        [DataMember]
        public string Error { get; set; }
    }
}
