/*
 * Defines rule outcome results and the style class names that mark normal, success and failure
 * text in rule information.
 */
namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    public enum OutcomeRuleResult { Result, Else, Missing }
    
    public static class RuleDesignerStyles
    {
        public const string NORMAL_TEXT_STYLE = "rule-info-normal-text";
        public const string SUCCESS_TEXT_STYLE = "rule-info-success-text";
        public const string FAILURE_TEXT_STYLE = "rule-info-failure-text";
    }
}
