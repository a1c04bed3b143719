using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Provides the input mappings used when editing data definitions.
    /// </summary>
    internal interface IDataDefinitionsEditMappingsProvider : IInputMappingsProvider, IInputDataProvider
    {
        /// <summary>
        /// Members that take a stepId act on that step's input mappings.
        /// </summary>
        MappingConsumerContextProvider GetInputMappingContextProvider(string stepId);

        InlineMapping GetInputInlineMapping(string inputName, string stepId);

        /// <summary>
        /// Sets a constant value for the named input on the given step.
        /// </summary>
        void SetInputConstantMapping(string inputName, string value, string stepId);
    }
}
