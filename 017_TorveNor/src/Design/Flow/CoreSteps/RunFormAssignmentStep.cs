/*
 * Reopens, in the current user's session, the form behind an existing form assignment, then sends
 * that form's outcome back to the assignment's own waiting flow. Start reads the AssignmentId
 * input and looks up the assignment. It copies the saved form data, plus an "__assignmentId" pair,
 * into a new in-session form instruction and pushes that instruction onto this flow's tracking
 * data without finishing the step. When the form returns an outcome, HandleCustomOutcome resolves
 * the same assignment again and passes the outcome to the form service for the original form's
 * flow and step. It then completes this step with Done. A failure inside either method's try block
 * ends the step with the Error outcome, carrying the exception details.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    [AutoRegisterStep("Run Form Assignment", new string[] { "Forms [Interaction]" })]
    public class RunFormAssignmentStep : BaseFlowAwareStep, IDataConsumer, IAsyncStep, IDataProducer, IFlowEntity, IAsyncStepWithCustomOutcomeHandling
    {
        private Log log = new Log("RunFormAssignmentStep");
        // Error carries four string values whose names must match the keys that both catch blocks
        // fill in, or the mapped error data will not line up.
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                   new Mapping.OutcomeScenarioData("Done"),
                   new Mapping.OutcomeScenarioData("Error", new Mapping.DataDescription[] {
                       new Mapping.DataDescription(typeof(string), "ExceptionMessage"),
                       new Mapping.DataDescription(typeof(string), "ExceptionStack"),
                       new Mapping.DataDescription(typeof(string), "ExceptionType"),
                       new Mapping.DataDescription(typeof(string), "ExceptionFullTrace")
                   })
                };
            }
        }

        // Both Start and HandleCustomOutcome look this input up by the literal name AssignmentId,
        // so renaming it here breaks both lookups.
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] 
                {
                    new DataDescription(typeof(string), "AssignmentId", false, false, true)
                };
            }
        }

        public void Start(StepStartData data)
        {
            // Fetched outside the try block, so a failure here escapes Start instead of ending the
            // step with Error.
            var flowTrackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);

            try
            {
                // Resolve the assignment
                string assignmentId = data != null && data.Data != null && data.Data.ContainsKey("AssignmentId") ? (data.Data["AssignmentId"] as string) : null;
                // A missing, blank or non-string AssignmentId gives null here (the "as string"
                // cast yields null), which then fails the not-found check below.
                Assignment assignment = string.IsNullOrWhiteSpace(assignmentId) ? null : TorveNor.ServiceLayer.Utilities.EntityServiceHelper.GetByID<Assignment>(AssignmentService.Instance, UserContextHolder.GetCurrent(), assignmentId, false);
                if (assignment == null || string.IsNullOrWhiteSpace(assignment.FlowTrackingId))
                    throw new InvalidOperationException("Assignment not found or not linked to an executing flow.");

                // Resolve the form instruction from the assignment handler
                var handler = assignment.Handler as FormAssignmentHandler;
                // Both casts use "as", so a handler that is not a form handler, or an instruction
                // of another type, leads to the "not linked to a form" error instead of an
                // InvalidCastException.
                BaseFormInSessionInstruction formInSessionInstruction = handler == null ? null : handler.Instruction as BaseFormInSessionInstruction;
                if (formInSessionInstruction == null) throw new InvalidOperationException("Assignment not linked to a form.");

                // Loads the data saved for the original form's flow and step. A null result
                // becomes an empty array, so the new form always receives at least the
                // __assignmentId pair. Example: two stored pairs give an array of three.
                var formData = ((FormService.Instance.GetFormData(UserContextHolder.GetCurrent(), formInSessionInstruction.FlowTrackingId, formInSessionInstruction.StepTrackingId)) ?? new ServiceLayer.Services.ContextData.DataPair[] { })
                        .Concat(new ServiceLayer.Services.ContextData.DataPair[] {
                            new TorveNor.ServiceLayer.Services.ContextData.DataPair("__assignmentId", assignmentId)
                        }).ToArray();

                // This check runs after the lookups, so a background flow with a bad assignment
                // reports the assignment error first.
                if (FlowEngine.GetEngine(data.FlowTrackingID).RunningMode == FlowRunningMode.InBackground)
                    throw new Exception("Cannot run form 'In Session' when flow is running on the background.");

                log.LogDebug(null, "creating next form instruction for form '{0}'", formInSessionInstruction.FormID);

                //run the form class In Session 
                var nextFormInSessionInstruction = new NextFormInSessionInstruction(data.FlowTrackingID, data.StepTrackingID, formInSessionInstruction.FormID,
                    formData
                    )
                {
                    FlowId = this.Flow.Id,
                    StepId = this.FlowStep.Id,
                    StepName = this.FlowStep.Name
                };

                //set some of the instruction property based on the original one in the parent one
                nextFormInSessionInstruction.OverrideFormTitle = formInSessionInstruction.OverrideFormTitle;
                nextFormInSessionInstruction.FormTitle = formInSessionInstruction.FormTitle;

                // These assignments copy the window and sub-dialog size, position and resize
                // settings, so the reopened form is shown the same way the original one was.
                nextFormInSessionInstruction.SizeTypeInOwnWindow = formInSessionInstruction.SizeTypeInOwnWindow;
                nextFormInSessionInstruction.SizeTypeInSubDialog = formInSessionInstruction.SizeTypeInSubDialog;
                nextFormInSessionInstruction.SubDialogWidth = formInSessionInstruction.SubDialogWidth;
                nextFormInSessionInstruction.SubDialogHeight = formInSessionInstruction.SubDialogHeight;
                nextFormInSessionInstruction.OwnWindowWidth = formInSessionInstruction.OwnWindowWidth;
                nextFormInSessionInstruction.OwnWindowHeight = formInSessionInstruction.OwnWindowHeight;
                nextFormInSessionInstruction.OwnWindowSetSizeOnlyIfNotSpecified = formInSessionInstruction.OwnWindowSetSizeOnlyIfNotSpecified;
                nextFormInSessionInstruction.SubDialogSetSizeOnlyIfNotSpecified = formInSessionInstruction.SubDialogSetSizeOnlyIfNotSpecified;
                nextFormInSessionInstruction.DoNotAllowResize = formInSessionInstruction.DoNotAllowResize;
                nextFormInSessionInstruction.SubDialogPositionType = formInSessionInstruction.SubDialogPositionType;

                log.LogDebug(null, "pushing next form instruction for form '{0}'", formInSessionInstruction.FormID);

                //handle the instruction
                flowTrackingData.PushInstruction(nextFormInSessionInstruction, false);
            }
            catch (Exception exception)
            {
                // Only the error path calls Done. On success Start returns with the step still
                // open, and it stays open until HandleCustomOutcome completes it.
                var returnValue = new ResultData("Error");

                returnValue["ExceptionMessage"] = exception.Message;
                returnValue["ExceptionStack"] = exception.StackTrace;
                returnValue["ExceptionType"] = exception.GetType().Name;
                returnValue["ExceptionFullTrace"] = exception.ToString();

                FlowEngine.GetEngine(data.FlowTrackingID).Done(data.FlowTrackingID, data.StepTrackingID, new ResultData[] { returnValue });
            }
        }

        // Called with the outcome the in-session form produced. It repeats Start's lookup because
        // this class keeps no assignment state between the two calls.
        public void HandleCustomOutcome(RunningStepData runData, string resultName, ServiceLayer.Services.ContextData.DataPair[] resultData)
        {
            try
            {
                // Resolve the assignment from the same AssignmentId provided on step start
                var startData = runData.StepStartData ?? new ServiceLayer.Services.ContextData.DataPair[] { };
                // AssignmentId comes from the step's start data, not from resultData. A missing
                // pair gives null through ?. and fails the not-found check, while a non-string
                // value makes the cast throw, which the catch turns into Error.
                string assignmentId = (string)startData.FirstOrDefault(dp => dp.Name == "AssignmentId")?.OutputValue;
                Assignment assignment = string.IsNullOrWhiteSpace(assignmentId) ? null : TorveNor.ServiceLayer.Utilities.EntityServiceHelper.GetByID<Assignment>(AssignmentService.Instance, UserContextHolder.GetCurrent(), assignmentId, false);
                if (assignment == null || string.IsNullOrWhiteSpace(assignment.FlowTrackingId))
                    throw new InvalidOperationException("Assignment not found or not linked to an executing flow.");

                var handler = assignment.Handler as FormAssignmentHandler;
                BaseFormInSessionInstruction formInSessionInstruction = handler == null ? null : handler.Instruction as BaseFormInSessionInstruction;
                if (formInSessionInstruction == null) throw new InvalidOperationException("Assignment not linked to a form.");

                // Advance the specific waiting assignment on the correct flow/step
                FormService.Instance.ProcessForm(UserContextHolder.GetCurrent(), formInSessionInstruction.FlowTrackingId, formInSessionInstruction.StepTrackingId, resultName, resultData);

                // Done is reported only after ProcessForm returns. If ProcessForm throws, the
                // catch reports Error instead.
                var done = new ResultData("Done");
                FlowEngine.GetEngine(runData.FlowTrackingId).Done(runData.FlowTrackingId, runData.StepTrackingId, new ResultData[] { done });
            }
            catch (Exception exception)
            {
                // Builds the same four-value error payload as Start, keyed to match the Error
                // outcome's data descriptions.
                var returnValue = new ResultData("Error");
                returnValue["ExceptionMessage"] = exception.Message;
                returnValue["ExceptionStack"] = exception.StackTrace;
                returnValue["ExceptionType"] = exception.GetType().Name;
                returnValue["ExceptionFullTrace"] = exception.ToString();

                FlowEngine.GetEngine(runData.FlowTrackingId).Done(runData.FlowTrackingId, runData.StepTrackingId, new ResultData[] { returnValue });
            }
        }
    }
}
