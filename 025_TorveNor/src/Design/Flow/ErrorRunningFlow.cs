/*
 * Exception raised for a failed flow run that keeps the flow id and message and looks up the
 * flow's name once, at construction, through FlowEngine. Through IDescribedException it exposes
 * the flow id as its entity id and resolves an entity type only when that id is present. It
 * renders an HTML summary unless RichName overrides it.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Embedded;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This exception is thrown when an exception happens when running a flow and before any of its child flows start running.    
    /// </summary>
    public class ErrorRunningFlow : Exception, IDescribedException
    {
        private readonly string _flowId;
        private readonly string _flowName;                
        private readonly string _exceptionMessage;

        public ErrorRunningFlow(string message, string flowId)
            : this(message, flowId, null) { }

        /// <summary>
        /// A non-null inner exception is replaced by the first non-reflection exception found from
        /// it before it is passed to the base class.
        /// </summary>
        public ErrorRunningFlow(string message, string flowId, Exception innerException)
            : base(message, innerException == null ? null : ExceptionUtilities.GetFirstNonReflectionException(innerException))
        {
            _flowId = flowId;            
            _exceptionMessage = message;

            // The name stays null when no id is given or no flow is found for it, and the table
            // then shows an empty flow cell.
            if (flowId != null)
            {
                var flow = FlowEngine.GetFlow(flowId);
                if (flow != null)
                    this._flowName = flow.Name;

            }
        }

        public string FlowId
        {
            get
            {
                return _flowId;
            }
        }

        public string FlowName
        {
            get
            {
                return _flowName;
            }
        }

        //properties for overriding the name
        public string RichName { get; set; }
        public string RichDescription { get; set; }

        public Type GetEntityType()
        {
            // Returns null when there is no flow id; otherwise the entity type is found by full
            // name in the namespace of ExceptionResultInstruction.
            if (String.IsNullOrEmpty(GetEntityId())) return null; //not a Flow nor a step
            return TypeUtilities.FindTypeByFullName(typeof(ExceptionResultInstruction).Namespace + ".FlowErrorPlatformEntity", true);
        }

        public string GetEntityId()
        {            
            return FlowId;
        }

        public string GetRichName()
        {                        
            string defaultRichName = String.Format(@"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{0}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{1}</td>
                    </tr>
                    </table>", FlowName, _exceptionMessage);
            // A RichName set by the caller replaces the generated table.
            return RichName ?? (defaultRichName);
        }
        public string GetRichDescription()
        {
            return RichDescription; ;
        }
    }
}
