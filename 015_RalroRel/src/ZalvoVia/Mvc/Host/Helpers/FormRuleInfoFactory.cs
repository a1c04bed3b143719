/*
 * Turns any IFormRule into its matching info object by testing the rule's runtime type.
 */
namespace ZalvoVia.Mvc.Host.Helpers {
    using Silverlight.UI.Forms;
    using StringList = System.Collections.Generic.List<string>;

    public static class FormRuleInfoFactory {
        public static IFormRuleInfo GetRuleInfo(IFormRule rule) {

            // Checks run in order, so a rule matching several types gets the first info class;
            // unmatched rules fall back to a plain FormRuleInfo.
            if (rule is FormDataFlow) {
                return new FormDataFlowInfo((FormDataFlow)rule);
            }

            if (rule is FormCustomRule) {
                return new FormCustomRuleInfo((FormCustomRule)rule);
            }
            if (rule is FormVisibilityRule) {
                return new FormVisibilityRuleInfo((FormVisibilityRule)rule);
            }


            return new FormRuleInfo(rule);
        }
    }
}
