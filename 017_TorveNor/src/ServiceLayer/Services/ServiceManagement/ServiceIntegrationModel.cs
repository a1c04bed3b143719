using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    /// <summary>
    /// Adds the service and method to call to the base credentials.
    /// </summary>
    [DataContract]
    public class ServiceIntegrationModel : IntegrationModel
    {
        [DataMember]
        public string ServiceName { get; set; }
        [DataMember]
        public string MethodName { get; set; }
    }
}
