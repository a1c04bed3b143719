/*
 * Adapts one visibility rule to the form rule handler by exposing that rule's inputs and single id
 * and keeping the results passed back. Once the handler state is Completed, it turns those results
 * into a show or enable flag.
 */
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Custom rule visibility is a special handler for push rules, to aid in the
    /// UI manager when dealing with rules for visibility.
    /// </summary>
    internal sealed class VisibilityRuleHandler : BaseFormRuleHandler
    {
        FormVisibilityRule rule = null;

        public VisibilityRuleHandler(
            FormVisibilityRule rule
            )
        {
            if (rule == null) throw new ArgumentNullException("rule");
            this.rule = rule;
        }

        public override FormCustomRuleInput[] Inputs
        {
            get { return rule.RuleInputs; }
        }

        public override string[] RulesToRun
        {
            // Only this rule's id is run.
            get { return new String[] { rule.RuleId }; }
        }

        public override void ProcessResults(string flowTrackingId, string ruleId, DataPair[] results)
        {
            this.result = results;
        }

        internal Boolean GetResult()
        {
            // Before completion the answer is false, whatever the rule's behavior.
            if (this.State != FormRuleHandlerState.Completed) return false;
            // A missing result, a count other than one, or a non-Boolean output all count as
            // false.
            Boolean shouldHideShow = (this.result == null || this.result.Length != 1 || !(this.result[0].OutputValue is Boolean)) ? false : (Boolean)result[0].OutputValue;
            // Hide and Disable invert the output. For example, an output of true with Hide returns
            // false, and an empty result returns true.
            if ((rule.Behavior == FormVisibilityRuleType.HideShow && rule.HideShowBehavior == FormHideShowBehavior.Hide) ||
                (rule.Behavior == FormVisibilityRuleType.EnableDisable && rule.EnableDisableBehavior == FormEnableDisableBehavior.Disable))
            {
                return !shouldHideShow;
            }
            else
                return shouldHideShow;
        }

        internal String RuleName { get { return rule.RuleName; } }
    }
}
