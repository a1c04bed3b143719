namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Notification if the inbound or outbound links on the flow changed 
/// </summary>
public interface IFlowLinkChanged : IAddedToFlow
{
    /// <summary>
    /// Lets a step whose outputs depend on its links update its outcome scenarios when links
    /// change.
    /// </summary>
    void InboundLinkChanged();
    void OutboundLinkChanged();
}
