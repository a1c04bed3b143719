/*
 * Behavior for flows that run custom form validation in the flow designer and apply the results to
 * forms live. It is user-selectable and filed under "For Forms". It blocks direct service calls
 * and limits the flow's outputs to one fixed outcome.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Form
{
    public class FormValidationFlowBehavior : DefaultFlowBehavior
    {
        public override bool ConstrainFlowOutputs
        {
            get
            {
                // With outputs constrained, the flow keeps the single default outcome defined
                // below.
                return true;
            }
        }
        public override string Category
        {
            get
            {
                return "For Forms";
            }
        }

        /// <summary>
        /// The one outcome, "Done", returns a FormValidationIssues value named "FormValidations",
        /// which is how validation results leave the flow.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(Flow.Flow f)
        {
            return new OutcomeScenarioData[] {
                new OutcomeScenarioData(
                    "Done",
                    new DataDescription[] { new DataDescription(typeof(FormValidationIssues),"FormValidations") })
            };
        }

        public override bool AllowDirectServiceCall
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return "Form Validation Flow";
            }
        }

        public override string GetDescription()
        {
            return "Validation Flows allow you to write custom validation logic in the flow designer that will apply real-time validations to your forms.";
        }

        public override string CreateGalleryImage
        {
            get
            {
                return "behavior icons|form-validation.svg";
            }
        }
    }
}
