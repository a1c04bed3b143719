/*
 * Registers a flow step named "Test Script Form" in the "Unit Testing" category, whose script form
 * always returns the same alert script.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;

namespace JaltaTec.UnitTests.Tests.Design.Flow.ExternalFormStep
{
    [Writable]
    [TorveNor.Design.Flow.AutoRegisterStep("Test Script Form", new[] { "Unit Testing" })]
    public class TestScriptFormStep : AbstractScriptFormStep
    {
        protected override string GetScript(TorveNor.Design.Flow.StepStartData data)
        {
            return "alert('hello');";
        }
    }
}
