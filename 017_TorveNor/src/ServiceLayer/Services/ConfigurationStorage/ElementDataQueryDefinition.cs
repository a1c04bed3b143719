using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// One piece of data an element must take or give when elements are searched by their data:
    /// its type, whether it is a list, and whether a single value may also be of a compatible
    /// (assignable) type.
    /// </summary>
    [DataContract]
    public class ElementDataQueryDefinition
    {
        [DataMember]
        public DecisionsType DataType { get; set; }

        [DataMember]
        public bool IsArray { get; set; }

        [DataMember]
        public bool AllowCompatibleType { get; set; }
    }
}
