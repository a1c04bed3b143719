/*
 * Starts debugging a custom rule, given its id.
 */
namespace NorbeTix.UI.Core
{
    public interface ICustomRuleDebugger
    {
        void Start(string ruleId);
    }
}
