namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// The kind of element a debug session was started for.
    /// </summary>
    public enum DebugDataRootType
    {
        Flow,
        Rule,
        MatrixRule,
    }
}
