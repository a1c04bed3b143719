/*
 * Result of comparing two entities: first sorts first, second sorts first, or they sort the same.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum RuleCollectionSortOutcome
    {
        FirstEntitySortsFirst,
        SecondEntitySortsFirst,
        FirstAndSecondSortSame
    }
}
