/*
 * Serializable description of one service endpoint: its name, listen address, contract name and
 * binding settings. The binding may be any ServiceBindingDefinition subclass known to the
 * serializer.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [DataContract]
    public class ServiceEndpointDefinition
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public ServiceBindingDefinition Binding { get; set; }
        [DataMember]
        public string ListenUri { get; set; }
        [DataMember]
        public string ContractName { get; set; }
    }
}
