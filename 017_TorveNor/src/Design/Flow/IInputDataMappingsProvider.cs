/*
 * Gives per-step access to input mappings: a step's mapping context provider, one input's inline
 * mapping, or setting an input to a constant string.
 */
using TorveNor.Design.Flow.Service.Contexts;

namespace TorveNor.Design.Flow
{
    public interface IInputDataMappingsProvider
    {
        MappingConsumerContextProvider GetInputMappingContextProvider(string stepId);
        InlineMapping GetInputInlineMapping(string inputName, string stepId);
        void SetInputConstantMapping(string inputName, string value, string stepId);
    }
}
