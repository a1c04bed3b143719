/*
 * Exception raised for a failure in a flow step. When it is built, it resolves the flow id and
 * name from the flow tracking data. When a step tracking id is given and run data exists for it,
 * it also resolves the step id, name and type. Its entity id combines the flow and step tracking
 * ids, and its entity type is found by name only when that id is non-empty. Its rich name is an
 * HTML table whose layout depends on whether a step tracking id is present, and RichName, when
 * set, replaces that table.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Embedded;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This exception is thrown when an exception happens when running a flow step.
    /// </summary>
    public class ErrorRunningFlowStep : Exception, IDescribedException
    {
        private readonly string _stepTrackingId;
        private readonly string _flowTrackingId;
        private readonly string _stepId;
        private readonly string _flowId;
        private readonly string _stepName;
        private readonly string _flowName;
        private readonly string _stepTypeName;
        private readonly string _exceptionMessage;
        /// <summary>
        /// The separate exceptionMessage is what the rich name shows; when it is null, message is
        /// used instead.
        /// </summary>
        public ErrorRunningFlowStep(string message, Exception innerException, string stepTrackingId, string flowTrackingId, string exceptionMessage)
            : base(message, innerException == null ? null : ExceptionUtilities.GetFirstNonReflectionException(innerException))
        {
            _stepTrackingId = stepTrackingId;
            _flowTrackingId = flowTrackingId;

            // The tracking data is looked up by id here, so its flow id and the flow's name are
            // fixed when the exception is created.
            var flowTrackingData = FlowEngine.GetFlowTrackingData(flowTrackingId);
            _flowId = flowTrackingData.FlowId;
            _flowName = flowTrackingData.GetFlow().Name;
            _exceptionMessage = exceptionMessage ?? message;
            // Step fields stay null when the step tracking id is null or empty, or when no run
            // data is found for it.
            if (!String.IsNullOrEmpty(stepTrackingId))
            {                
                var stepData = flowTrackingData.GetFlowStepRunData(stepTrackingId, false);
                if (stepData != null)
                {
                    _stepId = stepData.FlowStepId;
                    _stepName = stepData.GetFlowStep(false).Name;
                    _stepTypeName = stepData.GetFlowStep(false).FlowStepType;
                }
            }

        }

        public string StepTrackingId
        {
            get
            {
                return _stepTrackingId;
            }            
        }

        public string FlowTrackingId
        {
            get
            {
                return _flowTrackingId;
            }
        }

        public string StepId
        {
            get
            {
                return _stepId;
            }
        }

        public string FlowId
        {
            get
            {
                return _flowId;
            }
        }

        public string StepName
        {
            get
            {
                return _stepName;
            }
        }

        public string FlowName
        {
            get
            {
                return _flowName;
            }
        }

        public string RichName { get; set; }
        public string RichDescription { get; set; }

        public Type GetEntityType()
        {
            if (String.IsNullOrEmpty(GetEntityId())) return null; //not a Flow nor a step
            // No entity type is returned when GetEntityId yields null or empty.
            return TypeUtilities.FindTypeByFullName(typeof(ExceptionResultInstruction).Namespace + ".FlowStepErrorPlatformEntity", true);
        }

        /// <summary>
        /// Gives null when both tracking ids are empty, and the flow tracking id alone when only
        /// the step id is empty. Otherwise it joins both with a bar: flow F1 and step S7 give
        /// F1|S7, and an empty flow id with step S7 gives |S7.
        /// </summary>
        public string GetEntityId()
        {
            if (String.IsNullOrEmpty(FlowTrackingId) && String.IsNullOrEmpty(StepTrackingId)) return null;
            if (!String.IsNullOrEmpty(FlowTrackingId) && String.IsNullOrEmpty(StepTrackingId)) return FlowTrackingId;            
            return FlowTrackingId + "|" + StepTrackingId;
        }

        public string GetRichName()
        {
            string defaultRichName = null;
            //if the exception occured in the main flow EndFlow step
            if (String.IsNullOrEmpty(StepTrackingId))
            {
                // Without a step tracking id only the flow name and message are shown, using the
                // same layout as a flow-level error.
                defaultRichName = String.Format(
                    @"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{0}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{1}</td>
                    </tr>
                    </table>", FlowName, _exceptionMessage);
            }
            else
            {
                // With a step tracking id, the step name and type are added above the flow and
                // message rows; they render empty if the step could not be resolved.
                defaultRichName = String.Format(
                    @"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 5px; text-align: right; white-space: nowrap; width: 80px;"">Step Name:</td>
                    <td valign=""top"" style=""padding-top: 5px; padding-left: 5px; font-weight: bold;"">{0}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Step Type:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{1}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{2}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{3}</td>
                    </tr>
                    </table>", StepName, _stepTypeName, FlowName, _exceptionMessage);
            }
            return RichName ?? (defaultRichName);
        }

        public string GetRichDescription()
        {
            return RichDescription;
        }
    }
}
