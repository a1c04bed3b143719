using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Default Custom Form Step only having the specified Editor assigned to it.
    /// </summary>
    [AutoRegisterStep("External Form", new[]{"Designer Entities", "Forms [Interaction]"}), Writable]
    public class DefaultCustomFormStep : AbstractCustomFormStep
    {
        // Adds no logic of its own. Every start uses the base class's default instruction built
        // from the start data.
        public override CustomFormInstruction CreateInstruction(StepStartData data)
        {
            return this.CreateDefaultCustomFormInstruction(data);
        }
    }
}
