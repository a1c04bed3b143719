using System.Linq;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.RuleAction;

/// <summary>
/// Allows actions to get a notification when it is removed from a rule.  This mechanism is not currently supported for consumers other than rule actions, we chose to avoid rewriting notifications for any other type of object
/// since it can be a very complex issue (e.g. a flow input is removed from a flow, which causes the outputs to change, another step removed from the flow subscribes to the notification of input mappings changed, which causes outputs to change)
/// </summary>
public interface IRuleActionRemoved : IRuleAction
{
    /// <summary>
    /// Called when the action is removed from the rule, so it can undo anything it set up on that
    /// rule.
    /// </summary>
    void RemovedFromRule(IRule rule);
}
