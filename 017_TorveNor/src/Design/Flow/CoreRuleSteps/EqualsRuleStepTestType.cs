/*
 * Selects whether an equals rule step tests for equality or inequality.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public enum EqualsRuleStepTestType
    {
        Equality,
        Inequality
    };
}
