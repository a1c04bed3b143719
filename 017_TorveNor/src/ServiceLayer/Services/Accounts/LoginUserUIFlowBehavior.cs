/*
 * Defines the behavior for login flows that may show forms. Beyond the base checks, its validation
 * can change the flow itself. A flow of exactly two steps, with a start and an end step and
 * nothing leaving the start, gets an end form step wired between them. After that, if the flow has
 * an end step but no EndFormWithMessageStep, an issue is raised on the first end step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class LoginUserUIFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get { return "Login User UI Flow"; }
        }

        public override Boolean ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override Boolean IsUserSettable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Validation adds steps and connections to the passed flow, so calling it can change the
        /// flow it inspects.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            var issues = new List<ValidationIssue>(base.RunFlowValidation(flow));
            var endStepsOfFlow = flow.GetStepsOfType(typeof(EndStep));
            if (flow.Steps.Length == 2)
            {
                var startSteps = flow.GetStepsOfType(typeof(StartStep));
                // These early returns give back an empty array, so base issues gathered above are
                // not reported for such two-step flows.
                if (startSteps.Length == 0)
                {
                    return new ValidationIssue[0];
                }
                else if (endStepsOfFlow.Length == 0)
                {
                    return new ValidationIssue[0];
                }

                var outputsOfStartStep = flow.GetOutboundConnectionsFromStep(startSteps.FirstOrDefault());
                if (outputsOfStartStep.Length == 0)
                {
                    // The inserted form opens the portal in a new window. It sits at (200, 100)
                    // and links the start step's "done" output to the end step through its own
                    // "Done" output.
                    var endForm = new EndFormWithMessageStep();
					endForm.Options = CloseOptions.OpenPortalInNewWindow;
                    var endFormStep = new FlowStep(endForm) { X = 200, Y = 100 };
                    endFormStep.Name = "End Form";
                    flow.AddStep(endFormStep);
                    flow.AddStepConnection(startSteps.FirstOrDefault(), "done", 1, endFormStep, 3);
                    flow.AddStepConnection(endFormStep, "Done", 2, endStepsOfFlow.FirstOrDefault(), 0);
                }
            }

            // This check runs after any insertion above, so a freshly wired two-step flow raises
            // no issue here.
            if (!flow.GetStepsOfType(typeof(EndFormWithMessageStep)).Any())
            {
                if (endStepsOfFlow.Any())
                    issues.Add(new ValidationIssue(endStepsOfFlow.FirstOrDefault(), "End Form Step should be present in the flow, to navigate user to portal when flow ends."));
            }
            return issues.ToArray();
        }

        public override String CreateGalleryImage
        {
            get
            {
                return @"behavior icons|login.svg";
            }
        }

        public override String GetDescription()
        {
            return "Login user UI flows will be triggered when a user logs into the Decisions Portal. This can be useful when form needs to be shown on login.";
        }
    }
}
