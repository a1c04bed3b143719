/*
 * Holds one stored outcome, a name and its output data, and turns it into the OutcomeScenarioData
 * a step reports. The constructor and the OutputData setter replace null with an empty array.
 * Because of that, ToOutcomeScenarioData can map every item through ToDataDescription without a
 * null check.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// One outcome of a placeholder step: its name and the data it puts out.
    /// </summary>
    [Writable]
    public class PlaceholderOutcome
    {
        [WritableValue]
        private string name;

        [WritableValue]
        private PlaceholderData[] outputData = new PlaceholderData[0];

        public PlaceholderOutcome()
        {
        }

        public PlaceholderOutcome(string name, PlaceholderData[] outputData)
        {
            this.name = name;
            this.outputData = outputData ?? new PlaceholderData[0];
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public PlaceholderData[] OutputData
        {
            get { return outputData; }
            set { outputData = value ?? new PlaceholderData[0]; }
        }

        public OutcomeScenarioData ToOutcomeScenarioData()
        {
            // The name is passed as it is, so a null name stays null. An empty OutputData gives an
            // outcome with no data.
            return new OutcomeScenarioData(name, outputData.Select(d => d.ToDataDescription()).ToArray());
        }
    }
}
