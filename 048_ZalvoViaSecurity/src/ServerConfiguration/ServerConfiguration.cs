/*
 * Data contract for the server settings returned by the configuration service's GetConfiguration.
 * The serializer maps each property by name under the contract namespace given here. Members
 * absent from a message keep their defaults: false, 0 or null.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Security.ServerConfiguration
{
    /// <summary>
    /// The namespace must match the one the service uses for this type. Otherwise
    /// DataContractSerializer does not match the members, and they stay at their defaults.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServerManagement")]
    public class ServerConfiguration
    {
        /// <summary>
        /// Each DataMember has no Name, so its wire name is the property name. Renaming a property
        /// breaks the mapping with the service.
        /// </summary>
        [DataMember]
        public bool IsMultiInstances { get; set; }
        [DataMember]
        public bool CanRegisterUser { get; set; }
        [DataMember]
        public int HttpEndpointPort { get; set; }
        [DataMember]
        public int HttpsEndpointPort { get; set; }
        [DataMember]
        public bool ShowRememberMe { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public bool AutoSignIn { get; set; }
        [DataMember]
        public bool UseClientFastCall { get; set; }
        [DataMember]
        public bool UseGPUAcceleration { get; set; }
        [DataMember]
        public string ContactUsURL { get; set; }
        [DataMember]
        public string HelpURL { get; set; }
        [DataMember]
        public string NewsFeed { get; set; }
        [DataMember]
        public bool ShowUnhandledExceptionDialog { get; set; }
        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public double ClientStorageQuota { get; set; }
        [DataMember]
        public string DefaultAdministratorEmailAddress { get; set; }
        [DataMember]
        public bool IsUsingDefaultCredentials { get; set; }
        [DataMember]
        public string VirtualDirectory { get; set; }
        [DataMember]
        public string ProductTitle { get; set; }
        [DataMember]
        public bool EnableGuestAccount { get; set; }
        [DataMember]
        public bool HideForgotPassword { get; set; }
        /// <summary>
        /// These are the instance names the service reports. DefaultInstanceName below is sent as a
        /// separate value, and nothing here ties the two together.
        /// </summary>
        [DataMember]
        public string[] InstanceNames { get; set; }
        [DataMember]
        public string DefaultInstanceName { get; set; }
        [DataMember]
        public string LocallyAddressableIISWebsiteIPOrDNSName { get; set; }
        /// <summary>
        /// ServerType is a service-layer type. It has to be serializable by the same contract rules
        /// for this member to round-trip.
        /// </summary>
        [DataMember]
        public ServerType ServerType { get; set; }
        [DataMember]
        public string CustomSelfRegistrationURL { get; set; }
        [DataMember]
        public bool ShowStudioLoginOptionOnLoginPage { get; set; }
        [DataMember]
        public bool IsClusteringModeOn { get; set; }
        [DataMember]
        public string StudioBaseUrl { get; set; }

        [DataMember]
        public string PlatformServerId { get; set; }

        [DataMember]
        public string WebClientSecurityOption { get; set; }

        [DataMember]
        public bool UseTimeZoneTranslation { get; set; }
    }
}
