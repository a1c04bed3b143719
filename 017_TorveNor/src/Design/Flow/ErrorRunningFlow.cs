/*
 * Describes a failure while running a whole flow: it records the flow id, looks up the flow's name
 * once when the exception is built, and keeps the message. Through IDescribedException it reports
 * a platform entity type and id for the flow and renders an HTML summary for display.
 */
using System;
using System.Net;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Exeption raised by the flow-engine when a flow is run and exception occurs
    /// </summary>
    public class ErrorRunningFlow : Exception, IDescribedException
    {
        /// <summary>
        /// All three values are fixed in the constructor. The flow name is null whenever it could
        /// not be resolved.
        /// </summary>
        readonly string _flowId;
        readonly string _flowName;
        readonly string _exceptionMessage;

        public ErrorRunningFlow(string message, string flowId)
            : this(message, flowId, null)
        { }

        /// <summary>
        /// The inner exception is first passed through
        /// ExceptionUtilities.GetFirstNonReflectionException, so callers can hand over whatever
        /// they caught. A null inner exception stays null.
        /// </summary>
        public ErrorRunningFlow(string message, string flowId, Exception innerException)
            : base(message, innerException == null ? null : ExceptionUtilities.GetFirstNonReflectionException(innerException))
        {
            _flowId = flowId;
            _exceptionMessage = message;
            // With a null flowId no lookup is made, and FlowName stays null.
            if (flowId != null)
            {
                // The name is read from FlowEngine once, at construction. A flow that is not found
                // leaves FlowName null rather than throwing here.
                Flow flow = FlowEngine.GetFlow(flowId);

                if (flow != null)
                {
                    _flowName = flow.Name;
                }
            }
        }
        #region Non Strict Properties
        public string FlowId { get => _flowId; }
        public string FlowName { get => _flowName; }
        public string RichName { get; set; }
        public string RichDescription { get; set; }
        #endregion

        #region IDescribedException


        /// <summary>
        /// With no flow id this returns null, so consumers get no entity to link to.
        /// </summary>
        public Type GetEntityType()
        {
            if (string.IsNullOrEmpty(GetEntityId()))
            {
                return null;
            }
            // The entity type is resolved by full name at runtime, from the namespace of
            // ExceptionResultInstruction plus a fixed class name.
            return TypeUtilities.FindTypeByFullName(typeof(ExceptionResultInstruction).Namespace + ".FlowErrorPlatformEntity", true);
        }

        public string GetEntityId()
        {
            return FlowId;
        }

        public string GetRichName()
        {
            // Both values are HTML-encoded before they go into the markup. A null flow name
            // renders as an empty cell.
            string retString = $@"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{WebUtility.HtmlEncode(FlowName)}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{WebUtility.HtmlEncode(_exceptionMessage)}</td>
                    </tr>
                    </table>";
            // A RichName set by the caller replaces the generated table entirely.
            return RichName ?? retString;
        }

        public string GetRichDescription()
        {
            return RichDescription;
        }
        #endregion
    }
}
