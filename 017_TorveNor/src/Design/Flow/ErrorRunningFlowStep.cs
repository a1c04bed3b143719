/*
 * Describes a failure inside a running flow, tied to the flow's run-time tracking data and, where
 * given, to one step's run data. The constructor resolves the flow id, flow name and step details
 * from FlowEngine once, so later reads need no engine access. Through IDescribedException it
 * exposes an entity id built from the tracking ids and an HTML summary whose layout depends on
 * whether a step was involved.
 */
using System;
using System.Net;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Exeption raised by the flow-engine when a step is run and exception occurs
    /// </summary>
    public class ErrorRunningFlowStep : Exception, IDescribedException
    {
        /// <summary>
        /// Every field is set only in the constructor. The step fields stay null when no step
        /// tracking id is given or the step's run data is not found.
        /// </summary>
        readonly string _stepTrackingId;
        readonly string _flowTrackingId;
        readonly string _stepId;
        readonly string _flowId;
        readonly string _stepName;
        readonly string _flowName;
        readonly string _stepTypeName;
        readonly string _exceptionMessage;

        /// <summary>
        /// message is the exception's own message, while exceptionMessage, when not null, is the
        /// text shown in GetRichName. The inner exception is first passed through
        /// ExceptionUtilities.GetFirstNonReflectionException.
        /// </summary>
        public ErrorRunningFlowStep(string message, Exception innerException, string stepTrackingId, string flowTrackingId, string exceptionMessage)
            : base(message, innerException == null ? null : ExceptionUtilities.GetFirstNonReflectionException(innerException))
        {
            _stepTrackingId = stepTrackingId;
            _flowTrackingId = flowTrackingId;

            // The flow id and flow name come from the tracking data, not from a caller argument.
            // The tracking data must therefore be resolvable when the exception is built.
            AbstractFlowTrackingData fData = FlowEngine.GetFlowTrackingData(flowTrackingId);
            _flowId = fData.FlowId;
            _flowName = fData.GetFlow().Name;
            // The display message falls back to message when no separate exceptionMessage is
            // given.
            _exceptionMessage = exceptionMessage ?? message;

            // An empty or null step tracking id means the error belongs to the flow as a whole, so
            // no step lookup is made.
            if (!string.IsNullOrEmpty(stepTrackingId))
            {
                // The step's run data is looked up in the flow's tracking data. A null result
                // simply leaves the step fields unset.
                RunningStepData stepData = fData.GetFlowStepRunData(stepTrackingId, false);

                if (stepData != null)
                {
                    _stepId = stepData.FlowStepId;
                    // The step name and step type both come from the same step definition, read
                    // through GetFlowStep(false).
                    _stepName = stepData.GetFlowStep(false).Name;
                    _stepTypeName = stepData.GetFlowStep(false).FlowStepType;
                }
            }
        }
        #region Non Strict Properties
        public string StepTrackingId { get => _stepTrackingId; }
        public string FlowTrackingId { get => _flowTrackingId; }
        public string StepId { get => _stepId; }
        public string FlowId { get => _flowId; }
        public string StepName { get => _stepName; }
        public string FlowName { get => _flowName; }
        public string RichName { get; set; }
        public string RichDescription { get; set; }
        #endregion

        #region IDescribedException


        /// <summary>
        /// Returns null when GetEntityId gives nothing, that is, when both tracking ids are empty.
        /// Otherwise the type is resolved by full name at runtime.
        /// </summary>
        public Type GetEntityType()
        {
            if (string.IsNullOrEmpty(GetEntityId()))
            {
                return null;
            }
            return TypeUtilities.FindTypeByFullName(typeof(ExceptionResultInstruction).Namespace + ".FlowStepErrorPlatformEntity", true);
        }

        /// <summary>
        /// Builds the entity id from the tracking ids. For example, flow "f7" with no step gives
        /// "f7", and flow "f7" with step "s2" gives "f7|s2".
        /// </summary>
        public string GetEntityId()
        {
            if (string.IsNullOrEmpty(FlowTrackingId) && string.IsNullOrEmpty(StepTrackingId))
            {
                return null;
            }

            // A flow-only error uses the flow tracking id alone, with no separator.
            if (!string.IsNullOrEmpty(FlowTrackingId) && string.IsNullOrEmpty(StepTrackingId))
            {
                return FlowTrackingId;
            }
            return FlowTrackingId + "|" + StepTrackingId;
        }

        public string GetRichName()
        {
            string retString = null;
            string flowName = WebUtility.HtmlEncode(FlowName);
            string exceptionMessage = WebUtility.HtmlEncode(_exceptionMessage);
            // The layout is chosen by StepTrackingId alone. If a step id was given but its run
            // data was not found, the step rows are still shown, with empty cells.
            if (string.IsNullOrEmpty(StepTrackingId))
            {
                retString = $@"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"" class=""error-content-holder"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{flowName}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{exceptionMessage}</td>
                    </tr>
                    </table>";
            }
            else
            {
                // The step layout puts the step name and step type above the flow and message
                // rows. Every value is HTML-encoded before it is inserted.
                retString = $@"<table width=""100%"" border=""0"" cellspacing=""0"" cellpadding=""0"" class=""error-content-holder"">
                    <tr>
                    <td valign=""top"" style=""padding-top: 5px; text-align: right; white-space: nowrap; width: 80px;"">Step Name:</td>
                    <td valign=""top"" style=""padding-top: 5px; padding-left: 5px; font-weight: bold;"">{WebUtility.HtmlEncode(StepName)}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Step Type:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{WebUtility.HtmlEncode(_stepTypeName)}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Flow:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{flowName}</td>
                    </tr>
                    <tr>
                    <td valign=""top"" style=""padding-top: 10px; text-align: right; white-space: nowrap;"">Message:</td>
                    <td valign=""top"" style=""padding-top: 10px; padding-left: 5px; font-weight: bold;"">{exceptionMessage}</td>
                    </tr>
                    </table>";
            }

            // A RichName set by the caller overrides whichever table was built.
            return RichName ?? retString;
        }

        public string GetRichDescription()
        {
            return RichDescription;
        }
        #endregion
    }
}
