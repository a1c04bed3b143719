/*
 * Builds the flow editor's hint list from a FlowHintContext, whose session id yields both the flow
 * and its validation issues. General editor hints come first, then per-step hints chosen by
 * outcome paths, validation state and wrapped step type, then two action-menu hints on randomly
 * picked steps. Hints whose HintID HintsSettings reports hidden are dropped before the array is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Hints.Shared;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Hints.Flow
{
    public class DefaultFlowHintFactory : IHintFactory
    {
        public bool ExpectMoreHints => true;
        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            var hints = new List<AbstractHintData>();

            // Any other context type, including null, throws InvalidOperationException rather than
            // yielding an empty list.
            FlowHintContext hintContext = applicationContext as FlowHintContext;
            if (hintContext == null)
                throw new InvalidOperationException("Wrong hint context type.");

            // Flow is looked up from the session on this read and is null for a blank session id,
            // which the step loop would dereference, so a resolvable session is a precondition.
            TorveNor.Design.Flow.Flow flow = hintContext.Flow;

            var issues = FlowEditService.Instance.GetValidationIssues(userContext, hintContext.FlowSessionId);
            // A null issue array counts as empty and null entries are skipped; e.g. Warning plus
            // null gives true, Warning plus Fatal gives false.
            bool flowHasNoFatalIssues = (issues ?? new ValidationIssue[0]).FirstOrDefault(issue => issue != null && issue.Level == BreakLevel.Fatal) == null;
            // Only the debug hint depends on the flag; the toolbox, explorer and property-area
            // hints below are added for every flow.
            if (flowHasNoFatalIssues)
                            hints.Add(new DebugHintData("Run your flow to test\u00A0it in the process simulator.") { HintOrder = 40 });
                        hints.Add(new ToolboxHintData("Add new steps from the toolbox by dragging them over.") { HintOrder = 40 });
                        hints.Add(new ExplorerHintData("View all items in flow.") { HintOrder = 45 });
                        hints.Add(new PropertyAreaHintData("Configure detailed properties for the selected step.") { HintOrder = 40 });
            foreach (FlowStep step in flow.Steps ?? new FlowStep[0])
            {
                // Null arrays count as zero on both sides; two outcome scenarios with one outbound
                // connection gets the paths hint, two with two gets none.
                if ((step.OutcomeScenarios ?? new OutcomeScenarioData[0]).Length != (flow.GetOutboundConnectionsFromStep(step) ?? new StepConnection[0]).Length)
                                    hints.Add(new FlowStepPathsHintData() { HintID = "FLOW.STEP.PATH", Hint = "Select a step to find the outcome \"paths\" for this step!", HintOrder = 10, FlowStepId = step.Id });

                if (!step.GetValidationIssues().IsEmpty())
                                    hints.Add(new FlowStepValidationHintData() { HintID = "FLOW.STEP.VALIDATION", Hint = "Click here to find the reasons this step is not valid.", HintOrder = 50, FlowStepId = step.Id });

                // The else-if chain gives each step at most one wrapped-type branch, tested in
                // this order; these center hints leave HintOrder unset.
                if (step.WrappedStep is LinkedFlowStep)
                                    hints.Add(new FlowStepCenterHintData() { HintID = "FLOW.STEP.LINKED_FLOW", Hint = "Right click this step to edit the linked flow.", FlowStepId = step.Id });
                else if (step.WrappedStep is Design.Flow.CoreSteps.FormWrapperStep)
                {
                                    hints.Add(new FlowStepCenterHintData() { HintID = "FLOW.STEP.LINKED_FORM", Hint = "Your form can be edited from within the flow.", FlowStepId = step.Id });

                    FormWrapperStep wrappedStep = (Design.Flow.CoreSteps.FormWrapperStep)step.WrappedStep;
                    FormAssignmentType assignmentType = wrappedStep.FormAssignmentType;
                                    // Assigned forms get two more hints beyond the linked-form
                                    // one, all three sharing one HintID, so the final filter
                                    // judges them by the same ID.
                                    if (assignmentType != FormAssignmentType.InSession)
                {
                                        hints.Add(new FlowStepCenterHintData() { HintID = "FLOW.STEP.LINKED_FORM", Hint = "This form step is assigned, click on it to see the properties of who it is assigned to.", FlowStepId = step.Id });

                                        hints.Add(new FlowStepCenterHintData() { HintID = "FLOW.STEP.LINKED_FORM", Hint = "Assigned forms like this one can have deadlines. Look in the properties for \"timeout\" and \"escalation\" settings", FlowStepId = step.Id });
                }
                }
                else if (step.WrappedStep is StartStep)
                                    hints.Add(new FlowStepCenterHintData() { HintID = "FLOW.STEP.START", Hint = "Click the start step to setup Input Data this flow needs.", FlowStepId = step.Id });
                else if (step.WrappedStep is EndStep && ((EndStep)step.WrappedStep).InputData != null && ((EndStep)step.WrappedStep).InputData.Length != 0)
                                    hints.Add(new FlowStepCenterHintData() { HintID = "FLOW.STEP.END", Hint = "Set the output data for a flow by clicking on the end step.", FlowStepId = step.Id });
            }

            // random.Next needs a positive count; each call independently returns 0 to Length
            // minus 1, so with 3 steps both action hints may land on one step.
            if (flow.Steps != null && flow.Steps.Length != 0)
            {
                Random random = new Random();
                                hints.Add(new FlowStepActionButtonHintData() { HintID = "FLOW.STEP.ACTION", Hint = "Use this menu to perform common actions on this step.", HintOrder = 20, FlowStepId = flow.Steps[random.Next(flow.Steps.Length)].Id });

                                hints.Add(new FlowStepActionButtonHintData() { HintID = "FLOW.STEP.ACTION", Hint = "Mapping can be edited either in property grid or graphical mapping editor in action menu.", HintOrder = 30, FlowStepId = flow.Steps[random.Next(flow.Steps.Length)].Id });
            }
            // Hints built from text alone keep whatever HintID their constructors set.
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}
