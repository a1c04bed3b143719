/*
 * Makes one control visible by writing true under "Visible"; HideControlStep reuses this key with
 * false.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ComponentData
{
    [Writable]
    public class ShowControlStep: BaseSimpleFormControlStep
    {
        public const string STEP_LABEL = "Show Control";
        public const string STEP_ID = "show";

        public override string Key { get { return "Visible"; } }
        public override object Value { get { return true; } }
    }
}
