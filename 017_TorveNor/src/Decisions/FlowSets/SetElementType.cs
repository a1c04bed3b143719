/*
 * Set element kinds numbered explicitly from 0 to 10, so each member keeps its number whatever the
 * declaration order.
 */
namespace Decisions.FlowSets
{
    public enum SetElementType
    {
        EvaluationFlow = 0,
        TransformDataFlow = 1,
        DataAdditionFlow = 2,
        EvaluationRule = 3,
        ActionRule = 4,
        InterceptRule = 5,
        TruthTable = 6,
        RuleTable = 7,
		ExternalTruthTable = 8,
		MatrixRule = 9,
		TreeRule = 10
    }
}
