/*
 * A custom form step whose CreateInstruction returns null for any start data, so it builds no form
 * instruction of its own.
 */
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class DefinedCustomFormStep : AbstractCustomFormStep
    {
        public override CustomFormInstruction CreateInstruction(StepStartData data)
        {
            return null;
        }
    }
}
