/*
 * Applies a string value to a rule.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.RuleAction;

public interface IChangeRuleAction
{
    void Change(IRule rule, string value);
}
