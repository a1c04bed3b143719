/*
 * Reacts to the expiry of a restore point assignment by resuming or ending the paused flow it
 * stands for. The flow and step tracking ids and the expiry mode are set at construction and
 * stored as writable values, so the handler keeps them until the assignment expires. Only
 * AssignmentExpired acts. It deletes the assignment, clears its id from the step's form wrapper
 * data, then either resumes the step by the timeout outcome or marks the top flow finished and
 * clears its storage. All other escalation callbacks do nothing, and no actions are offered.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form
{
    [Writable]
    internal class RestorePointAssignmentEscalationHandler : BaseAssignmentEscalationHandler
    {
        [WritableValue]
        private string flowTrackingId;
        [WritableValue]
        private string stepTrackingId;
        [WritableValue]
        private AutoExpireType autoExpireType;

        private Log log = new Log("Forms");

        /// <summary>
        /// Leaves both ids null and autoExpireType at the enum's default value.
        /// </summary>
        public RestorePointAssignmentEscalationHandler()
        {
        }

        /// <summary>
        /// Captures which flow and step to resume and what to do when the assignment expires.
        /// </summary>
        public RestorePointAssignmentEscalationHandler(string flowTrackingId, string stepTrackingId, AutoExpireType autoExpireType)
        {

            this.flowTrackingId = flowTrackingId;
            this.stepTrackingId = stepTrackingId;
            this.autoExpireType = autoExpireType;
        }

        public string FlowTrackingId
        {
            get { return flowTrackingId; }
        }

        /// <summary>
        /// Current, warn, late, escalate, complete and check events are all ignored; only expiry
        /// drives a restore point.
        /// </summary>
        public override void AssignmentCurrent(AbstractUserContext userContext, Assignment assignment)
        {
        }

        public override void AssignmentWarn(AbstractUserContext userContext, Assignment assignment)
        {
        }

        public override void AssignmentLate(AbstractUserContext userContext, Assignment assignment)
        {
        }


        // This will continue the flow after the assignment has reached its expiration time.
        public override void AssignmentExpired(AbstractUserContext userContext, Assignment assignment)
        {
            if (assignment == null)
            {
                throw new ArgumentNullException("assignment");
            }

            // The job gets triggered on state change.  So the job can be triggered 
            // multiple times, use the state to ensure this will not happen.
            if (assignment.IsCurrent || assignment.State == "Expired")
            {
                log.Debug("Restore point Assignment '{0}' for flow tracking '{1}' and step tracking '{2}' has Timedout. Continue running flow in background by timeout path '{3}'.",
                assignment.AssignmentId, flowTrackingId, stepTrackingId, "Auto Resume Timeout");
                // The assignment is removed before any flow lookup, so it is gone even when no
                // engine is found for the flow.
                AssignmentService.Instance.Delete(userContext, assignment.AssignmentId);
                FlowEngine flowEngine = FlowEngine.GetEngine(flowTrackingId, true);

                if (flowEngine != null)
                {
                    // Each null-conditional link yields null if the tracking data, step run data
                    // or custom data is missing. When the data is found, its AssignmentId is
                    // cleared because that assignment was just deleted.
                    FormWrapperStepData formWrapperStepData = flowEngine?.GetTrackingDataForFlowID(flowTrackingId)?.GetFlowStepRunData(stepTrackingId, false)?.GetStepCustomData<FormWrapperStepData>();
                    if (formWrapperStepData != null)
                    {
                        formWrapperStepData.AssignmentId = null;
                    }

                    // Any other expiry type leaves the flow untouched once the assignment is
                    // deleted.
                    switch (autoExpireType)
                    {
                        case AutoExpireType.FollowOutcomePath:
                            // Resumes the step in the background through the outcome named "Auto
                            // Resume Timeout", passing an empty data array.
                            FormService.ProcessStepInBackgroundAsync(userContext, flowTrackingId, stepTrackingId, "Auto Resume Timeout", new DataPair[0], null);
                            break;

                        case AutoExpireType.EndFlow:
                            // Only a persistent top flow gets its header set to 100 percent
                            // complete, status "Expired Assignment" and an end time, then stored
                            // with all tracking data.
                            if (flowEngine.GetTopFlowTrackingData().IsPersistent)
                            {
                                flowEngine.GetTopFlowTrackingData().PercentComplete = 100;
                                flowEngine.GetTopFlowTrackingData().Status = "Expired Assignment";
                                flowEngine.GetTopFlowTrackingData().StatusDescription = "Assignment " + assignment.EntityName;
                                flowEngine.GetTopFlowTrackingData().endTime = Utilities.DateUtilities.Now();
                                flowEngine.GetTopFlowTrackingData().StoreTrackingHeaderData(TrackingDataType.All);
                            }

                            // Storage for the top flow is cleared whether or not it was
                            // persistent.
                            FlowEngine.ClearStorage(flowEngine.GetTopFlowTrackingData().FullFlowTrackingID, true);
                            break;

                    }
                }
            }
        }

        public override void AssignmentEscalate(AbstractUserContext userContext, Assignment assignment)
        {
        }

        public override void AssignmentComplete(AbstractUserContext userContext, Assignment assignment)
        {
        }

        public override void AssignmentCheck(AbstractUserContext userContext, Assignment assignment)
        {
        }

        /// <summary>
        /// No actions are offered for this assignment, either when it is viewed or when it is
        /// created.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[0];
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[0];
        }
    }
}
