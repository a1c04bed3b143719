namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// How the global debugger shows the runs under its root: each on its own, or the runs of one
    /// element gathered in a group.
    /// </summary>
    public enum GlobalDebugGroupingStyle
    {
        NoGrouping,
        GroupByEntity,
    }
}
