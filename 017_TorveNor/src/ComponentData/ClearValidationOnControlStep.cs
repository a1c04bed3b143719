/*
 * Writes null under the control key "ClearValidationIssues" through the base single-control Run.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ComponentData
{
    [Writable]
    public class ClearValidationOnControlStep : BaseSimpleFormControlStep
    {
        public const string STEP_LABEL = "Clear Validations";
        public const string STEP_ID = "clear_validations";

        public override string Key { get { return "ClearValidationIssues"; } }
        public override object Value { get { return null; } }
    }
}
