/*
 * Variant of the web HTTP endpoint whose address ends in xml instead of JS; binding, security and
 * cloning are inherited unchanged.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [Serializable]
    [DataContract]
    public class XMLWebHttpEndpointDefinition  : WebHTTPBindingEndPointDefinition
    {
        public override string GetUrl(string serviceName)
        {
            if (Settings.InstanceSettings == null)
            {
                throw new LoggedException("there's no current instance.");
            }

            if (String.IsNullOrEmpty(Settings.InstanceSettings.AppDomainName))
            {
                throw new LoggedException("InstanceSettings.AppDomainName cannot be null nor empty");
            }

            string protocolName = "http";
            if (SecurityMode == SecurityType.Transport)
            {
                protocolName = "https";
            }

            string virtualDirectoryName = Settings.GetSettings().VirtualDirectoryName;
            if (!String.IsNullOrEmpty(virtualDirectoryName))
            {
                virtualDirectoryName = "/" + virtualDirectoryName;
            }
            return string.Format("{4}://{0}:{1}{5}/{2}/API/{3}/xml", Host, Port, Settings.InstanceSettings.AppDomainName, StringUtils.StripInvalidCharactersFromLanguageName(serviceName), protocolName, virtualDirectoryName);
        }
    }
}
