/*
 * Sets "Enabled" to true on each control of the input array; a null array changes nothing and the
 * step still ends in "Done".
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ComponentData
{
    [Writable]
    public class EnableMultipleControlsStep : BaseSimpleFormControlsStep
    {
        public const string STEP_LABEL = "Enable Multiple Controls";
        public const string STEP_ID = "enable_controls";

        public override string Key { get { return "Enabled"; } }
        public override object Value { get { return true; } }
    }
}
