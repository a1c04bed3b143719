/*
 * Serializable request to run a query: which connection string to use, the SQL text, and a Slow
 * flag.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class RunQueryParams
    {
        [DataMember]
        public string ConnectionStringId { get; set; }

        [DataMember]
        public string QueryText { get; set; }

        [DataMember]
        public bool Slow { get; set; }
    }
}
