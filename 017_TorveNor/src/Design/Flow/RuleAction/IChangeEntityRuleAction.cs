/*
 * A change action that also supplies entity picker settings, with an optional rule id.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.RuleAction;

public interface IChangeEntityRuleAction : IChangeRuleAction
{
    EntityPickerSettings GetEntityPickerSettings(string ruleId = null);
}
