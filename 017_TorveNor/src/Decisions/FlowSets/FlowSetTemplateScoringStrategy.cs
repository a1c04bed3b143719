/*
 * Scoring strategies with explicit values 0 to 5; Sum is the default.
 */
namespace Decisions.FlowSets
{
    public enum FlowSetTemplateScoringStrategy
    {
        Sum = 0,
        High = 1,
        Low = 2,
        Avg = 3,
        Median = 4,
        Custom = 5
    }
}
