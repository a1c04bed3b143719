/*
 * Maps rule action interfaces to handler names by checking each registered interface against the
 * action's runtime type. An action that implements several listed interfaces, as
 * BaseChangeMappingRuleAction does, gets whichever entry the dictionary enumerates first. No match
 * returns null.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.RuleAction
{
    public static class RuleActionHandlerRegistry
    {
        static Dictionary<Type, string> actionHandlers = new Dictionary<Type, string>()
        {
            {typeof(IChangeEntityRuleAction), "ChangeEntityActionHandler" },
            {typeof(IChangeDataRuleAction), "ChangeDataActionHandler" },
            {typeof(IContextEditorRuleAction), "ContextEditorActionHandler" },
            {typeof(IFlowEditorRuleAction), "FlowEditorActionHandler" },
        };

        public static string GetActionHander(IRuleAction action)
        {
            foreach(var kvp in actionHandlers)
            {
                if (kvp.Key.IsAssignableFrom(action.GetType()))
                {
                    return kvp.Value;
                }
            }

            return null;
        }
    }
}
