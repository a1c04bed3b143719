/*
 * Run modes with explicit values; RunAll, being 0, is the default.
 */
namespace Decisions.FlowSets
{
    public enum FlowSetRunMode
    {
        RunAll = 0,
        StopOnFirstTrue = 1,
        StopOnFirstFalse = 2
    }
}
