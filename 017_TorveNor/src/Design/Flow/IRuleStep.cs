/*
 * Rule step with settable anchor data, verb and value text built from input mappings, and a
 * boolean Run.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IRuleStep : IDataConsumer
    {
        DataDescription AnchorData { get; set; }
        string GetVerbInfo(IInputMapping[] mappings);
        string GetValueInfo(IInputMapping[] mappings);
        bool HasEditableValue { get; }
        bool Run(RuleStepExecutionData data);
    }
}
