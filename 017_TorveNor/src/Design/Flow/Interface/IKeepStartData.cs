namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Additional way to controller which steps data to favor keeping over other steps.  Once a step has all the data it needs, data may be
/// thrown away if there are not any steps left that need the data...unless the step controls that by implementing this interface.
/// </summary>
public interface IKeepStartData
{
    /// <summary>
    /// Returning true keeps the start data even when no later step needs it.
    /// </summary>
    bool KeepData(Flow f, FlowStep s, StepStartData data);
    bool CanRemember();
}
