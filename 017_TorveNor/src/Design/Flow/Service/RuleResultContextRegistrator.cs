/*
 * Creates and resolves context ids for the result part of a truth table row, in the form
 * RULE_EDIT_RESULT|session|ruleId|stepId. RuleContextProviderCreator discovers the registrator and
 * passes it matching ids. From each id it rebuilds a RuleResultContextProvider that exposes only
 * the Output Overrides branch of the row's mapping consumer context.
 */
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using System;

namespace TorveNor.Design.Flow.Service
{
    public class RuleResultContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleEditResultPrefix
        {
            get
            {
                return "RULE_EDIT_RESULT";
            }
        }

        /// <summary>
        /// The step must exist and be an AllGroup row container, otherwise ArgumentException is
        /// thrown. For session s1, rule r1 and step g1, the id is RULE_EDIT_RESULT|s1|r1|g1.
        /// </summary>
        public static string GetEditResultContextId(string ruleSessionId, string ruleStepId)
        {
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
            {
                throw new ArgumentException("Rule step not found.", "ruleStepId");
            }
            if (step.StepType != RuleStepType.AllGroup)
            {
                throw new ArgumentException("Rule step is not a truth table row container.", "ruleStepId");
            }
            string id = RuleEditResultPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId;

            //New context provider is registered each time, so we need to unregister old provider first
            //Without this behavior changes to the rule are not reflected in the result part of the truth table row
            if (ContextProviderRegistration.IsRegistered(id))
            {
                ContextProviderRegistration.UnregisterProvider(id);
            }
            return id;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleEditResultPrefix + "|");
        }

        /// <summary>
        /// The id must split into exactly four parts, so any part containing '|' is rejected. The
        /// rule id segment is ignored, and the rule is read from the session instead. The step is
        /// not checked again here.
        /// </summary>
        public IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            if (split.Length != 4)
            {
                throw new LoggedException("Wrong ID format");
            }
            string sessionId = split[1];
            _ = split[2];
            string ruleStepId = split[3];
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(sessionId, true);
            RuleStep step = rule.GetStepById(ruleStepId);
            RuleResultContextProvider provider = new RuleResultContextProvider(rule, step);
            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);
            return provider;
        }
    }

    public class RuleResultContextProvider : RuleContextProvider
    {
        private readonly Rule rule;
        private readonly RuleStep step;

        public RuleResultContextProvider(Rule rule, RuleStep step) : base(rule)
        {
            this.step = step;
            this.rule = rule;
            Build();
        }

        /// <summary>
        /// Clears existing child contexts before adding the filtered view, so a rebuild does not
        /// stack duplicate providers.
        /// </summary>
        private bool Build()
        {
            RemoveChildContexts();
            var consumerProvider = new MappingConsumerContextProvider(step, true);
            FilteredContextProvider resultsProvider = new FilteredContextProvider(TruthTableRowResultContextFilter, consumerProvider, false);
            AddProvider(resultsProvider);
            return true;
        }

        /// <summary>
        /// Accepts the Output Overrides root entry and everything beneath it. Empty paths and all
        /// other top-level branches are hidden.
        /// </summary>
        private bool TruthTableRowResultContextFilter(IContextProvider provider, string[] path)
        {
            if (path.Length >= 1 && path[0] == "Output Overrides")
            {
                return true;
            }
            return false;
        }
    }
}
