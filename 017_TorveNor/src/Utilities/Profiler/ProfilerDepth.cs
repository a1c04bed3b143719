namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// How deep a profile session records: All profiles nested service methods too, not only the
    /// top level ones.
    /// </summary>
    public enum ProfilerDepth
    {
        All
    }
}
