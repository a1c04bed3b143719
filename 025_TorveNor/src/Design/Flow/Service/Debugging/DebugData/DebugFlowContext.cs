using System;
using TorveNor.Design.Flow.CoreSteps.Connector;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Debug context for a flow.
    /// </summary>
    public class DebugFlowContext : IDisposable
    {
        /// <summary>
        /// Create new context
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <returns></returns>
        public static DebugFlowContext CreateDebugContext(string flowTrackingId)
        {
                // Always returns null, so callers must accept a null context (a using block on
                // null is legal).
                return null;
        }

        /// <summary>
        /// Creates Debug context
        /// </summary>
        /// <param name="flowTrackingId"></param>
        public DebugFlowContext(string flowTrackingId)
        {
        }

        /// <summary>
        /// Ends this context.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
