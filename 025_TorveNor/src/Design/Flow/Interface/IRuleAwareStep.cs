/*
 * Gives a step settable references to its Rule and RuleStep.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
    public interface IRuleAwareStep
    {
        Rule Rule { get; set; }
        RuleStep RuleStep { get; set; }    
    }
}
