/*
 * Builds an editing context for the input mappings of one rule step. GetInputMappingStepContextId
 * checks that the step exists and clears any provider registered under its four-part ID.
 * RegisterContextProvider parses that ID back and builds a RuleInputMappingStepContextProvider,
 * which adds a mapping consumer provider over the step itself. After an edit in that child
 * completes, the provider reports an Info property change for the step to the rule edit service.
 */
using System.Linq;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service
{
    public class RuleInputMappingContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleInputMappingStepPrefix
        {
            get { return "RULE_INPUT_MAPPING_STEP"; }
        }

        public static string GetInputMappingStepContextId(string ruleSessionId, string ruleStepId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if (step == null)
                throw new System.ArgumentException("Rule step not found.", "ruleStepId");

            // The parts are prefix, session, rule ID and step ID, and RegisterContextProvider
            // rejects any other count.
            string contextId = RuleInputMappingStepPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId;
            if (TorveNor.Design.Properties.ContextProviderRegistration.IsRegistered(contextId))
                TorveNor.Design.Properties.ContextProviderRegistration.UnregisterProvider(contextId);

            return contextId;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleInputMappingStepPrefix + "|");
        }

        public TorveNor.Design.Properties.IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            if (split.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string ruleId = split[2];
            string stepId = split[3];
            Rule rule = RuleEditService.GetFlowFromSession(sessionId);
            RuleStep step = rule.GetStepById(stepId);

            RuleInputMappingStepContextProvider provider = new RuleInputMappingStepContextProvider(rule, step);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);
            return provider;
        }
    }

    /// <summary>
    /// Context provider that handles edit input mappings of a rule step.
    /// </summary>
    public class RuleInputMappingStepContextProvider : RuleContextProvider
    {
        private readonly RuleStep step;
        private readonly Rule rule;
        public RuleInputMappingStepContextProvider(Rule rule, RuleStep step)
            : base(rule, null)
        {
            this.step = step;
            this.rule = rule;
            Build();
        }

        public void Build()
        {
            IContextProvider provider = new MappingConsumerContextProvider(step, false, null);
            // The handler is attached to the mapping child rather than to this provider, so it
            // fires when that child's edit completes.
            provider.AfterEditComplete += this.OnMappingProviderEditCompleted;

            AddProvider(provider);
        }

        private void OnMappingProviderEditCompleted(IContextProvider sender, TorveNor.Design.Properties.ContextProviderEditCompleteEventArgs args)
        {
            // This reads the first child of the sender. If that child is not a
            // MappingConsumerContextProvider or has no flow step, nothing is reported.
            MappingConsumerContextProvider provider = ((sender as RuleContextProvider).GetProviders().FirstOrDefault() as MappingConsumerContextProvider);
            if(provider != null && provider.FlowStep != null){
                var flowStep = provider.FlowStep;
				// Only RuleStep flow steps get the notification, raised through the static
				// OnFlowPropertyChangedStatic with the property name Info.
				if (flowStep is RuleStep)
					RuleEditService.OnFlowPropertyChangedStatic(flowStep, new System.ComponentModel.PropertyChangedEventArgs("Info"));
			}
        }
    }
}
