/*
 * Pairs a service base URL with a BindingDefinition, which can be any of the four subclasses
 * listed in that class's KnownType attributes.
 */
using TorveNor.ServiceLayer.Services.Administration;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{ 
    [DataContract]
    public sealed class ProxyInfo
    {
        [DataMember]
        public string BaseUrl { get; set; }
        [DataMember]
        public BindingDefinition BindingDefintion { get; set; }
    }

}
