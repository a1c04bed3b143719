/*
 * Serializable outcome of a run: an overall error message and the SqlQuery objects it produced.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class RunQueryResults
    {
        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public SqlQuery[] Queries { get; set; }
    }
}
