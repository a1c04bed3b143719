/*
 * Runs every rule in an outcome group through FormService with the same input and flattens their
 * results into one array. ProcessResults emits an OutcomeRuleEvent when any result value is
 * boolean true and the group has an outcome path.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal class OutcomeRuleHandler : BaseFormRuleHandler
    {
        private readonly FormOutcomeRuleGroup _outcomeRule;

        #region Constructors
        public OutcomeRuleHandler(FormSessionInfo info, FormOutcomeRuleGroup outcomeRule, IFormSessionSurface surface) : base(info, surface, outcomeRule.Id)
        {
            _outcomeRule = outcomeRule;
        }
        #endregion

        public override IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(DataPair[] result)
        {
            // The first pair whose value is boolean true selects the outcome. False values and
            // non-boolean values are ignored.
            var foundOutcomePath = result.FirstOrDefault(or => or.OutputValue != null && or.OutputValue is bool && (bool) or.OutputValue);
            if (foundOutcomePath != null && !string.IsNullOrEmpty(_outcomeRule.OutcomePath))
            {
                //Deal with the outcome path
                var outcomeRuleEvent = new OutcomeRuleEvent(_outcomeRule.OutcomePath);
                yield return outcomeRuleEvent;
            }
            // A null is yielded every time, after any outcome event, so callers must skip null
            // elements.
            yield return null;
        }

        internal override DataPair[] ExecuteRuleOrFlow(DataPair[] dataPairs, string flowTrackingId, string flowStepTrackingId)
        {
            // Run entries whose Results is null count as empty.
            return FormService.Instance.RunComplexRulesOrFlows(UserContextHolder.GetCurrent(), flowTrackingId, flowStepTrackingId, GetRuleInfo(dataPairs)).SelectMany(t => t.Results ?? new DataPair[0]).ToArray();
        }

        private RuleRunInfo[] GetRuleInfo(DataPair[] inputData)
        {
            // A null Rules list gives an empty array, so nothing runs and the result is empty.
            var rules = _outcomeRule.Rules?.Select(t => new RuleRunInfo()
            {
                Id = t.RuleId,
                InputData = inputData
            }).ToArray();
            return rules ?? new RuleRunInfo[0];
        }
    }
}
