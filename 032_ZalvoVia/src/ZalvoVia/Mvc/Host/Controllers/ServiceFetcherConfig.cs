/*
 * Builds service fetcher URLs for a host from HTTP and HTTPS ports that are read lazily from
 * server configuration and cached in static fields. The URL methods read the port properties, so
 * the first URL build may query configuration or throw.
 */
using System;
using ZalvoVia.Security.ServerConfiguration;
using TorveNor;

namespace ZalvoVia.MVC.Host.Controllers
{
    /// <summary>
    /// This class implements the configuration required at the Backplane and Host layer
    /// for the host and port configured for the calls to the service fetcher.
    /// </summary>
    internal static class ServiceFetcherConfig
    {
        public static int HttpPort
        {
            get
            {
                if (!httpPort.HasValue)
                {
                    // If configuration has no port, the field stays null, so every later read
                    // queries configuration again before throwing.
                    httpPort = ServerConfigurationClient.GetServerConfiguration().HttpEndpointPort;
                }
                if (!httpPort.HasValue) throw new Exception("There is no ZALVOVEX Http Port specified in configuration.");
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
                if (!httpsPort.HasValue) throw new Exception("There is no ZALVOVEX Https Port specified in configuration.");
                return httpsPort.Value;
            }
        }

        public static string GetHttpFetcherURL(string host)
        {
            return $"http://{host}:{HttpPort}/Decisions/{ServiceClientFactory.InstanceName}/ServiceFetcher";
        }

        public static string GetHttpsFetcherURL(string host)
        {
            return $"https://{host}:{HttpsPort}/Decisions/{ServiceClientFactory.InstanceName}/ServiceFetcher";
        }

        private static Log log = new Log(typeof(ServiceFetcherConfig));

        /// <summary>
        /// Null means the port has not been found in configuration yet.
        /// </summary>
        private static int? httpPort;
        private static int? httpsPort;
    }
}
