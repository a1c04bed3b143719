/*
 * Data-contract types for an integration registration: a serialized string plus a schema
 * structure, which holds one wrapping parameter and an array of parameters, each pairing a schema
 * type with a data description and a schema string.
 */
using TorveNor.Design.Flow.Mapping;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Each property carries DataMember, so a DataMember-only member filter still keeps all of
    /// them.
    /// </summary>
    [DataContract]
    public class IntegrationSchemaStructure
    {
        [DataMember]
        public IntegrationParameter WrappedParameters { get; set; }
        [DataMember]
        public IntegrationParameter[] IntegrationParameters { get; set; }
    }
    [DataContract]
    public class ElementRegistrationIntegrationStructure
    {
        [DataMember]
        public string XmlOrJsonSerializedString { get; set; }

        [DataMember]
        public IntegrationSchemaStructure SchemaStructure { get; set; }
    }
    [DataContract]
    public class IntegrationParameter
    {
        [DataMember]
        public IntegrationSchemaType SchemaType { get; set; }
        [DataMember]
        public DataDescription SchemaForType { get; set; }
        [DataMember]
        public string SchemaString { get; set; }
    }
}
