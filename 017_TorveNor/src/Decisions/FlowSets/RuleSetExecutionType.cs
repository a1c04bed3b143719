/*
 * Execution kinds numbered 0 to 3 explicitly, so reordering the members keeps each one's number.
 */
namespace Decisions.FlowSets
{
    public enum RuleSetExecutionType
    {
        Rule=0,
        Flow=1,
        MatrixRule=2,
        TruthTable=3,
    }
}
