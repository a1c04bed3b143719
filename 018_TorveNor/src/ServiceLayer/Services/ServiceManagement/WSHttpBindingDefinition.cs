/*
 * Data-contract subtype of BindingDefinition that adds a serialized SecurityMode. Its explicit
 * Name and Namespace fix how it is identified in serialized data.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [DataContract(Name = "WSHttpBindingDefinition", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public class WSHttpBindingDefinition : BindingDefinition
    {
		[DataMember]
        public SecurityType SecurityMode { get; set; }
    }
}
