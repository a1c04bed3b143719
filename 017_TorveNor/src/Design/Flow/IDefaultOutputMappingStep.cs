using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines the contract that a step uses to pre-define an outputs mapping.
    /// </summary>
    public interface IDefaultOutputMappingStep
    {
        /// <summary>
        /// Builds the output mapping for one piece of data within an outcome scenario.
        /// </summary>
        IOutputMapping GetOutputMapping(OutcomeScenarioData scenario, DataDescription data);
    }
}
