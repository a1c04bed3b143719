/*
 * Holds the credentials, session ids, URL auth flag and output content type for calling an
 * external REST service. ElementRegistrationIntegrationModel adds an element registration id to
 * these.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [DataContract]
    public class IntegrationModel
    {
        [DataMember]
        public CredentialType CredentialType { get; set; }

        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string NamedSessionId { get; set; }
        [DataMember]
        public bool AuthParamInUrl { get; set; }
        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public RestContentType OutputType { get; set; }

    }
    #region OAUTH Integration Types
    [DataContract]
    public class ElementRegistrationIntegrationModel : IntegrationModel
    {
        [DataMember]
        public string ElementRegistrationID { get; set; }
    }
    #endregion
}
