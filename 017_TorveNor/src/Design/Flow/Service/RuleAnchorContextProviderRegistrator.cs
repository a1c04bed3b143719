/*
 * Builds and serves an editing context for the converter-flow anchor of one rule step. A caller
 * first gets an ID from GetAncorConverterContextId, which checks that the step exists in the
 * session's rule and drops any provider already registered under that ID. The registration system
 * later hands the same ID to RegisterContextProvider, which splits it back into session and step
 * and builds a RuleAnchorContextProvider. That provider wraps the step in a RuleStepAnchorWrapper
 * and exposes the wrapper through reflection and mapping child providers. On a saved edit it
 * copies the converter output and mapping back onto the step.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
    public class RuleAnchorContextProviderRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleAnchorConverterPrefix
        {
            get { return "RULE_ANCHOR_CONVERTER_FLOW"; }
        }

        public static string GetAncorConverterContextId(string ruleSessionId, string ruleStepId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            RuleStep step = rule.GetStepById(ruleStepId);
            if(step == null)
                throw new System.ArgumentException("Rule step not found.", "ruleStepId");

            // The ID has four pipe-separated parts in a fixed order: prefix, session ID, rule ID
            // and step ID, for example RULE_ANCHOR_CONVERTER_FLOW|s1|r1|st1.
            // RegisterContextProvider depends on exactly this count of four.
            string contextId = RuleAnchorConverterPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId  ;

            // An existing provider under this ID is unregistered, so the returned ID can be
            // registered anew through RegisterContextProvider.
            if (ContextProviderRegistration.IsRegistered(contextId))
                ContextProviderRegistration.UnregisterProvider(contextId);
            return contextId;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleAnchorConverterPrefix + "|");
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

            RuleAnchorContextProvider provider = new RuleAnchorContextProvider(rule, step);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

            return provider;
        }
    }

    /// <summary>
    /// Context provider that handles anchor of a rule step.
    /// </summary>
    public class RuleAnchorContextProvider : RuleContextProvider
    {
        private readonly Rule rule;
        private readonly RuleStep step;
        /// <summary>
        /// The same wrapper instance is given to both child providers and is read by the save
        /// handler, so edits made through either child are what the handler copies back.
        /// </summary>
        private RuleStepAnchorWrapper anchorWrapper;
        
        public RuleAnchorContextProvider(Rule rule, RuleStep step)
            : base(rule, null)
        {
            this.step = step;
            this.rule = rule;
            Build();
        }

        private void Build()
        {
            anchorWrapper = new RuleStepAnchorWrapper(step);
            AddProvider(new ReflectionContextProvider((object)anchorWrapper));
            AddProvider(new MappingConsumerContextProvider(anchorWrapper, true, null));
            AfterEditComplete += new  ContextProviderEditCompleteEventHandler(OnEditContextForStepCompleted);
        }

        private void OnEditContextForStepCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Only a Saved result writes back, so other results leave the step unchanged; an
            // invalid converter flow ID below also skips the write.
            if(args.Result != EditCompleteType.Saved)
                return;

            string converterFlowId = anchorWrapper.ConverterMapping.ConverterFlowId;
            if (!RuleUtilities.IsValidConverterAnchorFlow(converterFlowId))
                return;

            DataDescription anchorOutput = RuleUtilities.GetConverterAnchorOutput(converterFlowId);
            RunConverterInputMapping converterMapping = anchorWrapper.ConverterMapping;


            step.AnchorData = anchorOutput;
            step.AnchorDataMapping = converterMapping;
        }
    }
}
