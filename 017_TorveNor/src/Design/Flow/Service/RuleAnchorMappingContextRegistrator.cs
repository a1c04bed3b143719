/*
 * Builds an editing context for the anchor mapping of one rule step. GetAnchorMappingContextId
 * checks that the step exists, forms a four-part pipe-separated ID and unregisters any provider
 * already held under it. RegisterContextProvider later parses that ID back into session and step
 * and builds a RuleAnchorMappingContextProvider, which holds a mapping consumer provider over a
 * RuleStepMappingWrapper of the step.
 */
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
    public class RuleAnchorMappingContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleAnchorMappingPrefix
        {
            get { return "RULE_ANCHOR_MAPPING"; }
        }

        public static string GetAnchorMappingContextId(string ruleSessionId, string ruleStepId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
                throw new System.ArgumentException("Rule step not found.", "ruleStepId");

            // The parts are, in order, prefix, session, rule ID and step ID;
            // RegisterContextProvider rejects any ID that does not split into exactly four.
            string contextId = RuleAnchorMappingPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId;

            if (ContextProviderRegistration.IsRegistered(contextId))
                ContextProviderRegistration.UnregisterProvider(contextId);
            return contextId;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleAnchorMappingPrefix + "|");
        }

        public IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            if (split.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string ruleId = split[2];
            string stepId = split[3];
            Rule rule = RuleEditService.GetFlowFromSession(sessionId);
            RuleStep step = rule.GetStepById(stepId);

            RuleAnchorMappingContextProvider provider = new RuleAnchorMappingContextProvider(rule, step);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

            return provider;
        }
    }

    /// <summary>
    /// Context provider that handles the anchor mapping of a rule step.
    /// </summary>
    public class RuleAnchorMappingContextProvider : RuleContextProvider
    {
        private readonly Rule rule;
        private readonly RuleStep step;
        
        public RuleAnchorMappingContextProvider(Rule rule, RuleStep step)
            : base(rule, null)
        {
            this.step = step;
            this.rule = rule;
            // BuildContext runs inside the constructor, so the child provider and its handler
            // exist as soon as the object does.
            BuildContext();
        }

        private void BuildContext()
        {
            MappingConsumerContextProvider provider = 
                new MappingConsumerContextProvider(
                    new RuleStepMappingWrapper(step), true, null);
            // The handler runs on every edit completion, whatever its result. If the wrapped step
            // is an InvokeMethodRuleStep, its BeforeEvaluate is called; other step kinds get no
            // call.
            provider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args) {
                InvokeMethodRuleStep invokeMethodRuleStep = step.WrappedStep as InvokeMethodRuleStep;
                if (invokeMethodRuleStep != null)
                {
                    invokeMethodRuleStep.BeforeEvaluate();
                }
            };

            AddProvider(provider);
        }
    }
}
