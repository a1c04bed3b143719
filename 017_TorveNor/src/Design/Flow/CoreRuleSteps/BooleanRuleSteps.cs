/*
 * Two static logic checks auto-registered under Logic Rules, each exported as an expression verb:
 * IsTrue returns its value unchanged and IsFalse returns its negation.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterMethodsAsRuleSteps(true, "Logic Rules")]
    public static class BooleanRuleSteps
    {
        [ExportAsExpressionVerb("true")]
        public static bool IsTrue(bool value)
        {
            return value;
        }

        [ExportAsExpressionVerb("false")]
        public static bool IsFalse(bool value)
        {
            return !value;
        }
    }
}
