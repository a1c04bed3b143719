/*
 * Two-member enum: CheckIfTrue is 0 and the default value, CheckIfFalse is 1.
 */
namespace TorveNor.Utilities.validation.Rules
{
    public enum BoolConditionalRuleType
    {
        CheckIfTrue,
        CheckIfFalse
    }
}
