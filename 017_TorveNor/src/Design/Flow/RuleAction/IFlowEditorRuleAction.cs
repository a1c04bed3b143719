/*
 * An editable action tied to a flow id, supplying that flow's input data as DataPair values.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Flow.RuleAction;

public interface IFlowEditorRuleAction : IEditRuleAction
{
    string FlowId { get; }
    DataPair[] GetFlowInputData();
}
