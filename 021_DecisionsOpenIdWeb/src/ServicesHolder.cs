/*
 * Supplies a lazily created, process-wide OpenID service client and local machine user context,
 * plus shortcuts into the server configuration for multi-instance checks.
 */
using TorveNor.ServiceLayer.Utilities;
using Decisions.OpenId.Service;
using ZalvoVia.Host.ServerConfiguration;

namespace Decisions.OpenId.Web
{
    internal class ServicesHolder
    {
        private static OpenIdSsoServiceClient openIdSsoService;
        internal static OpenIdSsoServiceClient OpenIdSsoService => openIdSsoService ?? (openIdSsoService = new OpenIdSsoServiceClient());
        private static LocalMachineUserContext localUserContext;
        internal static LocalMachineUserContext LocalUserContext => 
            localUserContext ?? (localUserContext = new LocalMachineUserContext());

        /// <summary>
        /// Each call goes through ServerConfigurationClient.GetServerConfiguration, so
        /// IsMultiInstances and GetDefaultInstanceName read whatever it returns at call time.
        /// </summary>
        internal static ServerConfiguration GetCachedServerConfiguration()
        {
            return ServerConfigurationClient.GetServerConfiguration();
        }

        internal static bool IsMultiInstances()
        {
            return GetCachedServerConfiguration().IsMultiInstances;
        }

        internal static string GetDefaultInstanceName()
        {
            return GetCachedServerConfiguration().DefaultInstanceName;
        }
    }
}
