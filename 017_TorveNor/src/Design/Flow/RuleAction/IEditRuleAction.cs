using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ContextData.Collection;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.RuleAction;

public interface IEditRuleAction
{
    bool CanEdit();
}
