/*
 * A data contract that carries server-wide configuration: endpoint ports, sign-in, guest and
 * single sign-on options, instance names, various URLs, clustering and time zone translation. It
 * holds no logic. Every property is a plain auto-property marked DataMember, so each one is
 * serialized.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    public class ServerConfiguration
    {
        /// <summary>
        /// Nothing sets defaults, so unset flags arrive as false and unset numbers as 0.
        /// </summary>
        [DataMember]
        public bool IsMultiInstances { get; set; }
        [DataMember]
        public bool CanRegisterUser { get; set; }
        /// <summary>
        /// Two separate ports are kept for HTTP and HTTPS; an unset port is 0.
        /// </summary>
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
        public bool USEChromeSSO { get; set; }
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
        /// <summary>
        /// A double, so the quota may be fractional.
        /// </summary>
        [DataMember]
        public double ClientStorageQuota { get; set; }
        [DataMember]
        public string DefaultAdministratorEmailAddress { get; set; }
        [DataMember]
        public bool IsUsingDefaultCredentials { get; set; }
        [DataMember]
        public string VirtualDirectory { get; set; }
        [DataMember]
        public bool EnableGuestAccount { get; set; }
        [DataMember]
        public bool HideForgotPassword { get; set; }
        /// <summary>
        /// It can be null when unset, and nothing here checks that DefaultInstanceName is one of
        /// its entries.
        /// </summary>
        [DataMember]
        public string[] InstanceNames { get; set; }
        [DataMember]
        public string DefaultInstanceName { get; set; }
        [DataMember]
        public string LocallyAddressableIISWebsiteIPOrDNSName { get; set; }
        [DataMember]
        public bool SSOEnabled { get; set; }
        /// <summary>
        /// Stored as a type name string, with no check here that the type exists.
        /// </summary>
        [DataMember]
        public string SSOHandlerTypeName { get; set; }
        [DataMember]
        public ServerType ServerType { get; set; }
        [DataMember]
        public string CustomSelfRegistrationURL { get; set; }
        [DataMember]
        public bool IsClusteringModeOn { get; set; }
        [DataMember]
        public string StudioBaseUrl { get; set; }
        [DataMember]
        public string PlatformServerId { get; set; }
        /// <summary>
        /// A free-form string; no set of allowed values is enforced here.
        /// </summary>
        [DataMember]
        public string WebClientSecurityOption { get; set; }
        [DataMember]
        public bool UseTimeZoneTranslation { get; set; }
    }
}
