/*
 * Represents an error in a running flow step as a platform entity and builds the recovery actions
 * offered for it from the flow's tracking data. GetEntityActions adds an edit action for studio
 * users who can edit the flow's folder. It then scans the executed steps of the top-level flow,
 * newest first, for the latest form step and the latest form step that makes an assignment. Which
 * of these exist decides the action set. The actions capture those steps in closures and act only
 * when chosen; CreateRestoreAssignment backs the "later" actions by restarting a form in the
 * background and parking it as an assignment.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Execution
{
    public class FlowStepErrorPlatformEntity : IPlatformEntity
    {

        private string flowTrackingId;
        /// <summary>
        /// May be null when the entity id held no second part.
        /// </summary>
        private string stepTrackingId;

      

        public FlowStepErrorPlatformEntity(string flowTrackingId, string stepTrackingId)
        {
            this.flowTrackingId = flowTrackingId;
            this.stepTrackingId = stepTrackingId;
        }


        public string GetEntityShortName()
        {
            return "";
        }

        public string GetEntityDescription()
        {
            return "";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            List<BaseActionType> returnValue = new List<BaseActionType>();
            // A null result leaves only the edit check false and skips every recovery action, so
            // the array can be empty.
            var trackingData = FlowEngine.GetFlowTrackingData(flowTrackingId);

            if (userContext.StudioPortal && trackingData != null && trackingData.GetFlow() != null && trackingData.GetFlow().Source != null)
      {
                ElementRegistration flow = trackingData.GetFlow().Source;
                if (flow != null && !string.IsNullOrEmpty(flow.EntityFolderID) && FolderService.Instance.VerifyIHavePermissionToFolder(userContext, flow.EntityFolderID, FolderPermission.CanEdit))
                {
                    returnValue.Add(new EditFlowAction(flow.ComponentRegistrationId));
                }
            }

            if (trackingData != null)
            {
                RunningStepData lastFormStep = null, lastAssignedFormStep = null;
                // Steps and storage ids come from the top-level tracking data, so the actions act
                // on the outermost flow.
                var trackingDataTop = trackingData.GetTopTrackingData();
                var steps = trackingDataTop.GetAllExecutedSteps();
                // Reversed so the first match is the most recent step. For executed steps [A form,
                // B assigned form, C form], the order becomes C, B, A, giving lastFormStep = C and
                // lastAssignedFormStep = B.
                Array.Reverse(steps);
                foreach (var step in steps)
                {
                    if (step.GetFlowStep(false) != null && step.GetFlowStep(false).WrappedStep is BaseFormStep)
                    {
                        // Only the first match is kept, so older form steps never replace the
                        // latest one.
                        if (lastFormStep == null)
                        {
                            lastFormStep = step;
                        }
                        // An assigned form is a form step whose FormAssignmentType makes an
                        // assignment (ShowAssignments); lastFormStep and lastAssignedFormStep can
                        // be the same step.
                        if (lastAssignedFormStep == null && step.GetFlowStep(false).WrappedStep is BaseFormStep && (step.GetFlowStep(false).WrappedStep as BaseFormStep).ShowAssignments)
                        {
                            lastAssignedFormStep = step;
                        }
                    }
                }

                //Inline flow (no form was used).
                if (lastFormStep == null)
                {
                    // In this branch Discard and Close both clear the stored flow state.
                    returnValue.Add(new SimpleAction("Discard", null, delegate () {
                  
                        FlowEngine.ClearStorage(trackingDataTop.FullFlowTrackingID, false);
                        
                    }) { Category = "Actions" });

                    // Storage is cleared before the new start, which reuses the flow definition
                    // and its last stored state data.
                    returnValue.Add(new SimpleAction("Retry Flow", null, delegate () {
                        Flow flow = trackingDataTop.GetFlow();
                        FlowEngine.ClearStorage(trackingDataTop.FullFlowTrackingID, false);
                        FlowEngine.Start(flow, trackingDataTop.LastFlowStateData);
                    }) { Category = "Actions" });

                    returnValue.Add(new SimpleAction("Close", null, delegate () {
                        FlowEngine.ClearStorage(trackingDataTop.FullFlowTrackingID, false);
                       
                    }));

                }
                else if (lastAssignedFormStep != null)
        {


                    // The steps differ when a later form without an assignment ran after the
                    // assigned form.
                    if (lastFormStep != lastAssignedFormStep)
                    {
                        // Deletes any assignment recorded for the latest form step in this flow,
                        // restarts at the assigned form, then stores the top-level engine with the
                        // flag set to true.
                        returnValue.Add(new SimpleAction("Rollback To Last Assignment", null, delegate () {
                            //Clear the pending assignment if one
                            var assignment = new ORM<Assignment>().Fetch(new WhereCondition[] { new FieldWhereCondition("step_tracking_id", QueryMatchType.Equals, lastFormStep.StepTrackingId),
                                new FieldWhereCondition("flow_tracking_id", QueryMatchType.Equals, trackingDataTop.FullFlowTrackingID) }).FirstOrDefault();
                            if (assignment != null)
                            {
                                assignment.Delete();
                            }
                            FlowEngine.RestartAtStep(lastAssignedFormStep.FlowTrackingId, lastAssignedFormStep.StepTrackingId);
                            FlowEngine engine = FlowEngine.GetEngine(trackingDataTop.FullFlowTrackingID);
                            engine.StoreFlow(true);
                        }) { Category = "Try Again" });
                        // Restarts at the latest form.
                        returnValue.Add(new SimpleAction("Retry Last Form", null, delegate () {
                            FlowEngine.RestartAtStep(lastFormStep.FlowTrackingId, lastFormStep.StepTrackingId);
                        })
                        { Category = "Try Again" });
                        // Restarts at the assigned form without deleting the latest form's pending
                        // assignment.
                        returnValue.Add(new SimpleAction("Retry Assigned Form", null, delegate () {
                            FlowEngine.RestartAtStep(lastAssignedFormStep.FlowTrackingId, lastAssignedFormStep.StepTrackingId);
                        }) { Category = "Try Again" });
                        // Defers the retry by parking the latest form as a restore assignment.
                        returnValue.Add(new SimpleAction("Retry Last Form Later", null, delegate () {
                            CreateRestoreAssignment(lastFormStep);
                        })
                        { Category = "Try Again" });
                    }
                    else
                    {

                        // When the latest form is itself the assigned one, rollback clears the
                        // engine instead of restarting at a step.
                        returnValue.Add(new SimpleAction("Rollback To Last Assignment", null, delegate () {
                            FlowEngine.ClearEngine(trackingDataTop.FullFlowTrackingID);
                        })
                        { Category = "Try Again" });

                        returnValue.Add(new SimpleAction("Redo Form", null, delegate () {
                            FlowEngine.RestartAtStep(lastFormStep.FlowTrackingId, lastFormStep.StepTrackingId);
                        })
                        { Category = "Try Again" });
                    }

                    // Leaves the flow state untouched; unlike the other Close actions it sets
                    // Order to 100.
                    returnValue.Add(new SimpleAction("Close", null, delegate () {
                      
                    }) { Order = 100 });
                }
                else
                {
                    // Reached when forms ran but none made an assignment.
                    returnValue.Add(new SimpleAction("Close", null, delegate () {
                        FlowEngine.ClearStorage(trackingDataTop.FullFlowTrackingID, false);
                    }));
                    returnValue.Add(new SimpleAction("Retry Flow", null, delegate () {
                        Flow flow = trackingDataTop.GetFlow();
                        FlowEngine.ClearStorage(trackingDataTop.FullFlowTrackingID, false);
                        FlowEngine.Start(flow, trackingDataTop.LastFlowStateData);
                    })
                    { Category = "Try Again" });
                    returnValue.Add(new SimpleAction("Retry Last Form", null, delegate () {
                        FlowEngine.RestartAtStep(lastFormStep.FlowTrackingId, lastFormStep.StepTrackingId);
                    })
                    { Category = "Try Again" });
                    returnValue.Add(new SimpleAction("Retry Later", null, delegate () {
                        CreateRestoreAssignment(lastFormStep);
                    })
                    { Category = "Try Again" });


                }

            }

            return returnValue.ToArray();
        }



        /// <summary>
        /// Restarts the flow at the given form step in background mode and stores the result as an
        /// assignment for the root user's account. The previous background flag is restored in
        /// finally, even when a step throws.
        /// </summary>
        static void CreateRestoreAssignment(RunningStepData formStep)
        {
            bool initial = InstructionStack.IsBackground;
            try
            {
                InstructionStack.IsBackground = true;
                // The result is cast to a form-in-session instruction. Its flow, step and form ids
                // seed RunFlowWithFormInstruction, and CopyProperties copies its remaining
                // properties across.
                var instruction = FlowEngine.RestartAtStep(formStep.FlowTrackingId, formStep.StepTrackingId, null, false, false, true) as BaseFormInSessionInstruction;
                var runFlow = new RunFlowWithFormInstruction(instruction.FlowTrackingId, instruction.StepTrackingId, instruction.FormID);
                DataUtilities.CopyProperties(instruction, runFlow, false, false, new Dictionary<string, string>());
                // Requires the step to be a BaseAssignmentStep. The assignment expires after seven
                // days or when the flow ends.
                var assignment = (formStep.GetFlowStep(false).WrappedStep as BaseAssignmentStep).CreateRestorePointAssignment(runFlow, TimeSpan.FromDays(7), AutoExpireType.EndFlow);
                assignment.Store();
                AssignmentService.Instance.AddAssignmentForUser(UserContextHolder.GetRootUserContext(), assignment.AssignmentId, UserContextHolder.GetRootUserContext().GetAccount().AccountID, UserIdentifierType.AccountID);
                FlowEngine engine = FlowEngine.GetEngine(formStep.FlowTrackingId);
                // The engine is looked up by the step's own flow tracking id, which may be a
                // nested flow.
                engine.StoreFlow(true);
                // The popup text matches the seven-day expiry and links to the new assignment.
                NotificationService.Instance.SendPopupNotificationToAccount(UserContextHolder.GetRootUserContext(), UserContextHolder.GetRootUserContext().GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Form: " + formStep.GetFlowStep(false).Name, "Available in task list for 7 days") { ActionEntities = new[] { new Report.EntityReportAction(typeof(Assignment), assignment.AssignmentId) } });

            } finally
            {
                InstructionStack.IsBackground = initial;
            }
        }

        

    }
}
