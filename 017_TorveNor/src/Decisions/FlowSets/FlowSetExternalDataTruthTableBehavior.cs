/*
 * Truth-table behavior for flow-set rules whose rows come from external data. Setup, validation
 * and execution are all handed to TruthTableExternalDataEngine. A data source is set up when the
 * behavior is assigned, after the base truth-table setup has run.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using static TorveNor.Design.Flow.RuleEngine;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
    public class FlowSetExternalDataTruthTableBehavior : FlowSetTruthTableBehavior, IExternalDataRuleBehavior
    {
        public override void OnBehaviorAssigned(Rule rule)
        {
            base.OnBehaviorAssigned(rule);
            TruthTableExternalDataEngine.SetupDataSource(rule);
        }

        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            // Replaces base truth-table validation with the engine's external-data checks.
            return TruthTableExternalDataEngine.GetValidation(rule);
        }
        
        /// <summary>
        /// The two Execute overloads differ only in parameter order: this one returns just the
        /// first result, and the other returns every result.
        /// </summary>
        public RuleEngineOutput Execute(Rule rule, string ruleTrackingId, FlowStateData data)
        {
            return TruthTableExternalDataEngine.RunAndGetOnlyFirstResult(rule, ruleTrackingId, data);
        }

        public TruthTableResult[] Execute(Rule rule, FlowStateData data, string ruleTrackingId)
        {
            return TruthTableExternalDataEngine.Run(rule, ruleTrackingId, data);
        }
    }
}
