/*
 * Points the shared ServiceClientFactory at the remote service endpoint for the current web
 * request. Service calls made through the factory then go over HTTP or HTTPS to a fetcher URL.
 * GetCurrentInstanceName works out which instance the request belongs to. Setup stores that name
 * and the request scheme on the factory; while the factory is not yet initialized, it also picks
 * TLS protocols, builds the fetcher URL and passes it on with the matching binding. Ports and the
 * virtual directory are read from server configuration once and kept in static fields shared by
 * all requests.
 */
using System;
using System.Web;
using System.Web.Mvc;
using TorveNor;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Utilities;
using ZalvoVia.Security;
using ZalvoVia.Security.ServerConfiguration;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class ServiceClientsAspNetHelper
    {
        private static readonly Log log = new Log(typeof (ServiceClientsAspNetHelper));
        /// <summary>
        /// Filled lazily by the HttpPort, HttpsPort and VirtualDirectory getters and never cleared
        /// here, not even by Reset, so configuration changes after the first read are not seen by
        /// this process.
        /// </summary>
        private static int? httpPort;
        private static int? httpsPort;
        private static string virtualDirectory;
        public static void Setup()
        {
            Setup(GetCurrentInstanceName());
        }
        /// <summary>
        /// Checks sources in this order: the instance on the signed-in DecisionsIdentity, the
        /// InstanceName query-string value, the InstanceName cookie, the name already on
        /// ServiceClientFactory, and finally the server's DefaultInstanceName. Without an
        /// HttpContext the first three steps are skipped.
        /// </summary>
        public static string GetCurrentInstanceName()
        {
            if (HttpContext.Current != null)
            {
                if (HttpContext.Current.User is DecisionsPrincipal id)
                {
                    DecisionsIdentity userIdentity = (DecisionsIdentity)id.Identity;
                    if (!string.IsNullOrEmpty(userIdentity.InstanceName))
                        return userIdentity.InstanceName;
                }

                string requestInstance = HttpContext.Current.Request.QueryString["InstanceName"];
                
                if(!string.IsNullOrEmpty(requestInstance))
                    return requestInstance; 

                HttpRequest request = HttpContext.Current.Request;
                HttpCookie instanceCookie = request.Cookies["InstanceName"];
                // An existing cookie is returned even if its value is empty, because only its
                // presence is checked.
                if (instanceCookie != null)
                {
                    return instanceCookie.Value;
                }
            }            
            if (!string.IsNullOrEmpty(ServiceClientFactory.InstanceName))
                return ServiceClientFactory.InstanceName;
            else
                return ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;
        }

        /// <summary>
        /// Needs a live request, since HttpContext.Current is dereferenced without a null check.
        /// </summary>
        public static string GetRequestScheme()
        {
            return HttpContext.Current.Request.Url.Scheme;
        }
        /// <summary>
        /// So this configures the Class mappings that will send off request to the API/ZALVOVEX.
        /// This means ServiceClientFactory.<a service type>.<do something>  will run requests against another service
        /// </summary>
        /// <param name="instanceName"></param>
        public static void Setup(string instanceName) 
        {
            // Outside a request there is no scheme to read, so the factory is left untouched.
            if(HttpContext.Current==null)
                return;

            if (String.IsNullOrEmpty(instanceName))
                instanceName = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;
            
            // Mode, instance name and scheme are overwritten on every call, but the endpoint below
            // is built only once. The fetcher URL therefore keeps the instance name and scheme of
            // the call that initialized the factory. InstanceName must be set before the URL
            // helpers run, because they read it back from the factory.
            ServiceClientFactory.Mode = FactoryMode.Remote;
            ServiceClientFactory.InstanceName = instanceName;
            ServiceClientFactory.Scheme = HttpContext.Current.Request.Url.Scheme;
            if (!ServiceClientFactory.Initialized)
            {
                string clientSecurityProtocols = ServerConfigurationClient.GetServerConfiguration().WebClientSecurityOption;
                // Only the exact value "Secure" changes the process-wide ServicePointManager
                // protocols; any other value leaves them as they are.
                if (clientSecurityProtocols == "Secure")
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls13;
                }
                string fetcherServiceURLFormat;
                BindingType bindingType;
                
                string host = ServerConfigurationClient.GetServerConfiguration().LocallyAddressableIISWebsiteIPOrDNSName;

                // Any scheme other than "http" or "https" throws before
                // ServiceClientFactory.Setup, so the factory stays uninitialized and the next call
                // tries again.
                if (ServiceClientFactory.Scheme == "http")
                {
                    fetcherServiceURLFormat = GetHttpFetcherURL(host);
                    bindingType = BindingType.WebHttp;
                    
                }
                else if (ServiceClientFactory.Scheme == "https")
                {
                    fetcherServiceURLFormat = GetHttpsFetcherURL(host);
                    bindingType = BindingType.WebHttps;

                }
                else
                    throw new NotSupportedException("not supported scheme " + ServiceClientFactory.Scheme);
                ServiceClientFactory.Setup(fetcherServiceURLFormat, bindingType);
            }
        }
        public static int HttpPort
        {
            get
            {
                // A null from configuration is not cached, so every access re-reads configuration
                // and then throws. A value, once read, is kept for the life of the process.
                if (!httpPort.HasValue)
                {
                    httpPort = ServerConfigurationClient.GetServerConfiguration().HttpEndpointPort;
                }
                if(!httpPort.HasValue)
                    throw new Exception("There is no ZALVOVEX Http Port specified in configuration.");
                return httpPort.Value;
            }
        }
        public static int HttpsPort
        {
            get
            {
                if (!httpsPort.HasValue)
                {
                    httpsPort = ServerConfigurationClient.GetServerConfiguration().HttpsEndpointPort;
                }
                if (!httpsPort.HasValue)
                    throw new Exception("There is no ZALVOVEX Https Port specified in configuration.");
                return httpsPort.Value;
            }

        }
        public static string VirtualDirectory
        {
            get
            {
                // Only null triggers a read. An empty string is cached and produces URLs with no
                // virtual-directory segment.
                if (virtualDirectory == null)
                {
                    virtualDirectory = ServerConfigurationClient.GetServerConfiguration().VirtualDirectory;
                }
                return virtualDirectory;
            }

        }
        public static string GetHttpFetcherURL(string host)
        {
            string virtualDir = VirtualDirectory;
            if (!string.IsNullOrEmpty(virtualDir))
                virtualDir = "/" + virtualDir;
            // The virtual directory ({3}) is placed before the escaped instance name ({2}). With
            // virtual directory "app" and instance "My Inst", the path after host and port is
            // /app/My%20Inst/API/ServiceFetcher; with no virtual directory it is
            // /My%20Inst/API/ServiceFetcher. A null instance name becomes an empty segment.
            return string.Format("http://{0}:{1}{3}/{2}/API/ServiceFetcher", host, HttpPort, Uri.EscapeDataString(ServiceClientFactory.InstanceName ?? string.Empty), virtualDir);
        }
        public static string GetHttpsFetcherURL(string host)
        {
            string virtualDir = VirtualDirectory;
            if (!string.IsNullOrEmpty(virtualDir))
                virtualDir = "/" + virtualDir;
            return string.Format("https://{0}:{1}{3}/{2}/API/ServiceFetcher", host, HttpsPort, Uri.EscapeDataString(ServiceClientFactory.InstanceName ?? string.Empty), virtualDir);
        }
        
        internal static void Reset()
        {
            // Instance name and scheme are nulled so GetCurrentInstanceName cannot fall back to
            // them; the cached ports and virtual directory survive.
            ServiceClientFactory.Reset();
            ServiceClientFactory.Mode  = FactoryMode.Remote;
            ServiceClientFactory.InstanceName = null;
            ServiceClientFactory.Scheme = null;
        }
    }
}
