/*
 * Thread job that creates a restore point assignment for a paused form step and gives it to one
 * account. It runs the same checks and steps as the restore point schedule thread job, but it can
 * only be built with all four values. It throws if the flow's engine is missing or the instruction
 * lacks a step tracking id. It returns quietly if the flow already has a result or the step can't
 * be resolved. For an assignment step it saves and assigns the new assignment, records its id in
 * the step's FormWrapperStepData and stores the flow.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form
{
    public class RestorePointThreadJob : IThreadJob
    {
        private TimeSpan? assignmentExpiresOn;
        private string accountId;
        private FlowExecutionStateInstruction instruction;
        private AutoExpireType autoExpireType;
        /// <summary>
        /// Each instance gets its own GUID string as its Id.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        private Log log = new Log("Forms");

        /// <summary>
        /// The only constructor, so every instance has its instruction, expiry, account and expiry
        /// type set.
        /// </summary>
        public RestorePointThreadJob(FlowExecutionStateInstruction instruction, TimeSpan? assignmentExpiresOn, string accountId, AutoExpireType autoExpireType)
        {
            this.assignmentExpiresOn = assignmentExpiresOn;
            this.accountId = accountId;
            this.instruction = instruction;
            this.autoExpireType = autoExpireType;
        }

        public string Id
        {
            get { return id; }
        }

        public void Run()
        {
            if (FlowEngine.GetEngine(instruction.FlowTrackingId, true) == null)
            {
                throw new LoggedException(string.Format("running flow with tracking Id = '{0}' was not found", instruction.FlowTrackingId ?? ""));
            }
            // A non-null Result on the top flow means it has finished, so the job does nothing.
            if (FlowEngine.GetEngine(instruction.FlowTrackingId, true).GetTopFlowTrackingData().Result != null)
            {
                return;
            }
            // Only instructions that carry a step tracking id can name the step to assign.
            IFormInstructionWithStepTrackingId instructionWithStepTrackingId = instruction as IFormInstructionWithStepTrackingId;
            if (instructionWithStepTrackingId == null)
            {
                throw new LoggedException("Instruction must be one with step tracking id");
            }

            // Missing tracking data, step run data or flow step ends the job with no error.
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
            // Only steps wrapping a BaseAssignmentStep produce an assignment; others are skipped.
            if (step.WrappedStep is BaseAssignmentStep)
            {
                log.Debug("creating assignment");
                Assignment restorePointAssignment = (step.WrappedStep as BaseAssignmentStep).CreateRestorePointAssignment(instruction, assignmentExpiresOn, autoExpireType);

                log.Debug("saving assignment");
                // Saved before being linked by AssignmentId to accountId as an account id.
                AssignmentService.Instance.Save(UserContextHolder.GetCurrent(), restorePointAssignment);
                log.Debug("assigning to account '{0}'", accountId);
                AssignmentService.Instance.AddAssignmentForUser(
                    UserContextHolder.GetCurrent(),
                    restorePointAssignment.AssignmentId, accountId,
                    UserIdentifierType.AccountID);
                log.Debug("keeping assignmentId in step custom data for cleanup purposes");
                // Keeps any existing FormWrapperStepData so its other values remain, and records
                // the new AssignmentId for later cleanup.
                var customData = FlowEngine.GetEngine(instruction.FlowTrackingId, true)
                    .GetTrackingDataForFlowID(instruction.FlowTrackingId).GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false).GetStepCustomData<FormWrapperStepData>();
                if (customData == null)
                {
                    customData = new FormWrapperStepData();
                }
                customData.AssignmentId = restorePointAssignment.AssignmentId;

                RunningStepData currentStepData = FlowEngine.GetEngine(instruction.FlowTrackingId, true)
                    .GetTrackingDataForFlowID(instruction.FlowTrackingId).GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false);

                // JobScheduleId is copied over only when the step already holds
                // FormWrapperStepData.
                if (currentStepData.GetStepCustomDataObject() is FormWrapperStepData)
                {
                    customData.JobScheduleId = stepData.GetStepCustomData<FormWrapperStepData>().JobScheduleId;
                }

                currentStepData.SetStepCustomData(customData);

                // Persists the flow with the updated step custom data.
                FlowEngine.GetEngine(instruction.FlowTrackingId, true).StoreFlow(true);
            }
        }
    }
}
