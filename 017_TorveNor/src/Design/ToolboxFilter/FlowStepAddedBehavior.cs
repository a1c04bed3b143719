/*
 * Reuses the flow-step designer inputs unchanged, marked as a flow event behavior.
 */
namespace TorveNor.Design.ToolboxFilter
{
    public class FlowStepAddedBehavior : FlowStepDesignerActionBehavior, IBaseFlowEventBehavior
    {
    }
}
