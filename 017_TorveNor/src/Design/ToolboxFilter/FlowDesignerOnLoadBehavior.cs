/*
 * Reuses the flow designer action inputs unchanged, marked as a flow event behavior.
 */
namespace TorveNor.Design.ToolboxFilter
{
    public class FlowDesignerOnLoadBehavior : FlowDesignerActionBehavior, IBaseFlowEventBehavior
    {
    }
}
