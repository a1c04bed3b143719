/*
 * Builds the editing context for the properties of a whole rule. GetRuleContextId forms a
 * three-part ID of prefix, session and rule ID, and RegisterContextProvider parses it to build a
 * RulePropertiesContextProvider for the session's rule. That provider lets the rule's behavior
 * supply the context when it can, and otherwise exposes the rule itself through reflection.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
    public class RulePropertiesContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RulePrefix
        {
            get { return "RULE"; }
        }

        public static string GetRuleContextId(string ruleSessionId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            // The ID holds no step, so one rule session gives one ID, for example RULE|s1|r1.
            return RulePrefix + "|" + ruleSessionId + "|" + rule.Id;
        }

        public bool ContainsKey(string id)
        {
            // The pipe after the prefix stops IDs such as RULE_OUTPUTS|s1|r1 or RULE_ACTION|...
            // from matching, since they do not start with RULE|.
            return id.StartsWith(RulePrefix + "|");
        }

        public IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            if (split.Length != 3)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string ruleId = split[2];

            RulePropertiesContextProvider provider = new RulePropertiesContextProvider(RuleEditService.GetFlowFromSession(sessionId));

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

            return provider;
        }
    }

    /// <summary>
    /// Context provider tailored specifically for editing the properties of a rule.
    /// </summary>
    public class RulePropertiesContextProvider : RuleContextProvider
    {
        private readonly Rule rule;

        public RulePropertiesContextProvider(Rule rule)
            : base(rule, null)
        {            
            this.rule= rule;
            Build();
        }

        private void Build()
        {
            // check if the rule behavior has a say in what context is shown.
            IRuleBehavior behavior = this.rule.GetRuleBehavior();
            if (behavior is IContextProviderRuleBehavior)
            {
                IContextProvider configClassProvider = ((IContextProviderRuleBehavior)behavior).GetContextProvider(this.rule);
                // A behavior that implements IContextProviderRuleBehavior but returns null falls
                // through to the reflection provider below. The early return keeps the two
                // providers from both being added.
                if (configClassProvider != null)
                {
                    AddProvider(configClassProvider);
                    return;
                }
            }

            // we fell through, so add the context provider from the rule itself
            AddProvider(new ReflectionContextProvider(this.rule));
        }
    }
}
