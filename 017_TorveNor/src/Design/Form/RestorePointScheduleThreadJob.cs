/*
 * Thread job that turns a paused form step into a restore point assignment for one account,
 * following the same checks and steps as the scheduled restore point item. It throws when the
 * flow's engine is missing or when the instruction has no step tracking id. It returns without
 * work when the flow already has a result, the step data or flow step is missing, or the step
 * doesn't wrap a BaseAssignmentStep. Otherwise it creates, saves and assigns the assignment,
 * records its id in the step's FormWrapperStepData and stores the flow.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form
{
    public class RestorePointScheduleThreadJob : IThreadJob
    {
        /// <summary>
        /// These fields carry no writable attributes and exist only in this instance.
        /// </summary>
        private TimeSpan? assignmentExpiresOn;
        private string accountId;
        private FlowExecutionStateInstruction instruction;
        private AutoExpireType autoExpireType;
        /// <summary>
        /// A new GUID string is made for each instance, so every job has its own Id.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        private Log log = new Log("Forms");

        /// <summary>
        /// Leaves all fields at their defaults.
        /// </summary>
        public RestorePointScheduleThreadJob()
        {
        }

        public RestorePointScheduleThreadJob(FlowExecutionStateInstruction instruction, TimeSpan? assignmentExpiresOn, string accountId, AutoExpireType autoExpireType)
        {
            this.instruction = instruction;
            this.assignmentExpiresOn = assignmentExpiresOn;
            this.accountId = accountId;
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
            // A top flow with a non-null Result is already finished and needs no assignment.
            if (FlowEngine.GetEngine(instruction.FlowTrackingId, true).GetTopFlowTrackingData().Result != null)
            {
                return;
            }
            IFormInstructionWithStepTrackingId instructionWithStepTrackingId = instruction as IFormInstructionWithStepTrackingId;
            if (instructionWithStepTrackingId == null)
            {
                throw new LoggedException("Instruction must be one with step tracking id");
            }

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
            // Non-assignment steps end the job silently.
            if (step.WrappedStep is BaseAssignmentStep)
            {
                log.Debug("creating assignment");
                Assignment restorePointAssignment = (step.WrappedStep as BaseAssignmentStep).CreateRestorePointAssignment(instruction, assignmentExpiresOn, autoExpireType);

                log.Debug("saving assignment");
                // The assignment is saved first, then linked by its AssignmentId to accountId as
                // an account id.
                AssignmentService.Instance.Save(UserContextHolder.GetCurrent(), restorePointAssignment);
                log.Debug("assigning to account '{0}'", accountId);
                AssignmentService.Instance.AddAssignmentForUser(
                    UserContextHolder.GetCurrent(),
                    restorePointAssignment.AssignmentId, accountId,
                    UserIdentifierType.AccountID);
                log.Debug("keeping assignmentId in step custom data for cleanup purposes");
                // Reuses the step's FormWrapperStepData when present, keeping its other values,
                // and records the new AssignmentId for later cleanup.
                var customData = FlowEngine.GetEngine(instruction.FlowTrackingId, true)
                    .GetTrackingDataForFlowID(instruction.FlowTrackingId).GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false).GetStepCustomData<FormWrapperStepData>();
                if (customData == null)
                {
                    customData = new FormWrapperStepData();
                }
                customData.AssignmentId = restorePointAssignment.AssignmentId;

                RunningStepData currentStepData = FlowEngine.GetEngine(instruction.FlowTrackingId, true)
                    .GetTrackingDataForFlowID(instruction.FlowTrackingId).GetFlowStepRunData(instructionWithStepTrackingId.StepTrackingId, false);

                // JobScheduleId is carried over only when the step already holds
                // FormWrapperStepData.
                if (currentStepData.GetStepCustomDataObject() is FormWrapperStepData)
                {
                    customData.JobScheduleId = stepData.GetStepCustomData<FormWrapperStepData>().JobScheduleId;
                }

                currentStepData.SetStepCustomData(customData);

                // Stores the flow so the changed custom data persists.
                FlowEngine.GetEngine(instruction.FlowTrackingId, true).StoreFlow(true);
            }
        }
    }
}
