/*
 * Declares a collection sort rule's inputs as two items, named by the sort step's constants, so
 * each rule run receives one pair to compare.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    using TorveNor.Design.Flow.Mapping;

    public class CollectionSortRuleBehavior : SortFilterRuleBehavior
    {
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            return GetRuleInputDeclaration(r, inputData, new[] { RuleCollectionSortStep.FIRST_ENTITY_NAME, RuleCollectionSortStep.SECOND_ENTITY_NAME });
        }
    }
}
