/*
 * Sets "Enabled" to true on one control through the base Run, ending in "Done".
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ComponentData
{
    [Writable]
    public class EnableControlStep : BaseSimpleFormControlStep
    {
        public const string STEP_LABEL = "Enable Control";
        public const string STEP_ID = "enable";

        public override string Key { get { return "Enabled"; } }
        public override object Value { get { return true; } }
    }
}
