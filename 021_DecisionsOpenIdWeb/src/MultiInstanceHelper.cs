using System;
using ZalvoVia.Host.Code;

namespace Decisions.OpenId.Web
{
    /// <summary>
    /// Switches the shared web service client between hosted instances; callers must switch back
    /// after using the control instance.
    /// </summary>
    internal static class MultiInstanceHelper
    {
        /// <summary>
        /// Changes the web client to connect to the specified instance.
        /// </summary>
        /// <param name="instanceName">The name of the instance to connect to</param>
        internal static void ConnectToInstance(string instanceName)
        {
            // An empty name is rejected up front rather than passed to Setup.
            if (string.IsNullOrEmpty(instanceName)) throw new ArgumentNullException(nameof(instanceName));
            try
            {
                ServiceClientsAspNetHelper.Setup(instanceName);
            }
            catch (Exception e)
            {
                // Wraps setup failures so the log shows which instance could not be reached.
                throw new Exception(string.Format("Error connecting to instance {0}", instanceName), e);
            }
        }

        /// <summary>
        /// Changes the web client to connect to the control instance.
        /// </summary>
        internal static void ConnectToControlInstance()
        {
            ConnectToInstance(ServicesHolder.GetDefaultInstanceName());
        }
    }
}
