/*
 * Template usages with explicit values; Logical, being 0, is the default.
 */
namespace Decisions.FlowSets
{
    public enum FlowSetTemplateUsage
    {
        Logical = 0,
        DataReturn = 1,
        Scoring = 2
    }
}
