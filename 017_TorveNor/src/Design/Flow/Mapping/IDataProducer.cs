/*
 * Declares the outcome scenarios, each an exit path with its output data, that a step produces.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Mapping
{
    [TorveNor.Utilities.DoNotRegisterNativeType]
    public interface IDataProducer
    {
        OutcomeScenarioData[] OutcomeScenarios { get; }
    }
}
