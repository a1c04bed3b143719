namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Providing insight into what flow a flowstep is in
/// </summary>
public interface IFlowAwareStep : IStep
{
    /// <summary>
    /// Set by the designer when the step is placed in a flow; it is unset before that.
    /// </summary>
    Flow Flow { get; set; }
    FlowStep FlowStep { get; set; }
}
