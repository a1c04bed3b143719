/*
 * Builds a service's XML endpoint URL from this definition's host, port and security mode, plus
 * the current instance's app domain name and the configured virtual directory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using TorveNor;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [Serializable]
    [DataContract]
    public class XMLWebHttpEntpointDefinition : WebHTTPBindingEndPointDefinition
    {
        public override string GetUrl(string serviceName)
        {
            if (Settings.InstanceSettings == null) throw new Exception("there's no current instance.");
            if (String.IsNullOrEmpty(Settings.InstanceSettings.AppDomainName)) throw new Exception("InstanceSettings.AppDomainName cannot be null nor empty");

            string http = "http";
            if (SecurityMode == SecurityType.Transport) {
                http = "https";
            }

            string appDir = Settings.GetSettings().VirtualDirectoryName;
            // The slash is added only when a directory is set, which avoids a doubled slash.
            if (!String.IsNullOrEmpty(appDir)) appDir = "/" + appDir;

            return String.Format("{4}://{0}:{1}{5}/{2}/API/{3}/xml"
                , this.Host, this.Port, Settings.InstanceSettings.AppDomainName, StringUtils.StripInvalidCharactersFromLanguageName(serviceName, null, null), http, appDir);
        }
    }
}
