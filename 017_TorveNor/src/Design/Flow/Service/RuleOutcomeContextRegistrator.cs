using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Service
{
	/// <summary>
	/// Context provider for the outcome of a rule, given a specific output choice
	/// </summary>
	public class RuleOutcomeContextRegistrator : IRuleContextProviderRegistrator
	{        
		/// <summary>
		/// Keys have five fields: prefix, session, rule, output path and field name.
		/// </summary>
		private static string RuleOutcomePrefix 
		{
			get { return "RULE_OUTCOME"; }
		}

		/// <summary>
		/// Returns a string to pass into the context registry to be set up
		/// </summary>
		public static string GetOutcomeContextId(string ruleSessionId, RuleOutputPath outputPath, string fieldName)
		{			
			Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);

			// Truth tables are refused because this panel edits outcome fields on the data
			// override step.
			if(rule.IsTruthTable)
				throw new InvalidOperationException("This method is not supported for truth tables.");
			
			// Example: session "s1", rule "r7", path True and field "Total" give
			// "RULE_OUTCOME|s1|r7|True|Total". No stale provider is cleared here, unlike most
			// keys.
			return string.Format("{0}|{1}|{2}|{3}|{4}", 
					RuleOutcomePrefix, 
					ruleSessionId, 
					rule.Id, 
					outputPath, 
					fieldName);
		}

		/// <summary>
		/// True if the requested context ID can be handled by this registrator.
		/// </summary>
		/// <param name="id">Context provider ID.</param>
		public bool ContainsKey(string id)
		{
			return id.StartsWith(RuleOutcomePrefix + "|");
		}

		/// <summary>
		/// Creates and registers a context provider to match the requested context ID.
		/// </summary>
		/// <param name="id">Context provider ID.</param>
		/// <returns>The context provider.</returns>
		public IContextProvider RegisterContextProvider(string id)
		{
			string[] split = id.Split('|');
			if (split.Length != 5)
				throw new LoggedException("Wrong ID format");

			// The rule ID is parsed but not used; the rule always comes from the session.
			string ruleId = split[2];
			string sessionId = split[1];
			string outputPath = split[3];
			string fieldName = split[4];

			RuleOutcomeContextProvider provider = 
				new RuleOutcomeContextProvider(RuleEditService.GetFlowFromSession(sessionId), outputPath, fieldName);			

			RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

			return provider;			
		}
	}

    /// <summary>
    /// Context provider tailored specifically for the outcome of a rule.
    /// </summary>
    public class RuleOutcomeContextProvider : RuleContextProvider, IUpdatableContextProvider
    {
        private readonly Rule rule;
        private readonly RuleOutputPath outputPath;
        private readonly string fieldName;
        private DataDescription[] output;

        public RuleOutcomeContextProvider(Rule rule, string outputPath, string fieldName)
            : base(rule, null)
        {
            this.rule = rule;

            // Text other than these three names leaves the path at the enum default value.
            if (outputPath == "True")
                this.outputPath = RuleOutputPath.True;
            if (outputPath == "False")
                this.outputPath = RuleOutputPath.False;
            if (outputPath == "MissingData")
                this.outputPath = RuleOutputPath.MissingData;

            this.fieldName = fieldName;

            Update();
        }

        public bool Update()
        {
            // The child panel is rebuilt only when the rule's output descriptions differ from the
            // last snapshot; Update returns true then and false otherwise.
            if(!ArrayUtilities.AreEqual(rule.DefinedOutputDataDescriptions, output, DataDescription.FullEqual))
            {
                // Old children are removed first so the filtered panel is never added twice.
                RemoveChildContexts();

                output = rule.DefinedOutputDataDescriptions;
                IContextProvider provider = GetContextProviderForRuleOutputs(rule);

                FilteredContextProvider filteredProvider = 
                    new FilteredContextProvider(
                        FilterOutcomeDataContext(outputPath, fieldName), provider, true);
                AddProvider(filteredProvider);
                return true;
            }
            return false;
        }

        private IContextProvider GetContextProviderForRuleOutputs(Rule rule)
        {
            // Only the three data rule types have a data override step that holds output mappings.
            if (rule.RuleType != RuleType.DataReturnRule && rule.RuleType != RuleType.MultipleDataRule && rule.RuleType != RuleType.MultipleDataRuleValueOutput)
                throw new InvalidOperationException("This method is only supported for data rules.");

            RuleStep dataOverrideStep = rule.GetDataOverrideStep();
            if (dataOverrideStep == null)
                throw new InvalidOperationException("Data overrride step not found.");

            return new MappingConsumerContextProvider(dataOverrideStep, true, null);
        }

        /// <summary>
        /// Create a filter to only show one data context - the one specified by the actual
        /// field name entered.
		/// Does NOT filter the Input anymore.
        /// </summary>
        /// <returns></returns>
        private static Func<IContextProvider, string[], bool> FilterOutcomeDataContext(RuleOutputPath outputPath, string fieldName)
        {
            return delegate(IContextProvider provider, string[] path)
            {							
				// Paths shorter than three parts, such as the Input branch or the output root,
				// always pass. Deeper paths pass only under Output, this path and this field; for
				// example "Output/True/Total" passes and "Output/False/Total" does not.
				if (path == null || path.Length < 3 || (path[0] == "Output" && path[1] == outputPath.ToString() && path[2] == fieldName))
					return true;
										
                return false;
            };
        }
    }
}
