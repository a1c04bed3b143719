/*
 * Creates and resolves RULE_STEP|session|ruleId|stepId ids for a step of any type, building a
 * RuleStepContextProvider for each id it resolves.
 */
using TorveNor.Design.Properties;
using System;

namespace TorveNor.Design.Flow.Service
{
    public class RuleStepContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleStepPrefix
        {
            get
            {
                return "RULE_STEP";
            }
        }

        /// <summary>
        /// Unlike the result registrators, this accepts any step type and does not unregister an
        /// existing provider under the same id. It only checks that the step exists.
        /// </summary>
        public static string GetRuleStepContextId(string ruleSessionId, string ruleStepId)
        {
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);
            RuleStep ruleStep = rule.GetStepById(ruleStepId);
            if (ruleStep == null)
            {
                throw new ArgumentException("Rule step not found.", "ruleStepId");
            }
            string id = RuleStepPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId;
            return id;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleStepPrefix + "|");
        }

        /// <summary>
        /// The id must split into exactly four parts. The rule id segment is ignored, and the rule
        /// is read from the session.
        /// </summary>
        public IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            if (split.Length != 4)
            {
                throw new LoggedException("Wrong ID format");
            }
            string sessionId = split[1];
            string ruleStepId = split[3];
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(sessionId, true);
            RuleStep step = rule.GetStepById(ruleStepId);
            RuleStepContextProvider provider = new RuleStepContextProvider(rule, step);
            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);
            return provider;
        }
    }
}
