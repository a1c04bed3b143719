using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Utilities;

namespace Decisions.FlowSets {
	/// <summary>
	/// This flow behavior override is the same as the "Synchronous" flow behavior, except we can create a flow that doesn't have the unneeded inputs, interrupt setting, or "User Settable" checkbox
	/// </summary>
	public class InterceptedRuleSetFlow : DefaultFlowBehavior, ISyncFlowBehavior {
		public static string RULE_SET_RUN_ID = "RuleSet_RunId";	// Internal identifier provided to downstream rule set execution chain
		public static string STEP_TRACKING_ID = "RuleSet_StepTrackingId"; 	// Step tracking id identifies the flow set step so it can be tracking seperately from other executions of the flow set
		public static string FLOW_TRACKING_ID = "RuleSet_FlowTrackingId"; // Flow tracking id identifies the parent of this rule execution - the flow this rule is found in

		public override bool IsUserSettable {
			get {
				return false;
			}
		}

		public override bool ShowFlowInputData(Flow f) {
			return false;
		}

		public override string FavoritesAndRecentKey {
			get {
				return "SyncFlow";
			}
		}

		/// <summary>
		/// Inputs come out in this order: the given inputs, the three tracking ids, the rule set's
		/// flow inputs, then the optional result.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData) {
			// We don't want to expose all notifiers, logger - just the required inputs
			// when the template is assigned to this flow, we use its flow input data as this flow's input data (plus a couple other things)
			//   thus exposing the required inputs as our inputs
			var modifiedInputData = new List<DataDescription>(inputData);
			// provide an override tracking id, since we may be reusing the template but on a different path or something?
			modifiedInputData.Add(new DataDescription(typeof(string), STEP_TRACKING_ID));
			// provide the flow tracking id as an input, if there is not already one
			modifiedInputData.Add(new DataDescription(typeof(string), FLOW_TRACKING_ID));
			// similar to the flow tracking id, once provided, simply pass it down and don't regenerate
			modifiedInputData.Add(new DataDescription(typeof(string), RULE_SET_RUN_ID));

			var data = TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataForFlow(flow);
			if (data != null) {
				// A null FlowInputs list adds nothing instead of throwing.
				modifiedInputData.AddRange((data.FlowInputs??Array.Empty<FlowInputDataDescription>()).Select(d => d.ToDataDescription()));
				// RuleSetResultData is exposed only when the rule set declares a return type.
				if (data.GetReturnType() != null) {
					modifiedInputData.Add(
						new DataDescription(data.GetReturnType(), "RuleSetResultData", true)
					);
				}
			}

			// Duplicates are removed by name. Distinct keeps the first occurrence, so a given
			// input or tracking id wins over a rule-set input with the same name, and its type is
			// kept.
			return modifiedInputData.Distinct(new DataDescriptionComparer()).ToArray();
		}

		/// <summary>
		/// Compares by name alone and ignores type. A null name counts as an empty name, so two
		/// unnamed descriptions count as duplicates.
		/// </summary>
		private class DataDescriptionComparer : IEqualityComparer<DataDescription> {
			public bool Equals(DataDescription x, DataDescription y) {
				return (x.Name??"").Equals(y.Name??"");
			}
			public int GetHashCode(DataDescription obj) {
				return (obj.Name??"").GetHashCode();
			}
		}

	}
}
