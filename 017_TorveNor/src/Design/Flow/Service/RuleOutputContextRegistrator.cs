using System;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
	/// <summary>
	/// Context provider for the outcome of a rule (loads all data contexts).
	/// </summary>
	public class RuleOutputContextRegistrator : IRuleContextProviderRegistrator
	{
		private static string RuleOutputPrefix 
		{
			get { return "RULE_OUTPUTS"; }
		}		

		// only one output context provider per flow at a time
		public static string GetOutputContextId(string ruleSessionId)
		{
			Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);

			if(rule.IsTruthTable)
				throw new InvalidOperationException("This method is not supported for truth tables.");

			string contextId = RuleOutputPrefix + "|" + ruleSessionId + "|" + rule.Id;
			if (ContextProviderRegistration.IsRegistered(contextId))
				ContextProviderRegistration.UnregisterProvider(contextId);
			return contextId;
		}

		/// <summary>
		/// True if the requested context ID can be handled by this registrator.
		/// </summary>
		/// <param name="id">Context provider ID.</param>
		public bool ContainsKey(string id)
		{
			return id.StartsWith(RuleOutputPrefix + "|");
		}

		/// <summary>
		/// Creates and registers a context provider to match the requested context ID.
		/// </summary>
		/// <param name="id">Context provider ID.</param>
		/// <returns>The context provider.</returns>
		public IContextProvider RegisterContextProvider(string id)
		{
			string[] split = id.Split('|');
			// Exactly three fields are expected.
			if (split.Length != 3)
				throw new LoggedException("Wrong ID format");

			// Index 1 holds the session ID, though the variable is named ruleId, so both the
			// lookup and the setup get the session.
			string ruleId = split[1];

			RuleOutputContextProvider provider = 
				new RuleOutputContextProvider(RuleEditService.GetFlowFromSession(ruleId));

			RuleContextProviderCreator.SetupProvider(id, provider, ruleId);

			return provider;			
		}
	}

    /// <summary>
    /// Context provider tailored specifically for the outcome of a rule.
    /// </summary>
    public class RuleOutputContextProvider : RuleContextProvider
    {
        private readonly Rule rule;

        public RuleOutputContextProvider(Rule rule)
            : base(rule, null)
        {
            this.rule = rule;
            Build();
        }

        /// <summary>
        /// Generates the context providers for the selected rule data output
        /// </summary>
        private void Build()
        {
            // Existing children are removed first so a rebuild does not stack a second output
            // panel.
            RemoveChildContexts();

            IContextProvider provider = GetContextProviderForRuleOutputs(rule);
            AddProvider(provider);
        }


        private IContextProvider GetContextProviderForRuleOutputs(Rule rule)
        {
            // Only data rule types have the data override step that carries output mappings.
            if (rule.RuleType != RuleType.DataReturnRule && rule.RuleType != RuleType.MultipleDataRule && rule.RuleType != RuleType.MultipleDataRuleValueOutput)
                throw new InvalidOperationException("This method is only supported for data rules.");

            RuleStep dataOverrideStep = rule.GetDataOverrideStep();
            if (dataOverrideStep == null)
                throw new InvalidOperationException("Data overrride step not found.");

            return new MappingConsumerContextProvider(dataOverrideStep, true, null);
        }
    }
}
