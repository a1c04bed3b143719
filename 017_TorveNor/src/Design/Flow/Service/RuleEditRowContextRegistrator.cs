/*
 * Builds an editing context for a truth table row container step. GetEditRowContextId accepts only
 * steps of type AllGroup, encodes a startWithMappings flag as a fifth ID part, and clears any
 * provider already registered under that ID. RegisterContextProvider splits the ID back into five
 * parts and builds a RuleEditRowContextProvider. That provider hands the rule, the step and its
 * own context ID to a TruthTableRowEditHelper and adds the context the helper creates.
 */
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
    public class RuleEditRowContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleEditRowPrefix
        {
            get { return "RULE_EDIT_ROW"; }
        }

        public static string GetEditRowContextId(string ruleSessionId, string ruleStepId,
            bool startWithMappings)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
                throw new System.ArgumentException("Rule step not found.", "ruleStepId");
            if(step.StepType != RuleStepType.AllGroup)
                throw new System.ArgumentException("Rule step is not a truth table row container.", "ruleStepId");

            // bool.ToString gives True or False, so an ID looks like RULE_EDIT_ROW|s1|r1|st1|True,
            // and Convert.ToBoolean in the provider reads the flag back.
            string contextId = RuleEditRowPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId  + "|" + startWithMappings.ToString();
            if (TorveNor.Design.Properties.ContextProviderRegistration.IsRegistered(contextId))
                TorveNor.Design.Properties.ContextProviderRegistration.UnregisterProvider(contextId);
            return contextId;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleEditRowPrefix + "|");
        }

        public TorveNor.Design.Properties.IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            // Five parts are required here, one more than the four-part step IDs, because of the
            // trailing flag.
            if (split.Length != 5)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string ruleId = split[2];
            string stepId = split[3];
            string startWithMapping = split[4];    
            Rule rule = RuleEditService.GetFlowFromSession(sessionId);
            RuleStep step = rule.GetStepById(stepId);

            RuleEditRowContextProvider provider = new RuleEditRowContextProvider(id, rule, step, startWithMapping);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);
            return provider;
        }
    }

    /// <summary>
    /// Context provider for editing a truth table row.
    /// </summary>
    public class RuleEditRowContextProvider : RuleContextProvider
    {
        private readonly RuleStep step;
        private readonly Rule rule;
        private readonly bool startWithMapping;

        /// <summary>
        /// Constructor - WIll create a TruthTableRowEditHelper to help create contexts
        /// </summary>
        /// <param name="contextId">The context ID to use for this context.</param>
        /// <param name="rule">The rule being edited</param>
        /// <param name="step">The row step inside the rule that is being edited</param>
        public RuleEditRowContextProvider(string contextId, Rule rule, RuleStep step, string startWithMapping)
            : base(rule, null)
        {
            // Build reads ContextID to construct the helper, so this assignment must come before
            // Build runs.
            ContextID = contextId;
            this.step = step;
            this.rule = rule;
            // Convert.ToBoolean accepts True or False in any letter case and throws
            // FormatException for other text, so a malformed fifth part fails here.
            this.startWithMapping = System.Convert.ToBoolean(startWithMapping);
            Build();
        }

        /// <summary>
        /// Rebuilds the context
        /// </summary>
        private void Build()
        {
            TruthTableRowEditHelper helper = new TruthTableRowEditHelper(rule, step, ContextID);
            TorveNor.Design.Properties.IContextProvider registratedContext = helper.CreateContext(startWithMapping);
            AddProvider(registratedContext);
        }
    }
}
