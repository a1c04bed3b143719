/*
 * Replaces a control's validation issues with the supplied array. InputData adds an issue input
 * named "ValidationIssues" to the base control input, and Run stores that array on the control
 * under the same key.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;

namespace TorveNor.ComponentData
{
    [Writable]
    public class SetValidationOnControlStep : BaseSimpleFormControlStep
    {
        public const string STEP_LABEL = "Set Validations";
        public const string STEP_ID = "set_validations";

        public override DataDescription[] InputData
        {
            get
            {
                return
                    base.InputData.Concat(new[] { new DataDescription(typeof(FormControlValidationIssue), Key, true) }).ToArray();
            }
        }

        public override string Key { get { return "ValidationIssues"; } }
        public override object Value { get { return null; } }

        public override ResultData Run(StepStartData data)
        {
            FormControlData control = data.Data[FORM_CONTROL_DATA] as FormControlData;
            // The input is read as an array, matching the true flag in InputData; any other input
            // becomes null, and null is then written under the key.
            FormControlValidationIssue[] validationIssues = data.Data[Key] as FormControlValidationIssue[];

            control.SetValue(Key, validationIssues);

            return new ResultData("Done");
        }
    }
}
