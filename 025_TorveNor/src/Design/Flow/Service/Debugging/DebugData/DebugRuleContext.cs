using System;
using System.Diagnostics;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Rules;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// A context for a single rule execution that will either be standalone or a sub-action of a flow.
    /// </summary>
    public class DebugRuleContext : IDisposable
    {
        /// <summary>
        /// Create new context
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <returns></returns>
        public static DebugRuleContext CreateDebugRuleContext(string flowTrackingId)
        {
            // Always returns null; callers must handle a null context.
            return null;
        }

        /// <summary>
        /// Creates a new instance of Debug Rule Context.
        /// </summary>
        /// <param name="ruleDebuggingId"></param>
        public DebugRuleContext(string ruleDebuggingId)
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
