/*
 * Offers rule engine extensions as toolbox steps under one "Custom" category and builds steps from
 * their identifiers. Listing fetches the extensions for the current user context and keeps those
 * whose anchor type name and list flag match the given anchor data. Each kept extension becomes an
 * entry whose step id is the prefix plus the rule id. Creating a step strips that prefix, looks
 * the rule up again and puts the id and anchor data into a new step.
 */
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TorveNor.Design.Flow.Service.RuleStepFactories
{
	public sealed class RuleEngineExtensionsFactory : IRuleStepFactory, ISearchableRuleStepFactory
	{
		internal const string CATEGORY_NAME = "Custom";
		private const string STEP_ID_PREFIX = "extension:";

		internal const string STEP_ID_MASK = "extension:{0}";


		#region IRuleStepFactory implementation

		/// <summary>
		/// The category is offered only if listing it yields at least one matching extension; with
		/// no match the result is an empty array.
		/// </summary>
		public string[] GetRootCategories(string flowId, DataDescription anchorData, string folderId) {
            string[] results = new string[] { CATEGORY_NAME };
            FlowStepToolboxInformation[] infos = this.GetStepsInformation(results, flowId, anchorData, folderId);
            if (infos == null || infos.Length == 0) {
                return new string[0];
            }
            return results;
		}

		public string[] GetSubCategories(string[] nodes, string flowId, DataDescription anchorData, string folderId) {
			return new string[0];
		}

		public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, DataDescription anchorData, string folderId) {
			// Only the one-element path ["Custom"] with non-null anchor data has steps; anything
			// else gets an empty array, not null.
			if (nodes == null || nodes.Length != 1 || nodes[0] != CATEGORY_NAME || anchorData == null) {
				return new FlowStepToolboxInformation[0];
			}



			// Get All Rule Engine Extensions
			RuleExtension[] ruleExtensions = TruthTableService.Instance.GetRules(UserContextHolder.GetCurrent());

			List<FlowStepToolboxInformation> results = new List<FlowStepToolboxInformation>();

            // A null reply from the service is handled as an empty set of extensions.
            if (ruleExtensions == null) {
                ruleExtensions = new RuleExtension[0];
            }
            // Filter extensions by anchor data type
            foreach (RuleExtension ruleExtension in ruleExtensions) {
                // Entries without an id, name or anchor data are skipped; types are compared by
                // type name only, so two null types also count as equal.
                if (ruleExtension?.RuleId != null && ruleExtension?.RuleName != null) {
					if(ruleExtension?.AnchorData != null) { 
						if (ruleExtension.AnchorData?.Type?.GetTypeName() == anchorData?.Type?.GetTypeName()
							&& ruleExtension.AnchorData.IsList == anchorData.IsList) {
							// For rule id "42" the step id is "extension:42", which CreateStep
							// splits back.
							results.Add(new FlowStepToolboxInformation(ruleExtension.RuleName, new string[] { CATEGORY_NAME }, string.Format(STEP_ID_MASK, ruleExtension.RuleId)));
						}
					}
				}
            }

			return results.ToArray();
		}

		public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId) 
		{
			// Paths other than ["Custom"] and step ids without the "extension:" prefix return
			// null.
			if (nodes == null || nodes.Length != 1 || nodes[0] != CATEGORY_NAME || !stepId.StartsWith(STEP_ID_PREFIX))
			{
				return null;
			}
			if (anchorData == null)
			{
				throw new ArgumentNullException("anchorData");
			}
			// Dropping the ten-character prefix turns "extension:42" back into "42".
			string ruleId = stepId.Substring(STEP_ID_PREFIX.Length);
			// This lookup matches on rule id alone, with no anchor type check; an id absent for
			// the current user context ends in an ArgumentException.
			RuleExtension rule = TruthTableService.Instance.GetRules(UserContextHolder.GetCurrent()).FirstOrDefault((RuleExtension ex) => ex.RuleId == ruleId);
			if (rule == null)
			{
				throw new ArgumentException("Rule Engine Extension not found.", "stepId");
			}
			RuleEngineExtensionStep step = new RuleEngineExtensionStep();
            step.AnchorData = anchorData.CloneData();
			step.RuleId = ruleId;
			return step;
		}
		#endregion

		#region ISearchableRuleStepFactory implementation

		public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString) {
            return this.ForceSearchStepsInformation(ruleId, data, folderId, searchString).ToArray();
		}
		#endregion


	}
}
