namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Why a flow is being run under the debugger.
    /// </summary>
    public enum FlowDebugType
    {
        Sampling,
    }
}
