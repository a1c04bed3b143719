/*
 * Maps each rule type to its handler class, so every rule kind is executed and processed by its
 * own handler.
 */
using System;
using NorbeTix.UI.Forms;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal static class FormRuleHandlerFactory
    {
        internal static IFormRuleHandler GetHandler(IBaseRuleInfo rule, FormSessionInfo info, IFormSessionSurface surface)
        {
            if (rule == null)
            {
                // A null rule is rejected before any type test.
                throw new ArgumentNullException(nameof(rule));
            }
            switch (rule)
            {
                case FormCustomRule form:
                    return new ValidationRuleHandler(info, form, surface);
                case FormVisibilityRule formVisibilityRule:
                    return new VisibilityRuleHandler(info, formVisibilityRule, surface);
                case FormDataFlow formDataFlow:
                    return new DataFlowHandler(info, formDataFlow, surface);
                case FormOutcomeRuleGroup formOutcomeRuleGroup:
                    return new OutcomeRuleHandler(info, formOutcomeRuleGroup, surface);
                case FormFlowData formFlowData:
                    return new FormFlowDataHandler(info, formFlowData, surface);
            }
            // Any rule whose type matches none of the cases above raises an error that names its
            // type.
            throw new InvalidOperationException($"Unknow form rule type: '{rule.GetType().Name}'.");
        }
    }
}
