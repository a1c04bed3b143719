/*
 * Writes false under the inherited "Visible" key on every control in the input array, hiding them
 * all.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ComponentData
{
    [Writable]
    public class HideMultipleControlsStep : ShowMultipleControlsStep
    {
        public const string STEP_LABEL = "Hide Multiple Controls";
        public const string STEP_ID = "hide_controls";

        public override object Value { get { return false; } }
    }
}
