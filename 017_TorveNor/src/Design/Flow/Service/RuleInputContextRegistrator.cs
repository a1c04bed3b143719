using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;

using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Builds and resolves keys of the form RULE_INPUT|session|rule|guid for editing the rule's
    /// input data.
    /// </summary>
    public class RuleInputContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleInputPrefix
        {
            get { return "RULE_INPUT"; }
        }
        
        public static string GetInputContextId(string ruleSessionId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            // A new GUID makes every key unique, so no earlier registration has to be cleared;
            // example: "RULE_INPUT|s1|r7|" followed by a fresh GUID.
            string contextId = RuleInputPrefix + "|" + ruleSessionId + "|" + rule.Id +"|"+System.Guid.NewGuid();
            return contextId;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleInputPrefix + "|");
        }

        public TorveNor.Design.Properties.IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            // Four fields are still required, counting the GUID, though only the session field is
            // used.
            if (split.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            RuleInputContextProvider provider = new RuleInputContextProvider(RuleEditService.GetFlowFromSession(sessionId));
            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);
            return provider;
        }
    }

    /// <summary>
    /// Context provider tailored specifically for building the input context of a rule.
    /// </summary>
    public class RuleInputContextProvider : RuleContextProvider
    {
        private readonly Rule rule;
        /// <summary>
        /// Constructor for the Rule Input Provider
        /// </summary>
        /// <param name="rule">Rule whose input data is edited</param>
        public RuleInputContextProvider(Rule rule)
            : base(rule, null)
        {
            this.rule = rule;
            Build();
        }

        /// <summary>
        /// Generates the context providers for the rule input data
        /// </summary>
        private void Build()
        {
            //using the edit data model as the object for the rules input data            
            AddProvider(new ReflectionContextProvider((object)new EditInputDataModel<RuleStep>(rule)));
        }
    }
}
