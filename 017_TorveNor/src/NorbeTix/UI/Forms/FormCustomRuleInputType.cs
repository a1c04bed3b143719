/*
 * Rule input kinds with fixed values 0 to 3; InputData is the default.
 */
namespace NorbeTix.UI.Forms
{
    public enum FormCustomRuleInputType
    {
        InputData = 0,
        Form = 1,
        LastPostbackButton = 2,
        PostbackButtonsList = 3
    }
}
