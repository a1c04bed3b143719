/*
 * Writes rule evaluation results as audit history rows through a DynamicORM batch insert.
 * RuleStepEnded turns each finished step into a RuleStepEvaluation phrase and caches its
 * data-bearing text in results under the step id. When phase capture is on, it also writes one
 * phrase history row per step. RuleEndedExecution then passes that cache to GetRuleText and writes
 * one rule history row. A step's phrase can appear in the rule text only if its RuleStepEnded call
 * came before that rule's RuleEndedExecution call. The start, step-start and exception callbacks
 * do nothing.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Service.Debugging.Samples;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class CaptureAuditRuleEngineObserver : IRuleEngineObserver
    {
        // These fields should be populated by the step that creates the observer
        private string auditId;
        private string auditName;
        private string auditFolderId;
        private bool _capturePhases;

        /// <summary>
        /// Cache of rendered phrase text keyed by step id, filled by RuleStepEnded and read by
        /// GetRuleText in RuleEndedExecution; one instance serves every rule this observer sees.
        /// </summary>
        private Dictionary<string, string> results = new Dictionary<string, string>();
        private DynamicORM orm = new DynamicORM();

        public CaptureAuditRuleEngineObserver(string auditId, string auditName, string auditFolderId, bool capturePhases)
        {
            this.auditId = auditId;
            this.auditName = auditName;
            this.auditFolderId = auditFolderId;
            this._capturePhases = capturePhases;
        }

        /// <summary>
        /// Explicit interface implementation that only forwards to the public method, which is
        /// empty.
        /// </summary>
        void IRuleEngineObserver.RuleStartedExecution(Rule r, FlowStateData inputData)
        {
            this.RuleStartedExecution(r, inputData);
        }
        public void RuleStartedExecution(Rule r, FlowStateData inputData)
        {

        }

        public void RuleEndedExecution(Rule r, FlowStateData inputData, bool ruleResult, Object ruleResultValue, TimeSpan executionTime)
        {
            // Passes the cached step phrases so the stored rule text can show the data-bearing
            // phrases of steps already ended.
            var ruleText = r.GetRuleText(string.Empty, true, results);
            RuleAuditHistory history = new RuleAuditHistory();
            history.AuditId = auditId;
            history.AuditName = auditName;
            history.RuleId = r.Id;
            history.RuleName = r.Name;
            history.Result = ruleResult;
            history.RuleText = ruleText;
            history.EntityFolderId = auditFolderId;

            // The rule row carries only the boolean result; the result value and execution time
            // parameters are not stored.
            orm.AutoBatchInsert(history, TimeSpan.FromSeconds(1));
        }

        public void RuleStepStarted(Rule r, FlowStateData inputData, RuleStep step)
        {
        }

        public void RuleStepEnded(Rule r, FlowStateData inputData, RuleStep step, bool result)
        {
            // Maps the step's boolean onto RuleExecutionResult.True or False before the phrase is
            // built.
            RuleExecutionResult ruleResult = result ? RuleExecutionResult.True : RuleExecutionResult.False;
            RuleStepEvaluation phrase = RuleStepEvaluation.Create(step, inputData, ruleResult, false);

            var textPhraseWithData = phrase.GetPhrase(true);
            // The indexer overwrites rather than adds, so if the same step id ends twice, the
            // later phrase is the one GetRuleText sees.
            results[step.Id] = textPhraseWithData;

            // The cache above is filled whether or not this flag is set; the flag only controls
            // the per-phrase row.
            if (_capturePhases)
            {
                RuleAuditPhraseHistory history = new RuleAuditPhraseHistory();
                history.EntityFolderId = auditFolderId;
                history.AuditId = auditId;
                history.AuditName = auditName;
                history.RuleId = r.Id;
                history.RuleName = r.Name;
                history.RuleStepId = step.Id;
                history.PhraseResult = result;
                // Plain text joined with single spaces, e.g. anchor "Age", verb "is greater than"
                // and values "18" give "Age is greater than 18".
                history.PhraseRuleText = phrase.Anchor + " " + phrase.Verb + " " + phrase.Values;
                // The GetPhrase(false) rendering goes here, while the GetPhrase(true) rendering
                // cached in results goes to the Html field below.
                history.PhraseRuleValueText = phrase.GetPhrase(false);
                history.PhraseRuleValueTextHtml = textPhraseWithData;
                history.AnchorVariableName = step.AnchorDataPath;
                history.AnchorVariableData = phrase.Anchor;
                history.VerbName = step.GetVerbInfo();
                history.ValueInfo = step.GetValueInfo();
                history.ValueData = phrase.Values;

                orm.AutoBatchInsert(history, TimeSpan.FromSeconds(1));
            }
        }

        public void RuleException(Rule r, Exception ex)
        {
        }
    }
}
