/*
 * Describes a web HTTP endpoint and converts between that description and a WCF WebHttpBinding.
 * SetBinding reads the size limits, receive timeout and security mode from an existing binding.
 * GetBinding builds a new binding from the stored values. The two methods map security modes in
 * matching pairs, so a round trip keeps the mode. GetUrl composes the endpoint's address from the
 * host, the port, the global settings and the current instance.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [Serializable]
    [DataContract]
    public class WebHTTPBindingEndPointDefinition : EndPointDefinition
    {
        /// <summary>
        /// Backs SecurityMode, which also decides between http and https in GetUrl.
        /// </summary>
        private SecurityType _securityMode;

        [DataMember]
        public SecurityType SecurityMode
        {
            get { return _securityMode; }
            set { _securityMode = value; }
        }

        public override BindingType Type
        {
            get { return BindingType.WebHTTP; }
        }

        public override void SetBinding(Binding binding)
        {
            // The binding must be a WebHttpBinding; otherwise the as-cast yields null and this
            // line throws. Send timeout and string-content length are not read here, so they keep
            // their current values.
            MaxReceivedMessageSize = (binding as WebHttpBinding).MaxReceivedMessageSize;
            MaxArrayLength = (binding as WebHttpBinding).ReaderQuotas.MaxArrayLength;
            ReceiveTimeout = binding.ReceiveTimeout;
            switch ((binding as WebHttpBinding).Security.Mode)
            {
                case WebHttpSecurityMode.None:
                    SecurityMode = SecurityType.None;
                    break;
                case WebHttpSecurityMode.Transport:
                    SecurityMode = SecurityType.Transport;
                    break;
                // TransportCredentialOnly maps to TransportWithMessageCredential, the reverse of
                // the GetBinding mapping; any other mode throws.
                case WebHttpSecurityMode.TransportCredentialOnly:
                    SecurityMode = SecurityType.TransportWithMessageCredential;
                    break;
                default:
                    throw new LoggedException("unhandled security mode");
            }
        }

        public override Binding GetBinding()
        {
            WebHttpBinding result = new WebHttpBinding();

            result.MaxReceivedMessageSize = MaxReceivedMessageSize;
            result.ReaderQuotas.MaxArrayLength = MaxArrayLength;
            result.ReceiveTimeout = ReceiveTimeout;
            result.SendTimeout = SendTimeout;
            result.ReaderQuotas.MaxStringContentLength = MaxStringContentLength;
            // Cross-domain script access and streamed transfer are fixed on every binding built
            // here, whatever the stored settings.
            result.CrossDomainScriptAccessEnabled = true;
            result.TransferMode = TransferMode.Streamed;

            switch (SecurityMode)
            {
                case SecurityType.None:
                    result.Security.Mode = WebHttpSecurityMode.None;
                    break;
                case SecurityType.Transport:
                    result.Security.Mode = WebHttpSecurityMode.Transport;
                    break;
                case SecurityType.TransportWithMessageCredential:
                    result.Security.Mode = WebHttpSecurityMode.TransportCredentialOnly;
                    break;
                default:
                    throw new LoggedException("unhandled security type");
            }

            return result;

        }

        /// <summary>
        /// Uses the base generic clone, then copies SecurityMode, the one field this class adds.
        /// </summary>
        public override EndPointDefinition Clone()
        {
            WebHTTPBindingEndPointDefinition result = Clone<WebHTTPBindingEndPointDefinition>();
            result.SecurityMode = this.SecurityMode;
            return result;
        }

        public override string GetUrl(string serviceName)
        {
            // Both checks throw before any URL is built, because the instance's AppDomainName
            // forms a path segment.
            if (Settings.InstanceSettings == null)
            {
                throw new LoggedException("there's no current instance.");
            }

            if (String.IsNullOrEmpty(Settings.InstanceSettings.AppDomainName))
            {
                throw new LoggedException("InstanceSettings.AppDomainName cannot be null nor empty");
            }

            string protocolName = "http";
            // Only Transport selects https; TransportWithMessageCredential still yields an http
            // URL.
            if (SecurityMode == SecurityType.Transport)
            {
                protocolName = "https";
            }
            string virtualDirectoryName = Settings.GetSettings().VirtualDirectoryName;
            if (!String.IsNullOrEmpty(virtualDirectoryName))
            {
                virtualDirectoryName = "/" + virtualDirectoryName;
            }
            return string.Format("{4}://{0}:{1}{5}/{2}/API/{3}/JS", Host, Port, Settings.InstanceSettings.AppDomainName, StringUtils.StripInvalidCharactersFromLanguageName(serviceName), protocolName, virtualDirectoryName);
        }
    }
}
