/*
 * Declares an enum with two members, True and False, for rule outcomes.
 */
namespace TorveNor.Design.Flow.Service
{
    public enum RuleOutcomeDataContextType
    {
        True,
        False
    }
}
