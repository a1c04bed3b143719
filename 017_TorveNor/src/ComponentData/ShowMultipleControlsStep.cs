/*
 * Writes true under "Visible" on each control in the input array; HideMultipleControlsStep
 * overrides only the value.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ComponentData
{
    [Writable]
    public class ShowMultipleControlsStep : BaseSimpleFormControlsStep
    {
        public const string STEP_LABEL = "Show Multiple Controls";
        public const string STEP_ID = "show_controls";

        public override string Key { get { return "Visible"; } }
        public override object Value { get { return true; } }
    }
}
