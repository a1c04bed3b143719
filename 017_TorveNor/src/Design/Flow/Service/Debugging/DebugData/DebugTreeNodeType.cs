namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// The kind of node an entry shows as in the debugger tree.
    /// </summary>
    public enum DebugTreeNodeType
    {
        Global,
        Set,
        MatrixRule,
        Assignment,
        Flow,
        Rule,
        Form,
    }
}
