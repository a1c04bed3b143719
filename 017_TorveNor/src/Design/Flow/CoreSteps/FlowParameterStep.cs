/*
 * Registers the create-data step behavior under "Create Flow Parameters" in Flow Management,
 * adding nothing of its own.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Create Flow Parameters", new[] {"Flow Management"})]
    public class FlowParameterStep : CreateDataStep
    {
        public FlowParameterStep()
        {
        }
    }
}
