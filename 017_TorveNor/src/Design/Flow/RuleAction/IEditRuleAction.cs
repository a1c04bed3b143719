/*
 * Base for editable rule actions; CanEdit says whether editing is allowed.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.RuleAction;

public interface IEditRuleAction
{
    bool CanEdit();
}
