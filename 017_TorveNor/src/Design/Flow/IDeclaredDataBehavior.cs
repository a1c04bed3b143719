using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A designer behavior that declares extra inputs and outputs for its entity.
    /// </summary>
    public interface IDeclaredDataBehavior<T> : IDesignerBehavior
    {
        /// <summary>
        /// Returns the inputs declared for the entity.
        /// </summary>
        DataDescription[] GetDeclaredInputs(T entity, DataDescription[] definedInputs);

        /// <summary>
        /// Returns the outputs declared for the entity.
        /// </summary>
        OutcomeScenarioData[] GetDeclaredOutputs(T entity, OutcomeScenarioData[] definedOutputs);
    }
}
