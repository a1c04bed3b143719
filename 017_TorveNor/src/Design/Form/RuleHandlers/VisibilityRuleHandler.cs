/*
 * Turns a visibility rule's result into a visible or enabled flag and passes it to the session's
 * visibility engine, which returns the client events.
 */
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using System.Collections.Generic;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal class VisibilityRuleHandler : BaseFormRuleHandler
    {
        private FormVisibilityRule rule;

        public VisibilityRuleHandler(FormSessionInfo info, FormVisibilityRule rule, IFormSessionSurface surface) : base(info, surface, rule.RuleId)
        {
            this.rule = rule;
        }

        public override IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(ServiceLayer.Services.ContextData.DataPair[] result)
        {
            // Only a single true bool counts as true; null, several outputs or a non-bool read as
            // false.
            bool visible = result != null && result.Length == 1 && (result[0].OutputValue as bool? ?? false);

            // After this step the flag means enabled or visible, so DisableIfTrue and HideIfTrue
            // flip the rule's answer.
            if (rule.Behavior == FormVisibilityRuleType.EnableDisable)
            {
                if (rule.EnableDisableBehavior == FormEnableDisableBehavior.DisableIfTrue)
                {
                    visible = !visible;
                }
            }
            else if (rule.HideShowBehavior == FormHideShowBehavior.HideIfTrue)
            {
                visible = !visible;
            }
            // Keyed by rule.Id, the key of the engine's cache, not the RuleId given to the base.
            return Surface.VisiblityEngine.ProcessResult(rule.Id, visible);
        }

    }
}
