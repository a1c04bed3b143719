using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    /// <summary>
    /// Groups the output mappings of one outcome path of a step; its label is the outcome name,
    /// which the output mappings under it take as their scenario name.
    /// </summary>
    internal sealed class OutcomeScenarioCategory : CategoryGeneratorBase
    {
        internal OutcomeScenarioCategory(ICategoryGenerator parent, OutcomeScenarioData scenario)
            : base(parent, scenario.ExitPointName)
        {
            this.Scenario = scenario;
        }

        internal OutcomeScenarioData Scenario { get; private set; }
    }
}
