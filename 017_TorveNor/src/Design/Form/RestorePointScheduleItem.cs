/*
 * Scheduled job that turns a paused form step into a restore point assignment for one account.
 * When run, it finds the running flow from the instruction's flow tracking id. It throws if that
 * engine is missing or if the instruction carries no step tracking id. It stops quietly if the
 * flow already has a result or the step can't be resolved. For assignment steps it creates the
 * assignment through the step, saves it, assigns it to the stored account, records its id in the
 * step's form wrapper custom data and stores the flow.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form
{
    [Writable]
    public class RestorePointScheduleItem : IScheduledItem
    {
        /// <summary>
        /// Kept as writable values so the job still has them when RunScheduledItem runs;
        /// assignmentExpiresOn may be null and is passed on unchanged.
        /// </summary>
        [WritableValue] private TimeSpan? assignmentExpiresOn;
        [WritableValue] private string accountId;
        [WritableValue] private FlowExecutionStateInstruction instruction;
        [WritableValue] private AutoExpireType autoExpireType;

        private Log log = new Log("Forms");

        public RestorePointScheduleItem()
        {
        }

        public RestorePointScheduleItem(FlowExecutionStateInstruction instruction, TimeSpan? assignmentExpiresOn, string accountId, AutoExpireType autoExpireType)
        {
            this.instruction = instruction;
            this.assignmentExpiresOn = assignmentExpiresOn;
            this.accountId = accountId;
            this.autoExpireType = autoExpireType;
        }

        public string ShortTypeName
        {
            get { return "Restore Point Job"; }
        }

        /// <summary>
        /// Returns true for every instance of this job.
        /// </summary>
        public bool IsHidden
        {
            get { return true; }
        }

        public void RunScheduledItem()
        {
            if (FlowEngine.GetEngine(instruction.FlowTrackingId, true) == null)
            {
                throw new LoggedException(string.Format("running flow with tracking Id = '{0}' was not found", instruction.FlowTrackingId ?? ""));
            }
            // A non-null Result on the top flow means the flow has already finished, so no
            // assignment is created.
            if(FlowEngine.GetEngine(instruction.FlowTrackingId, true).GetTopFlowTrackingData().Result != null)
            {
                return;
            }
            // The step tracking id is only reachable through IFormInstructionWithStepTrackingId,
            // so any other instruction type is rejected.
            IFormInstructionWithStepTrackingId instructionWithStepTrackingId = instruction as IFormInstructionWithStepTrackingId;
            if (instructionWithStepTrackingId == null)
            {
                throw new LoggedException("Instruction must be one with step tracking id");
            }

            // Missing tracking data, step run data or flow step ends the job without an error.
            AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(instructionWithStepTrackingId.FlowTrackingId);
            if (trackingData == null)
            {
                return;
            }
            RunningStepData stepData = trackingData.GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false);
            if (stepData == null)
            {
                return;
            }
            FlowStep step = stepData.GetFlowStep(false);
            if (step == null)
            {
                return;
            }
            // Steps that don't wrap a BaseAssignmentStep are skipped silently.
            if (step.WrappedStep is BaseAssignmentStep)
            {
                log.Debug("creating assignment");
                Assignment restorePointAssignment = (step.WrappedStep as BaseAssignmentStep).CreateRestorePointAssignment(instruction, assignmentExpiresOn, autoExpireType);

                log.Debug("saving assignment");
                AssignmentService.Instance.Save(UserContextHolder.GetCurrent(), restorePointAssignment);
                log.Debug("assigning to account '{0}'", accountId);
                // The saved assignment is linked by its AssignmentId to accountId, which is read
                // as an account id.
                AssignmentService.Instance.AddAssignmentForUser(
                    UserContextHolder.GetCurrent(),
                    restorePointAssignment.AssignmentId, accountId,
                    UserIdentifierType.AccountID);
                log.Debug("keeping assignmentId in step custom data for cleanup purposes");
                // The step's existing FormWrapperStepData is reused when present, otherwise a new
                // one is made; either way it records the AssignmentId for later cleanup.
                var customData = FlowEngine.GetEngine(instruction.FlowTrackingId, true)
                    .GetTrackingDataForFlowID(instruction.FlowTrackingId).GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false).GetStepCustomData<FormWrapperStepData>();
                if (customData == null)
                {
                    customData = new FormWrapperStepData();
                }
                customData.AssignmentId = restorePointAssignment.AssignmentId;

                RunningStepData currentStepData = FlowEngine.GetEngine(instruction.FlowTrackingId, true)
                    .GetTrackingDataForFlowID(instruction.FlowTrackingId).GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false);

                // JobScheduleId is copied only when the step already holds FormWrapperStepData; a
                // freshly made object keeps its default.
                if (currentStepData.GetStepCustomDataObject() is FormWrapperStepData)
                {
                    customData.JobScheduleId = stepData.GetStepCustomData<FormWrapperStepData>().JobScheduleId;
                }

                currentStepData.SetStepCustomData(customData);

                // Persists the flow so the updated custom data is kept.
                FlowEngine.GetEngine(instruction.FlowTrackingId, true).StoreFlow(true);
            }
        }
    }
}
