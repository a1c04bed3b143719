/*
 * Returns the name of a custom UI handler for the action.
 */
using System;

namespace TorveNor.Design.Flow.RuleAction;

public interface ICustomUIHandlerRuleAction
{
    String GetCustomUIHandler();
}
