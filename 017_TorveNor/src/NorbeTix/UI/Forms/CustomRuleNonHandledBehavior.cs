/*
 * Five behaviors with fixed values; Ignore, being 0, is the default.
 */
namespace NorbeTix.UI.Forms
{
    public enum CustomRuleNonHandledBehavior
    {
        Ignore = 0,
        ValidationWarn = 1,
        ValidationError = 2,
        RunRuleAndFail = 3,
        PropogateFail = 4
    }
}
