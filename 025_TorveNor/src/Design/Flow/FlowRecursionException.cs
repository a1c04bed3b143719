using System;

namespace TorveNor.Design.Flow
{   
    /// <summary>
    /// Indicates that a flow exceeded the maximum number of allowed recursion steps.. 
    /// </summary>
    /// <remarks>Flows are restricted to a maximum number of levels in order to avoid as much as possible <xref href="System.StackOverflowException"/> which terminates the host process. 
    /// Use a flow loop instead of recursion to avoid this exception. <para>This class is thrown by flows during execution and therefore cannot be caught in flows by an associated exception handler.</para></remarks>
    public class FlowRecursionException : NonCatchableFlowException, TorveNor.Design.Flow.Service.Execution.IDescribedException
    {
        private readonly string _flowId;
        private readonly string _flowName;
        private readonly string _exceptionMessage;

        /// <summary>
        /// Default constructor for the <code>FlowRecursionException</code> class.
        /// </summary>
        public FlowRecursionException()
        {
        }

        /// <summary>    
        /// Constructor for the <code>FlowRecursionException</code> class.  
        /// </summary>  
        /// <param name="message" type="System.String">        
        /// An optional string containing the human readable description of the exception.      
        /// </param>
        /// <param name="flowId" type="System.String">      
        /// The identifier of the flow that caused the exception.      
        /// </param>
        public FlowRecursionException(string message, string flowId) : base(message) 
        {
            // The flow name is looked up once here so FlowName stays available after the flow is
            // gone; it stays null when the id is null or no flow is found.
            _exceptionMessage = message;
            _flowId = flowId;
            if (flowId != null) 
            {
                Flow flow = FlowEngine.GetFlow(flowId);
                if (flow != null) _flowName = flow.Name;
            }
        }

        /// <summary>   
        /// Constructor for the <code>FlowRecursionException</code> class.   
        /// </summary>   
        /// <param name="message" type="System.String">         
        /// An optional string containing the human readable description of the exception.       
        /// </param>
        /// <param name="innerException" type="System.Exception">       
        /// The inner exception that was caught by the flow that resulted in this exception. This allows the developer to determine what type of exception happened for non catchable flow execution exceptions.              
        /// </param>
        /// <param name="flowId" type="System.String">        
        /// The identifier of the flow that caused the exception.      
        /// </param>
        public FlowRecursionException(string message, Exception innerException, string flowId) : base(message, innerException) 
        {
            // Same lookup as the two-argument constructor, so FlowName is filled the same way
            // whether or not an inner exception is given.
            _exceptionMessage = message;
            _flowId = flowId;
            if (flowId != null) 
            {
                Flow flow = FlowEngine.GetFlow(flowId);
                if (flow != null) _flowName = flow.Name;
            }
        }

        /// <summary>
        /// Gets the unique identifier of the flow that caused this exception.
        /// </summary>
        public string FlowId 
        {
            get { return _flowId; }
        }

        /// <summary>
        /// Gets the name of the flow that caused this exception.
        /// </summary>
        public string FlowName 
        {
            get { return _flowName; }
        }

        public string RichName { get; set; }
        public string RichDescription { get; set; }

        /// <summary>
        /// Returns null when there is no flow id, so callers get no entity to link to; otherwise
        /// the type is found by a nested type name built from ExceptionResultInstruction.
        /// </summary>
        public Type GetEntityType() 
        {
            if (String.IsNullOrEmpty(GetEntityId()))
                return null;

            // The type is located by full name rather than referenced directly, so a rename of the
            // nested FlowErrorPlatformEntity type breaks this lookup at run time, not at compile
            // time.
            return
                TorveNor.Utilities.TypeUtilities.FindTypeByFullName(
                    typeof(TorveNor.Design.Flow.Service.Execution.ExceptionResultInstruction).FullName + ".FlowErrorPlatformEntity", true);
        }

        public string GetEntityId()
        {
            return FlowId;
        }

        /// <summary>
        /// A RichName set by the caller always wins over the built table; FlowName or the message
        /// may be null and then render as empty cells.
        /// </summary>
        public string GetRichName()
        {
            var defaultString = String.Format(@"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{0}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{1}</td>
                    </tr>
                    </table>", FlowName, _exceptionMessage);
            return RichName ?? defaultString;
        }

        public string GetRichDescription()
        {
            return RichDescription;
        }
    }
}
