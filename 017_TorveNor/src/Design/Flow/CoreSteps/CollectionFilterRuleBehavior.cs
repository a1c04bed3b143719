/*
 * Declares a collection filter rule's inputs as one item named "Entity", using the inherited
 * sort/filter helper.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    using TorveNor.Design.Flow.Mapping;
    
    public class CollectionFilterRuleBehavior : SortFilterRuleBehavior
    {
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            return GetRuleInputDeclaration(r, inputData, new[] { "Entity" });
        }
    }
}
