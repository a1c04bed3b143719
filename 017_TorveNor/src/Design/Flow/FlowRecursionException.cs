using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Exception thrown when any Flow starts too many execution stacking. </summary>
    public class FlowRecursionException : NonCatchableFlowException, IDescribedException
    {

        /// <summary>
        /// Captured once at construction, so the name reflects the flow as it was when the
        /// exception was raised.
        /// </summary>
        private readonly string _flowId;
        private readonly string _flowName;
        private readonly string _exceptionMessage;

        /// <summary>
        /// Initializes a new instance of the FlowRecursionException class. </summary>
        public FlowRecursionException() { }

        /// <summary>
        /// Initializes a new instance of the FlowRecursionException class with the given message
        /// </summary>
        /// <param name="message"> Exception message</param>
        /// <param name="flowId">id of the flow when the exception is thrown</param>
        public FlowRecursionException(string message, string flowId) : base(message)
        {
            // Kept separately from Message so GetRichName can place the caller's text in the table
            // without any base-class additions.
            _exceptionMessage = message;
            _flowId = flowId;
            // A null flow id skips the lookup, leaving FlowName null and the table's flow cell
            // empty.
            if (flowId != null)
            {
                // The name is resolved eagerly because the exception may be shown after the flow
                // is gone; an unknown id also leaves the name null.
                Flow flow = FlowEngine.GetFlow(flowId);
		
                if (flow != null)
                {
                    _flowName = flow.Name;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the FlowRecursionException class with the given message
        /// </summary>
        /// <param name="message"> Error message displayed at the end exception message</param>
        /// <param name="innerException"> Exception that was thrown code work previously</param>
        /// <param name="flowId">id of the flow when the exception is thrown</param>
        public FlowRecursionException(string message, Exception innerException, string flowId) : base(message, innerException)
        {
            // Same capture and lookup as the two-argument constructor; keep both in step when
            // changing either.
            _exceptionMessage = message;
            _flowId = flowId;
            if (flowId != null)
            {
                Flow flow = FlowEngine.GetFlow(flowId);

                if (flow != null)
                {
                    _flowName = flow.Name;
                }
            }
        }

        /// <summary>
        /// Gets the id of flow which contain the exception
        /// </summary>
        public string FlowId => _flowId;

        /// <summary>
        /// Gets the name of flow containing exception
        /// </summary>
        public string FlowName => _flowName;

        /// <summary>
        /// Gets or sets the description in rich text format for showing on UI.
        /// </summary>
        public string RichName { get; set; }
        /// <summary>
        /// Gets or sets the description  in rich text format for showing on UI.
        /// </summary>
        public string RichDescription { get; set; }
        /// <inheritdoc />
        public Type GetEntityType()
        {
            // Without a flow id there is no entity to link to, so no type is reported.
            if (String.IsNullOrEmpty(GetEntityId()))
                return null;

            // The entity type is found by full name as a nested type of
            // ExceptionResultInstruction; this returns whatever the lookup yields, which may be
            // null.
            return TypeUtilities.FindTypeByFullName(typeof(ExceptionResultInstruction).FullName + ".FlowErrorPlatformEntity");
        }
        /// <inheritdoc />
        public string GetEntityId()
        {
            return this.FlowId;
        }
        /// <inheritdoc />
        public string GetRichName()
        {
            // The flow name and message are inserted as-is into HTML, so any markup they contain
            // is rendered rather than shown as text.
            string tableHtml = string.Format(@"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{0}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{1}</td>
                    </tr>
                    </table>",
                this.FlowName,
                this._exceptionMessage);
            // An explicitly set RichName replaces the generated table entirely.
            var result = RichName ?? tableHtml;
            return result;
        }

        /// <inheritdoc />
        public string GetRichDescription()
        {
            return RichDescription;
        }
    }
}
