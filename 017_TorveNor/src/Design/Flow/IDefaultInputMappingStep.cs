using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines the contract that a step uses to pre-define an inputs mapping.
    /// </summary>
    public interface IDefaultInputMappingStep
    {
        /// <summary>
        /// Declared inputs for this step.
        /// </summary>
        IInputMapping[] DefaultInputs { get; }
    }
}
