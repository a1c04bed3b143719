/*
 * Removes one matching validation issue from a form control. The issue supplied under
 * "ValidationIssues" is matched against the control's current array under the same key, and the
 * result is written back there. With no issue supplied the control is left untouched, and the step
 * ends in "Done" either way.
 */
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using System.Collections.Generic;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.ComponentData
{
    [Writable]
    public class ClearParticularValidationOnControlStep : BaseFlowAwareStep
    {
        public const string STEP_LABEL = "Clear Particular Validation";
        public const string STEP_ID = "clear_particular_validations";

        public DataDescription[] InputData
        {
            get
            {
                return new[] { new DataDescription(typeof(FormControlData), BaseSimpleFormControlStep.FORM_CONTROL_DATA), new DataDescription(typeof(FormControlValidationIssue), Key) };
            }
        }
        
        /// <summary>
        /// One name serves as both the input name and the control key that Run reads and writes.
        /// </summary>
        private string Key { get { return "ValidationIssues"; } }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
            }
        }

        public ResultData Run(StepStartData data)
        {
            FormControlData control = data.Data[BaseSimpleFormControlStep.FORM_CONTROL_DATA] as FormControlData;
            FormControlValidationIssue validation = data.Data[Key] as FormControlValidationIssue;
            if(validation != null)
            {
                FormControlValidationIssue[] validations = control.GetValue("ValidationIssues") as FormControlValidationIssue[];
                if (validations != null)
                {
                    // Matching is by value, not by reference: any entry with equal Message and
                    // BreakLevel qualifies, and only the first such entry is passed to Remove.
                    validation = validations.FirstOrDefault(s => s.Message == validation.Message && s.BreakLevel == validation.BreakLevel);
                    validations = validations.Remove(validation);
                }
                // If the control had no issue array, null is written back under the key.
                control.SetValue(Key, validations);
            }
            return new ResultData("Done");
        }
    }
}
