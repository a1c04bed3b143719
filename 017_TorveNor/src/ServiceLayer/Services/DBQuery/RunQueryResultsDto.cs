/*
 * Transport copy of RunQueryResults whose queries are reduced to SqlQueryDto, leaving out row data
 * and live connection objects.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class RunQueryResultsDto
    {
        public RunQueryResultsDto()
        {
        }

        public RunQueryResultsDto(RunQueryResults entity)
        {
            Error = entity.Error;
            // A null Queries becomes an empty array, so consumers get an empty array instead of
            // null.
            Queries = (entity.Queries ?? new SqlQuery[0])
                .Select(item => new SqlQueryDto(item))
                .ToArray();
        }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public SqlQueryDto[] Queries { get; set; }
    }
}
