/*
 * Runs template truth tables against an external data source. Assignment sets up the source after
 * the base setup, and validation comes from the external-data engine. Two Execute overloads return
 * either the first result or all results.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Data.ORMapper;
using System.Xml.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Edit;
using static TorveNor.Design.Flow.RuleEngine;
using TorveNor.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.RuleExternalData;
using System.Security.Cryptography.X509Certificates;
using TorveNor.Design.ConfigurationStorage;

namespace Decisions.FlowSets
{
	public class FlowSetTemplateExternalDataTruthTableBehavior : FlowSetTemplateTruthTableBehavior, 
																 IExternalDataRuleBehavior 
	{

		public override void OnBehaviorAssigned(Rule rule)
		{
			base.OnBehaviorAssigned(rule);
			TruthTableExternalDataEngine.SetupDataSource(rule);
		}

		public override void OnLoaded(Rule rule)
		{
			base.OnLoaded(rule);
		}

		public override ValidationIssue[] RunRuleValidation(Rule rule)
		{
            try
            {
				// The output sync and the single Result output are attempted first. Any failure
				// here is ignored, so validation still returns the engine's issues.
				SyncRuleOutputs(rule);
				// Replaces any multiple outputs with exactly one output, named Result and typed by
				// the rule's output type override.
				var mOut = new FlowInputDataDescription("Result", false, false, rule.OverrideOutputType);
				rule.MultipleOutputData = new FlowInputDataDescription[] { mOut };
			}
            catch
            {

            }
			return TruthTableExternalDataEngine.GetValidation(rule);
		}


		public RuleEngineOutput Execute(Rule rule, string ruleTrackingId, FlowStateData data)
		{
			return TruthTableExternalDataEngine.RunAndGetOnlyFirstResult(rule, ruleTrackingId, data);
		}


		/// <summary>
		/// Differs from the other overload only in parameter order, and returns every truth-table
		/// result.
		/// </summary>
		public TruthTableResult[] Execute(Rule rule, FlowStateData data, string ruleTrackingId)
		{
			return TruthTableExternalDataEngine.Run(rule, ruleTrackingId, data);
		}

	}
}
