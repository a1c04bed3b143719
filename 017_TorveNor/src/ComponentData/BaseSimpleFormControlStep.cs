/*
 * Shared run logic for steps that write one fixed key and value onto form controls. Subclasses
 * supply Key and Value; Run reads the "Form Control" input, calls SetValue with them and leaves
 * through the single "Done" outcome. BaseSimpleFormControlsStep repeats the same write over an
 * array of controls.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;


namespace TorveNor.ComponentData
{
    [Writable]
    public abstract class BaseSimpleFormControlStep : BaseFlowAwareStep
    {
        /// <summary>
        /// Input name under which InputData declares the control and Run looks it up, so the two
        /// must match.
        /// </summary>
        public const string FORM_CONTROL_DATA = "Form Control";

        public abstract string Key { get; }
        public abstract object Value { get; }

        public virtual DataDescription[] InputData
        {
            get
            {
                return new[] { new DataDescription(typeof(FormControlData), FORM_CONTROL_DATA) };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
            }
        }

        public virtual ResultData Run(StepStartData data)
        {
            FormControlData control = data.Data[FORM_CONTROL_DATA] as FormControlData;
            control.SetValue(Key, Value);

            return new ResultData("Done");
        }
    }
    public abstract class BaseSimpleFormControlsStep : BaseSimpleFormControlStep
    {
        public override DataDescription[] InputData
        {
            get
            {
                return new[] { new DataDescription(typeof(FormControlData), FORM_CONTROL_DATA, true) };
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // The true flag in InputData is paired with reading the input as an array here; a
            // single FormControlData would cast to null.
            FormControlData[] controls = data.Data[FORM_CONTROL_DATA] as FormControlData[];

            // A null array, or input of another type, sets nothing but still ends in "Done".
            if (controls != null)
                foreach (FormControlData control in controls)
                {
                    control.SetValue(Key, Value);
                }

            return new ResultData("Done");
        }
    }
}
