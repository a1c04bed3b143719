/*
 * Three results with fixed values; Done, being 0, is the default.
 */
namespace Decisions.FlowSets
{
    public enum NoRulesResult
    {
        Done = 0,
        AllTrue = 1,
        AllFalse = 2
    }

}
