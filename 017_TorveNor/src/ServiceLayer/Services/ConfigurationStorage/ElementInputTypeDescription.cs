/*
 * Data contracts that describe what an element takes in and gives out, each as an array of
 * TypeDescription trees nested through ChildNodes; DataMember marks the properties the
 * DataContract serializer writes.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class ElementInputTypeDescription
    {
        [DataMember]
        public TypeDescription[] TypeDescription { get; set; }
    }

    [DataContract]
    public class ElementOutputTypeDescription
    {
        [DataMember]
        public TypeDescription[] TypeDescriptions { get; set; }
        [DataMember]
        public string PathName { get; set; }
        [DataMember]
        public string SerializedOutputString { get; set; }
    }

    [DataContract]
    public class TypeDescription
    {
        [DataMember]
        public DataDescription NodeInfo { get; set; }
        /// <summary>
        /// Each child is itself a TypeDescription, so a description forms a tree of any depth.
        /// </summary>
        [DataMember]
        public TypeDescription[] ChildNodes { get; set; }
        [DataMember]
        public bool IsComplexType { get; set; }
        [DataMember]
        public DataPair DefaultValue { get; set; }
    }
}
