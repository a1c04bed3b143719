/*
 * Inherits the "Visible" key from ShowControlStep and writes false there, hiding one control.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ComponentData
{
    [Writable]
    public class HideControlStep: ShowControlStep
    {
        public const string STEP_LABEL = "Hide Control";
        public const string STEP_ID = "hide";

        public override object Value { get { return false; } }
    }
}
