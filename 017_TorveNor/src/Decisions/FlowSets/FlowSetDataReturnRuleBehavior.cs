/*
 * Flow-set rule behavior with no overrides of its own; FlowSetRuleBehavior.OnSave moves plain
 * rules onto it.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;

namespace Decisions.FlowSets
{
    public class FlowSetDataReturnRuleBehavior : FlowSetRuleBehavior
    {
    }
}
