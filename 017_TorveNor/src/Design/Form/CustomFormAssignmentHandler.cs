/*
 * Concrete custom-form handler that takes every flow and step id from its stored
 * CustomFormInstruction. A current assignment gets one action that opens the instruction's
 * HandlerUrl. Administrators get a confirmable resend action, but only when the loaded form step
 * uses email handling. That action's delegate reads the running step's start data at the moment it
 * runs and passes it back to the step's HandleAssignmentViaEmail.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Flow.Service.Execution;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form
{
    [Writable]
    public class CustomFormAssignmentHandler : AbstractCustomFormAssignmentHandler
    {
        public const string CUSTOM_FORM_ASSIGNMENT_SHORT_NAME = "Custom Form Assignment";

        [WritableValue]
        CustomFormInstruction instruction;

        [WritableValue]
        string assignmentActionName;

        /// <summary>
        /// Offers no administration actions when the form step cannot be loaded. It offers the
        /// resend action only when email handling is not None.
        /// </summary>
        public override BaseActionType[] GetAdministrationActions(AbstractUserContext userContext, Assignment assignment)
        {
            List<BaseActionType> acts = new List<BaseActionType>();
            // The delegate captures this local, so it keeps the instruction that was current when
            // the actions were built.
            var newinstruction = instruction;


            var formStep = this.GetFormWrapperStep();
            if (formStep == null)
            {
                // When the step cannot be loaded, this returns an empty array rather than null.
                return new BaseActionType[] { };
            }

            if (formStep.EmailHandling != BaseAssignmentStep.EmailHandlingEnum.None)
            {
                acts.Add(new ConfirmAction("Resend Emails", "Manage Assignment", "Resend Assignment Email", "Do you want to resend the emails?", delegate ()
                {
                    // This runs later, when the action fires. At that point it fetches the running
                    // step data by the instruction's tracking ids.
                    RunningStepData runningStepData = FlowEngine.GetFlowTrackingData(newinstruction.FlowTrackingId).GetFlowStepRunData(newinstruction.StepTrackingId, false);
                    // Each start-data point is rebuilt as a name/OutputValue pair, so the step
                    // receives the same inputs and tracking ids it started with.
                    formStep.HandleAssignmentViaEmail(assignment, new StepStartData(runningStepData.StepStartData.Select(dp => new KeyValuePairDataStructure(dp.Name, dp.OutputValue)).ToArray(), newinstruction.FlowTrackingId, newinstruction.StepTrackingId));
                }
                                                              ));
            }


            return acts.ToArray();
        }        

        public override IFormInstructionWithStepTrackingId Instruction
        {
            get { return this.instruction; }
        }

        /// <summary>
        /// Leaves both fields unset. The id properties dereference instruction, so it must be
        /// assigned before any of them is read.
        /// </summary>
        public CustomFormAssignmentHandler()
        {
        }

        public CustomFormAssignmentHandler(CustomFormInstruction instruction, String  assignmentActionName)
        {
            // Only the instruction is mandatory. A null or empty action name falls back to a
            // default in GetAssignmentActions.
            if (instruction == null) throw new ArgumentNullException("instruction");

            this.assignmentActionName = assignmentActionName;
            this.instruction = instruction;
        }


        #region overrides       

        public override string FlowId
        {
            get { return this.instruction.FlowId; }
        }

        public override string StepId
        {
            get { return this.instruction.StepId; }
        }

        public override string FlowTrackingId
        {
            get { return this.instruction.FlowTrackingId; }
        }

        public override string StepTrackingId
        {
            get { return this.instruction.StepTrackingId; }

        }

        #endregion


        public override BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            // Assignments that are not current get no actions.
            if (assignment.IsCurrent)
            {
                List<BaseActionType> acts = new List<BaseActionType>();
                string actionName = assignmentActionName;
                if (string.IsNullOrEmpty(actionName))
                {
                    // The default label is used as both the action name and the action
                    // description.
                    actionName = "Fill Custom Form";
                }
                acts.Add(
                    new OpenUrlAction(actionName, actionName, null, instruction.HandlerUrl));
                return acts.ToArray();
            }
            else
            {
                return new BaseActionType[] { };
            }
        }

        public override string GetEntityShortName(Assignment assignment)
        {
            return CUSTOM_FORM_ASSIGNMENT_SHORT_NAME;
        }

    }
}
