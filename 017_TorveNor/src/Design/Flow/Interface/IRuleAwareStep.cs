/*
 * Gives a rule step settable access to its Rule and RuleStep.
 */
namespace TorveNor.Design.Flow.Interface;

public interface IRuleAwareStep
{
    Rule Rule
    {
        get;
        set;
    }

    RuleStep RuleStep
    {
        get;
        set;
    }

}
