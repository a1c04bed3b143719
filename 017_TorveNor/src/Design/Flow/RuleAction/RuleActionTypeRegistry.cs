/*
 * Keeps one prototype instance per public IRuleAction type, each created through its parameterless
 * constructor when the class is first used. GetApplicableActions asks every prototype whether it
 * applies to a rule. It reports the matches as type name, title and category.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.RuleAction
{
    public static class RuleActionTypeRegistry
    {
        private static Log log = new Log(typeof(RuleActionTypeRegistry));
        static List<IRuleAction> actions;

        static RuleActionTypeRegistry()
        {
            foreach (Type actionType in Utilities.TypeUtilities.FindAllPublicTypes(typeof(IRuleAction)))
            {
                RegisterType(actionType);
            }
        }

        public static List<IRuleAction> Actions
        {
            get
            {
                return actions ?? (actions = new List<IRuleAction>());
            }
        }

        public static RuleActionTypeInfo[] GetApplicableActions(IRule rule)
        {
            return Actions
                .Where(a => a.Applies(rule))
                .Select(a => new RuleActionTypeInfo() {TypeName = a.GetType().FullName, 
                    Title = a.Title, Category = a.Category})
                .ToArray();

        }

        
        private static void RegisterType(Type actionType)
        {
            // Skips types already present, so the list holds at most one instance per type.
            if (!Actions.Any(a => a.GetType() == actionType))
            {
                IRuleAction instance = Activator.CreateInstance(actionType) as IRuleAction;
                Actions.Add(instance);
            }
        }
    }
}
