/*
 * Serializable description of one column: its name and its database type as text.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class Field
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Type { get; set; }

        public Field()
        {
        }
    }
}
