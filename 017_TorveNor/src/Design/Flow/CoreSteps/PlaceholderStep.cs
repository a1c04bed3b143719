using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Stands in a flow for a step that could not be converted or found: it keeps the place, the
    /// name and the outcomes (with their data) of the original step so the flow can be finished by
    /// hand.
    /// </summary>
    [Writable]
    public class PlaceholderStep : IStep, IDataProducer
    {
        [WritableValue]
        private PlaceholderOutcome[] outcomes = new PlaceholderOutcome[0];

        public PlaceholderOutcome[] Outcomes
        {
            get { return outcomes; }
            set { outcomes = value ?? new PlaceholderOutcome[0]; }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get { return outcomes.Select(o => o.ToOutcomeScenarioData()).ToArray(); }
        }
    }
}
